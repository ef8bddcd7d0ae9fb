/*
 * While enabled, it registers with HardwareBackHandler, so a back press logs its call stack and
 * hides the map's location bars through MenuMapController.
 */
using UnityEngine;

public class GameSelectorBackHandler : MonoBehaviour, IHardwareBackable
{
    private void OnEnable()
    {
        HardwareBackHandler.Register(this);
    }

    private void OnDisable()
    {
        HardwareBackHandler.Deregister(this);
    }

    public void HardwareBackAction()
    {
        Debug.Log("GameSelector back handler, from " + StackTraceUtility.ExtractStackTrace());
        MenuMapController.instance.HideLocation();
    }
}
