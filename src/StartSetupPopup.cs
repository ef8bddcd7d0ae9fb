/*
 * Setup popup that prefills the player name from Settings and, on save or hardware back, stores
 * name and email and closes, or blinks the name placeholder when the name is empty and stays open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StartSetupPopup : MonoBehaviour, IHardwareBackable {
	public InputField nameField;
	public InputField emailField;

	Color mainColor;
	public Color blinkColor = Color.red;
	public float blinkLength = 0.5f;
	public int blinkTimes = 3;

	private void OnEnable () {
		HardwareBackHandler.Register(this);
		string playerName = Settings.playerName;
		// The placeholder colour is captured on every enable so Blink can restore it.
		mainColor = nameField.placeholder.color;
		if (!string.IsNullOrEmpty (playerName)) {
			nameField.text = playerName;
		}
	}

	private void OnDisable () {
		HardwareBackHandler.Deregister (this);
	}

	public void HardwareBackAction() {
		SaveAndClose();
	}

	void Close () {
		gameObject.SetActive (false);
	}

	public void SaveAndClose () {
		if (string.IsNullOrEmpty (nameField.text)) {
			StartCoroutine (Blink ());
		} else {
			Settings.playerName = nameField.text;
			Settings.email = emailField.text;
			Close ();
		}
	}

	IEnumerator Blink () {
		// Each on or off phase lasts blinkLength / (2 * blinkTimes): 0.5 / 6 ≈ 0.083 s with the
		// defaults, so the whole blink takes blinkLength.
		float singleBlinkTime = blinkLength / (blinkTimes * 2);
		for (int i = 0; i < blinkTimes; i++) {
			nameField.placeholder.color = blinkColor;
			yield return new WaitForSeconds(singleBlinkTime);
			nameField.placeholder.color = mainColor;
			yield return new WaitForSeconds(singleBlinkTime);
		}
	}
}
