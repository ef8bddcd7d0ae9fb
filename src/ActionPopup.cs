/*
 * Holds one pending callback for a confirm-style popup: Show stores it and opens the panel,
 * TakeAction runs it once, and Close drops it without running it.
 */
using System;
using UnityEngine;

public class ActionPopup : MonoBehaviour, IHardwareBackable {
    private Action onTakeAction;

    public virtual void Show(Action callback) {
        onTakeAction = callback;
        gameObject.SetActive (true);
    }

    protected virtual void OnEnable()
    {
        HardwareBackHandler.Register(this);
    }

    protected virtual void OnDisable()
    {
        HardwareBackHandler.Deregister(this);
    }

    public void HardwareBackAction()
    {
        Close();
    }

    public void Close() {
        onTakeAction = null;
        gameObject.SetActive (false);
    }

    public void TakeAction() {
        Debug.Log("taking action");
        // The callback is taken and the field cleared before it runs, so a callback that calls
        // Show again keeps its new callback instead of having it wiped.
        Action take = onTakeAction;
        onTakeAction = null;
        gameObject.SetActive (false);

        if (take != null)
            take();
    }
}
