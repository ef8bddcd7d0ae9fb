/*
 * A popup that can be hidden only after half a second has passed since it was last shown.
 */
using UnityEngine;

public class HODontPanicView : MonoBehaviour {
	
	private const float COOLDOWN = 0.5f;
	private float showTime = 0.0f;
	
	public void OKClick() {
		Hide();
	}
	
	public void Show() {
		showTime = Time.time;
		gameObject.SetActive(true);
	}
	
	public void Hide() {
		if(Time.time > showTime + COOLDOWN) {
			gameObject.SetActive(false);
		}
	}
}
