/*
 * Shows the current scenario's evidence one item at a time, starting at the newest one. When
 * alreadyAnalyzedOnly is set, only examined items are listed. Buttons or a horizontal swipe step
 * through the list and wrap around at both ends. AnalyzeClick analyzes the selected item and
 * reloads the list, which shows the newest item again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EvidencePageView : MonoBehaviour, IBeginDragHandler, IEventSystemHandler, IEndDragHandler, IDragHandler
{
    private const float V_THRESHOLD = 10f;
    public Image itemImage;
    public Text analyzeCost;
    public GameObject analyzeButton;
    public GameObject itemBox;
    public GameObject noEvidence;
    public bool alreadyAnalyzedOnly;
    private List<SCItem> scenarioItems;
    private SCItem selectedItem;
    private int selectedItemIndex;
    private Vector2 beginDragPoint;

    public void OnEnable()
    {
        AnalyticsManager.instance.ga.LogScreen("Lab/Evidence");
        RefreshView();
    }

    private void RefreshView()
    {
        if (analyzeButton != null)
        {
            analyzeButton.SetActive(false);
        }
        scenarioItems = ScenarioItemsManager.GetScenarioItems(ScenarioController.GetCurrentScenarioId());
        if (alreadyAnalyzedOnly)
        {
            // The filter makes a new list, so selectedItemIndex always refers to the filtered
            // list.
            scenarioItems = (from sc in scenarioItems
                             where sc.alreadyExamined
                             select sc).ToList();
        }
        itemBox.SetActive(scenarioItems.Count > 0);
        if (noEvidence != null)
        {
            noEvidence.SetActive(scenarioItems.Count == 0);
        }
        if (scenarioItems.Count > 0)
        {
            // The last item in the list is shown first.
            Display(scenarioItems[scenarioItems.Count - 1]);
        }
    }

    private void Display(SCItem item)
    {
        selectedItem = item;
        // The index comes from IndexOf, which returns the first matching entry.
        selectedItemIndex = scenarioItems.IndexOf(item);
        itemImage.sprite = SCItemBuilder.GetImageFor(item);
        if (analyzeCost != null)
        {
            analyzeCost.text = item.cost.ToString();
        }
    }

    public void AnalyzeClick()
    {
        if (scenarioItems == null || scenarioItems.Count == 0)
        {
            return;
        }
        AnalyzeItemHelper.Analyze(selectedItem);
        // Reloading hides the analyze button and resets the view to the newest item.
        RefreshView();
    }

    public void NextItem()
    {
        if (scenarioItems.Count == 0)
        {
            return;
        }
        selectedItemIndex++;
        // The modulo wraps forward; with 3 items, index 2 goes to 3 % 3 = 0.
        selectedItemIndex %= scenarioItems.Count;
        Display(scenarioItems[selectedItemIndex]);
    }

    public void PrevItem()
    {
        if (scenarioItems.Count == 0)
        {
            return;
        }
        selectedItemIndex--;
        if (selectedItemIndex < 0)
        {
            // Wraps backward; with 3 items, index 0 goes to -1 and then to 2.
            selectedItemIndex += scenarioItems.Count;
        }
        Display(scenarioItems[selectedItemIndex]);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        Debug.Log("Begin swipe");
        beginDragPoint = eventData.position;
        eventData.Use();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        Debug.Log("End swipe");
        Vector2 swipe = eventData.position - beginDragPoint;
        // The angle of the drag from the positive x axis, folded into 0 to 180 degrees. A drag of
        // (-100, 20) gives about 169 degrees, so it moves to the next item. A drag of (100, 20)
        // gives about 11 degrees, so it moves back. Drags between 80 and 100 degrees are mostly
        // vertical and are ignored. A drag of zero length gives 0 degrees.
        float angle = Math.Abs(Mathf.Atan2(swipe.y, swipe.x)) * Mathf.Rad2Deg;
        if (angle > 100f)
        {
            NextItem();
        }
        else if (angle < 80f)
        {
            PrevItem();
        }
        eventData.Use();
    }

    public void OnDrag(PointerEventData eventData)
    {
    }
}
