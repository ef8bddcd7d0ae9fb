/*
 * Notice shown while an item is being analyzed, showing the skip price. A coroutine polls every
 * 0.3 s and hides the panel once Close is called or no analysis time is left.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class AnalysisStartedPopup : MonoBehaviour, IHardwareBackable {
    private bool waiting;
    public Text skipPrice;
    public Button skipButton;

    public void Show() {
        // Activated before StartCoroutine, since Unity cannot start a coroutine on an inactive
        // object.
        gameObject.SetActive (true);
        waiting = true;
        skipPrice.text = Shop.GetPrice("skip_analysis", AnalyzeItemHelper.GetAnalyzedItem().investigateTime).ToString();
        StartCoroutine (WaitClose());
    }

    private IEnumerator WaitClose() {
        while (waiting && AnalyzeItemHelper.GetAnalyzeTimeLeft () > 0) {
            yield return new WaitForSeconds(0.3f);
        }
        gameObject.SetActive (false);
    }

    public void Close() {
        // Only stops the poll loop; the panel disappears at the next poll, up to 0.3 s later.
        waiting = false;
    }

    public void SkipClick() {
        AnalyzeItemHelper.BuySkipWaitTime();
    }
    
    void OnEnable()
    {
        HardwareBackHandler.Register(this);
    }

    void OnDisable()
    {
        HardwareBackHandler.Deregister(this);
    }

    public void HardwareBackAction()
    {
        Close();
    }
}
