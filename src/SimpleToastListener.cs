/*
 * Lights an indicator while tracked toasts matching this listener's ids are active, keeping those
 * toasts in activeToasts. On enable it registers with ToastManager, resets, and checks every toast
 * already raised. Later raises arrive through OnRaise and removals through OnDrop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public class SimpleToastListener: MonoBehaviour, IToastListener
{
    [Serializable]
    public enum IdType { Simple, Prefix, Suffix, Infix, Regex }
    public List<string> interestingToasts;
    public GameObject indicator;
    public IdType idType;

    private HashSet<Toast> activeToasts = new HashSet<Toast>();

    void OnEnable()
    {
        ToastManager.RegisterListener(this);
        indicator.SetActive(false);
        // Toasts dropped while disabled were never reported here, so the set is built anew.
        activeToasts.Clear();

        foreach (var toast in ToastManager.GetActiveToasts()) { CheckToast(toast); }
    }

    void OnDisable()
    {
        ToastManager.DeregisterListener(this);
    }

    public void OnRaise(Toast toast)
    {

        CheckToast(toast);
    }

    private void CheckToast(Toast toast)
    {
        // Simple needs exact, case-sensitive equality. Prefix, Suffix and Infix escape each id and
        // match it case-insensitively at the start, at the end or anywhere. Regex uses the id as a
        // raw case-insensitive pattern.
        switch (idType) {
            case IdType.Simple:
                if (interestingToasts.Contains(toast.id)) {
                    SetIndicator(true);
                    activeToasts.Add(toast);
                }
                break;
            case IdType.Prefix:
                // For example, the id daily matches the toast Daily_reward but not my_daily.
                if (interestingToasts.Any(tid => Regex.IsMatch(toast.id, "^" + Regex.Escape(tid), RegexOptions.IgnoreCase))) {
                    SetIndicator(true);
                    activeToasts.Add(toast);
                }
                break;
            case IdType.Suffix:
                if (interestingToasts.Any(tid => Regex.IsMatch(toast.id, Regex.Escape(tid) + "$", RegexOptions.IgnoreCase))) {
                    SetIndicator(true);
                    activeToasts.Add(toast);
                }
                break;
            case IdType.Infix:
                if (interestingToasts.Any(tid => Regex.IsMatch(toast.id, Regex.Escape(tid), RegexOptions.IgnoreCase))) {
                    SetIndicator(true);
                    activeToasts.Add(toast);
                }
                break;
            case IdType.Regex:
                if (interestingToasts.Any(tid => Regex.IsMatch(toast.id, tid, RegexOptions.IgnoreCase))) {
                    SetIndicator(true);
                    activeToasts.Add(toast);
                }
                break;
        }
    }

    void SetIndicator(bool active)
    {
        indicator.SetActive(active);
    }

    public void OnDrop(Toast toast)
    {
        activeToasts.Remove(toast);
        // The indicator goes off once the last tracked toast is dropped; dropping an untracked
        // toast leaves a nonempty set unchanged.
        if (activeToasts.Count == 0) {
            indicator.SetActive(false);
        }
    }
}
