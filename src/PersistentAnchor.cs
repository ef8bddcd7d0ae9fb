using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One object, created on first use and kept across scenes, that runs coroutines and delayed calls
/// for static code and for objects that may be gone before the work is done.
/// </summary>
public class PersistentAnchor : MonoBehaviour
{
    private static PersistentAnchor _instance;

    private static PersistentAnchor instance
    {
        get
        {
            if (_instance == null)
            {
                var anchor = new GameObject("PersistentAnchor");
                DontDestroyOnLoad(anchor);
                _instance = anchor.AddComponent<PersistentAnchor>();
            }
            return _instance;
        }
    }

    public static Coroutine StartCoroutineOnAnchor(IEnumerator routine)
    {
        return instance.StartCoroutine(routine);
    }

    /// <summary>
    /// Calls action after seconds of game time; the returned token can be passed to Cancel.
    /// </summary>
    public static IEnumerator InvokeOnAnchor(Action action, float seconds)
    {
        IEnumerator token = InvokeC(action, new WaitForSeconds(seconds));
        instance.StartCoroutine(token);
        return token;
    }

    /// <summary>
    /// Calls action after seconds of real time, so a paused game does not delay it; the returned
    /// token can be passed to Cancel.
    /// </summary>
    public static IEnumerator InvokeRealtimeOnAnchor(Action action, float seconds)
    {
        IEnumerator token = InvokeC(action, new WaitForSecondsRealtime(seconds));
        instance.StartCoroutine(token);
        return token;
    }

    public static void Cancel(IEnumerator token)
    {
        instance.StopCoroutine(token);
    }

    /// <summary>
    /// Every call adds another T; callers keep the one they get.
    /// </summary>
    public static T Attach<T>() where T : Component
    {
        return instance.gameObject.AddComponent<T>();
    }

    private static IEnumerator InvokeC(Action action, object wait)
    {
        yield return wait;
        action();
    }
}
