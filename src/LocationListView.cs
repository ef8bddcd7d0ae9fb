/*
 * Fills a fixed set of location previews with the current scenario's location ids, in order. It
 * keeps the latest enabled instance in a static field. The shared toast is hidden while this list
 * is enabled and restored when it is disabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocationListView : MonoBehaviour, IRefreshable
{
    private static LocationListView _instance;
    public LocationView[] locationPreviews;
    public GameObject toast;
    private bool toastWasActive;

    public static LocationListView instance => _instance;

    private void OnEnable()
    {
        _instance = this;
        AnalyticsManager.instance.ga.LogScreen("Lab/Locations");
        RefreshView();
        toastWasActive = toast.activeSelf;
        toast.SetActive(false);
    }

    private void OnDisable()
    {
        toast.SetActive(toastWasActive);
    }

    public void Refresh()
    {
        RefreshView();
    }

    public void RefreshView()
    {
        Setup(ScenarioListManager.GetLocations(ScenarioController.GetCurrentScenarioId()));
    }

    public void CancelGame()
    {
        for (int i = 0; i < locationPreviews.Length; i++)
        {
            locationPreviews[i].CancelGame();
        }
    }

    private void OnDestroy()
    {
        _instance = null;
    }

    public void Setup(List<string> locIds)
    {
        for (int i = 0; i < locationPreviews.Length; i++)
        {
            // Previews beyond the number of ids get null; with 3 previews and 2 ids, the third is
            // set up with null.
            locationPreviews[i].Setup(i < locIds.Count ? locIds[i] : null);
        }
    }
}
