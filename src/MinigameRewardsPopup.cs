using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows what a finished minigame paid, coins and XP, with the evidence found; closing runs the
/// action once.
/// </summary>
public class MinigameRewardsPopup : MonoBehaviour, IHardwareBackable {
    public Text coinsText;
    public Text xpText;
    public Image evidenceImage;

    private Action onClose;

    public void Show(MinigameResults results, Action callback) {
        onClose = callback;
        coinsText.text = MinigameCommon.GetMoneyReward(results).ToString();
        xpText.text = MinigameCommon.GetXP(results).ToString();
        evidenceImage.sprite = SCItemBuilder.GetImageFor(results.evidence);
        gameObject.SetActive(true);
    }

    void OnEnable() {
        HardwareBackHandler.Register(this);
    }

    void OnDisable() {
        HardwareBackHandler.Deregister(this);
    }

    public void HardwareBackAction() {
        Close();
    }

    public void Close() {
        // Cleared and hidden before the call, so the callback can open this popup again.
        Action close = onClose;
        onClose = null;
        gameObject.SetActive(false);

        if (close != null) {
            close();
        }
    }
}
