using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends the device back key (Escape) to the last registered IHardwareBackable that is still
/// registered. Lives on the persistent anchor, attached on the first registration.
/// </summary>
public class HardwareBackHandler : MonoBehaviour
{
    private static HardwareBackHandler _instance;
    private static readonly List<IHardwareBackable> backables = new List<IHardwareBackable>();

    /// <summary>
    /// Registering again moves the backable to the top.
    /// </summary>
    public static void Register(IHardwareBackable backable)
    {
        if (_instance == null)
        {
            _instance = PersistentAnchor.Attach<HardwareBackHandler>();
        }
        backables.Remove(backable);
        backables.Add(backable);
    }

    public static void Deregister(IHardwareBackable backable)
    {
        backables.Remove(backable);
    }

    public static void EscapePressed()
    {
        if (backables.Count > 0)
        {
            backables[backables.Count - 1].HardwareBackAction();
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            EscapePressed();
        }
    }
}
