/*
 * Keeps process-wide lists of raised and scheduled toasts and passes raise and drop events to
 * registered listeners. Raise and Drop act at once. Schedule parks a toast with a date, and
 * Update, running on the persistent instance created by Init, raises it once that date is past in
 * UTC. Each id appears at most once in each list, since adding a toast first removes any toast
 * with the same id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public sealed class ToastManager: MonoBehaviour
{
    private const float TOAST_CHECK_INTERVAL = 5f;

    private static ToastManager _instance;

    private static List<IToastListener> listeners;
    private static List<Toast> scheduledToasts;
    private static List<Toast> raisedToasts;

    /// <summary>
    /// Countdown to the next scheduled-toast check; it starts at 0, so the first check runs on the
    /// second frame.
    /// </summary>
    private float t;

    public static void Init()
    {
        if (_instance != null) {
            Debug.LogWarning("Another instance of ToastManager already present! destroying");
            // Only one manager may exist; an older one is destroyed before the new one is
            // attached.
            DestroyImmediate(_instance.gameObject);
        }
        _instance = PersistentAnchor.Attach<ToastManager>();
    }

    public static void Raise(string id)
    {
        Debug.Log("Raising '"+id+"'");
        if (raisedToasts == null) { raisedToasts = new List<Toast>(); }
        var toast = new Toast(id);
        // refresh the toast time
        raisedToasts.RemoveAll(t => t.id == toast.id);

        raisedToasts.Add(toast);

        if (listeners != null) {
            foreach (var l in listeners) {
                l.OnRaise(toast);
            }
        }
    }

    public static void Schedule(string id, DateTime date)
    {
        // Update moves due toasts into raisedToasts, so that list must exist once anything is
        // scheduled.
        if (raisedToasts == null) { raisedToasts = new List<Toast>(); }
        if (scheduledToasts == null) { scheduledToasts = new List<Toast>(); }
        var toast = new Toast(id, date);
        // An earlier schedule of the same id is replaced, whatever its date.
        scheduledToasts.RemoveAll(t => t.id == toast.id);

        scheduledToasts.Add(toast);
    }

    public static void Drop(string id)
    {
        Debug.Log("Dropping '"+id+"'");
        if (raisedToasts == null) { raisedToasts = new List<Toast>(); }

        if (listeners != null) {
            // Listeners hear about each matching toast before it is removed from the list.
            foreach (var toast in raisedToasts.Where(t => t.id == id)) {
                foreach (var l in listeners) {
                    l.OnDrop(toast);
                }
            }
        }

        raisedToasts.RemoveAll(t => t.id==id);
    }

    public static void Drop(Func<Toast, int, bool> condition)
    {
        if (raisedToasts == null) { raisedToasts = new List<Toast>(); }

        // inform listeners
        if (listeners != null) {
            // The two-argument Where overload passes each toast's zero-based position to the
            // condition.
            foreach (var toast in raisedToasts.Where(condition)) {
                foreach (var l in listeners) {
                    l.OnDrop(toast);
                }
            }
        }

        // remove them; RemoveAll tests each toast once, in order, so the index matches
        var index = 0;
        raisedToasts.RemoveAll(t => condition(t, index++));
    }

    public static void DeregisterListener(IToastListener listener)
    {
        if (listeners != null) {
            listeners.Remove(listener);
        }
    }

    public static void RegisterListener(IToastListener listener)
    {
        if (listeners == null) { listeners = new List<IToastListener>(); }

        if (!listeners.Contains(listener)) {
            listeners.Add(listener);
        }
    }

    public static ICollection<Toast> GetActiveToasts()
    {
        if (raisedToasts == null) { raisedToasts = new List<Toast>(); }
        // Callers get a read-only view of the live list, so later raises and drops show through
        // it.
        return raisedToasts.AsReadOnly();
    }

    void Update()
    {
        if (t < 0) {
            // With nothing scheduled, t stays negative and the method returns before counting
            // down, so a newly scheduled toast is checked on the next frame.
            if (scheduledToasts == null || scheduledToasts.Count == 0) { return; }

            t = TOAST_CHECK_INTERVAL;

            // ToList copies the due toasts first, so removing from scheduledToasts inside the loop
            // is allowed.
            foreach (var toast in scheduledToasts.Where(toast => toast.raiseDate < DateTimeHelper.GetUtc()).ToList()) {
                // raise toast
                scheduledToasts.Remove(toast);
                raisedToasts.RemoveAll(t => t.id == toast.id);
                raisedToasts.Add(toast);

                if (listeners != null) {
                    foreach (var l in listeners) {
                        l.OnRaise(toast);
                    }
                }
            }
        }
        t -= Time.deltaTime;
    }
}
