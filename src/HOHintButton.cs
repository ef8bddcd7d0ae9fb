/*
 * Singleton hint button. Clicks ask HOGame for a hint, and HOGame calls UpdateHints to show the
 * count, coloured premiumColor when only inventory hints remain.
 */
using UnityEngine;
using UnityEngine.UI;

public class HOHintButton : MonoBehaviour {
	private static HOHintButton _instance;
	public static HOHintButton instance { get { return _instance; } }
	public Color premiumColor;
	public Text hintsAmount;

	public void Awake() {
		_instance = this;
	}

	public void UpdateHints(int amount, bool premium) {
		hintsAmount.color = (premium ? premiumColor : Color.black);
		hintsAmount.text = "x" + amount;
	}
	
	
	public void ClickHandler() {
		HOGame.Hint();
	}
}
