/*
 * Drives the lab page that shows the item under analysis. It rebuilds its ItemsView and an
 * analysis box whenever an analysis completes or any list cell is clicked. The box offers a paid
 * skip while time remains and a results button once the item is examined. Both buttons share one
 * click timer and remember the item id they last acted on, so a repeated click for the same item
 * is ignored. The page hides a shared toast while it is enabled and puts back its earlier state
 * when it is disabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AnalyzeListPageView : MonoBehaviour, IRefreshable
{
    public ItemsView itemsView;
    public Text analyzeBoxText;
    public Image analyzeBoxImage;
    public Text analyzeBoxSkipPrice;
    public GameObject analyzeBoxSkipButton;
    public GameObject analyzeBox;
    public GameObject analyzeBoxButton;
    public GameObject detectiveImage;
    public GameObject toast;
    private SCItem analyzedItem;
    /// <summary>
    /// Whether the toast was showing before this page hid it, so OnDisable can restore it.
    /// </summary>
    private bool toastWasActive;
    private string skipClickedForId;
    private string showResultClickedForId;
    private float _clickTimer = -1f;

    private void OnEnable()
    {
        AnalyzeItemHelper.onAnalyzeComplete += RefreshView;
        AnalyzeListItemView.AddListener(this);
        RefreshView();
        AnalyticsManager.instance.ga.LogScreen("Lab/Analyze");
        // The toast state is saved before it is hidden; in the other order, OnDisable would always
        // restore it as hidden.
        toastWasActive = toast.activeSelf;
        toast.SetActive(false);
    }

    private void OnDisable()
    {
        AnalyzeItemHelper.onAnalyzeComplete -= RefreshView;
        toast.SetActive(toastWasActive);
    }

    public void Refresh()
    {
        RefreshView();
    }

    private void RefreshView()
    {
        // Unity's overloaded equality makes a destroyed page compare equal to null, so an event
        // raised after destruction does nothing.
        if (this == null)
        {
            return;
        }
        detectiveImage.SetActive(ScenarioItemsManager.AnalyzePending(ScenarioController.GetCurrentScenarioId()));
        Debug.Log("refreshing view");
        itemsView.Refresh();
        analyzedItem = AnalyzeItemHelper.GetAnalyzedItem();
        if (analyzedItem != default(SCItem))
        {
            analyzeBox.SetActive(true);
            analyzeBoxSkipPrice.text = Shop.GetPrice("skip_analysis", analyzedItem.investigateTime).ToString();
            // The 0.01 margin hides the skip button once the remaining time has all but run out.
            analyzeBoxSkipButton.SetActive(AnalyzeItemHelper.GetAnalyzeTimeLeft() > 0.01f);
            analyzeBoxImage.sprite = SCItemBuilder.GetImageFor(analyzedItem);
            analyzeBoxText.text = analyzedItem.name;
            Debug.Log(analyzedItem);
            // The results button appears only after analysis has marked the item examined.
            analyzeBoxButton.SetActive(analyzedItem.alreadyExamined);
        }
        else
        {
            analyzeBox.SetActive(false);
        }
    }

    public void ShowAnalysisResults()
    {
        Debug.Log(" aaaaa # show analysis result (click)");
        // Shares _clickTimer with SkipWaitTime, so a results click within 0.5 seconds of either
        // accepted click is dropped.
        if (_clickTimer + 0.5f > Time.time)
        {
            return;
        }
        // Results are shown once per analyzed item id; further clicks for the same id do nothing.
        if (showResultClickedForId != null && showResultClickedForId.Equals(analyzedItem.id))
        {
            return;
        }
        showResultClickedForId = analyzedItem.id;
        _clickTimer = Time.time;
        Debug.Log(" aaaaa # new wait timer: " + _clickTimer);
        ScenarioController.AddCallbackToNextStep(delegate
        {
            // The callback runs later, when this page may already be destroyed, so it checks both
            // itself and itemsView first.
            if (this != null && itemsView != null)
            {
                itemsView.Refresh();
            }
        });
        ScenarioController.Progress(true);
        // The analyzed item is cleared only after the scenario has been told to progress.
        AnalyzeItemHelper.ClearAnalyzedItem();
    }

    public void SkipWaitTime()
    {
        Debug.Log(" aaaaa # skip wait time (click)");
        // Uses a 0.3 second window on the same timer that ShowAnalysisResults uses.
        if (_clickTimer + 0.3f > Time.time)
        {
            return;
        }
        if (skipClickedForId != null && skipClickedForId.Equals(analyzedItem.id))
        {
            return;
        }
        skipClickedForId = analyzedItem.id;
        _clickTimer = Time.time;
        Debug.Log(" aaaaa # new wait timer: " + _clickTimer);
        AnalyzeItemHelper.BuySkipWaitTime();
    }
}
