using System;
using UnityEngine;

/// <summary>
/// Asks the player to rate the game. However it is closed, back key included, the action runs
/// once, since it carries on unlocking the next case.
/// </summary>
public class RaterPopup : MonoBehaviour, IHardwareBackable {
    /// <summary>
    /// Store page opened by Rate, behind the parental gate.
    /// </summary>
    public string storeUrl;

    private Action onClose;

    public void Show(Action callback) {
        onClose = callback;
        gameObject.SetActive(true);
    }

    void OnEnable() {
        HardwareBackHandler.Register(this);
    }

    /// <summary>
    /// Being hidden any other way, e.g. with its scene, also counts as closing.
    /// </summary>
    void OnDisable() {
        HardwareBackHandler.Deregister(this);
        RunOnClose();
    }

    public void HardwareBackAction() {
        Close();
    }

    /// <summary>
    /// The popup closes at once; the store page opens only if the parental gate is passed.
    /// </summary>
    public void Rate() {
        ParentalGateBinding.ChangeAction((bool success) => {
            if (success && !string.IsNullOrEmpty(storeUrl)) {
                Application.OpenURL(storeUrl);
            }
        });
        ParentalGateBinding.Show();
        Close();
    }

    public void Close() {
        gameObject.SetActive(false);
        RunOnClose();
    }

    private void RunOnClose() {
        // Cleared before the call, so it runs once even when closing also disables the popup.
        Action close = onClose;
        onClose = null;
        if (close != null) {
            close();
        }
    }
}
