/*
 * Popup whose button opens an external page behind a parental gate; leaving it loads the MainUI
 * scene instead of just hiding the popup.
 */
using System;
using UnityEngine;

public class FamilyFriendlyPopup : MonoBehaviour, IHardwareBackable {

	public void Show(string text_key) {
		gameObject.SetActive (true);
	}

    public void Close() {
        UnityEngine.SceneManagement.SceneManager.LoadScene ("MainUI");
    }

	private static System.Action<bool> fv;

	public void FamilyFriendly()
	{
		// The gate's action is set before the gate is shown, and the page opens only when the gate
		// reports success.
		ParentalGateBinding.ChangeAction((bool success) =>
			{
				if (success)
				{
					Application.OpenURL("http://familysite.example/");
				}
			}
		);
		ParentalGateBinding.Show();
	}

    public void HardwareBackAction()
    {
        Close();
    }

	void OnEnable()
	{
		AnalyticsManager.instance.ga.LogScreen("FamilyFriendly");
		
        HardwareBackHandler.Register(this);
    }

	void OnDisable()
    {
        HardwareBackHandler.Deregister(this);
    }
}
