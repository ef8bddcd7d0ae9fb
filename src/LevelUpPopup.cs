/*
 * Level-up popup that shows itself with the given level and money and toggles the hint and energy
 * badges; it is registered with HardwareBackHandler only while enabled, so the back button closes
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelUpPopup : MonoBehaviour, IHardwareBackable {
	public Text levelText;
	public Text moneyText;
	public GameObject bonusHint;
	public GameObject maxEnergy;

	#region IHardwareBackable
	void OnEnable() {
		HardwareBackHandler.Register(this);
	}

	void OnDisable() {
		HardwareBackHandler.Deregister(this);
	}

	public void HardwareBackAction() {
		Close();
	}
	#endregion

	public void Close() {
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Any of the four references may be unassigned; missing ones are skipped.
	/// </summary>
	public void Show(int level, int money, bool hint, bool energy) {
		gameObject.SetActive(true);
		if (levelText != null) {
			levelText.text = level.ToString();
		}
		if (moneyText != null) {
			moneyText.text = money.ToString();
		}
		if (bonusHint != null) {
			bonusHint.SetActive(hint);
		}
		if (maxEnergy != null) {
			maxEnergy.SetActive(energy);
		}
	}
}
