/*
 * Sets up a break popup on a repeating timer, and from that popup opens a family web page only
 * after the parental gate reports success.
 */
using System;
using MIVEFEN.F260.Utils;
using UnityEngine;
using UnityEngine.UI;

public class TakeABreakPopup : MonoBehaviour {
    /// <summary>
    /// Seconds between break popups, so one every 30 minutes.
    /// </summary>
    private const float BREAKTIME_EVERY = 1800f;
    private static Action<Boolean> breakAction;

    // Use this for initialization
    public static void Setup() {
        MIVEFEN.F260.Utils.Timer.Get().ScheduleRepeating("take_a_break", BREAKTIME_EVERY, PopupController.ShowBreakPopup);
    }

    public void OpenSite() {
        // The callback is registered before the gate is shown, so it handles this gate's result.
        ParentalGateBinding.ChangeAction((success) => {
            // A failed gate does nothing.
            if (success) {
                AnalyticsManager.instance.ga.LogScreen("FamilyFriendly");
                Application.OpenURL("http://family-site.example/");
            }
        });
        ParentalGateBinding.Show();
    }

    public void Show() {
        gameObject.SetActive(true);
    }

    public void Close() {
        gameObject.SetActive(false);
    }
}
