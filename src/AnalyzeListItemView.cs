/*
 * Shows one evidence item as a cell in the lab's analyze list and starts its analysis when it is
 * clicked. Setup picks which of two badges to show from the item's examined flag and whether the
 * scenario's current action is investigating this item. OnClick responds only while a badge is
 * visible. After calling AnalyzeItemHelper.Analyze, it tells every registered IRefreshable to
 * refresh. The listener list is static, so it is shared by all cells.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AnalyzeListItemView : MonoBehaviour
{
    public Image image;
    public GameObject bActive;
    public GameObject bInactive;
    public Text cost;
    public GameObject star;
    private SCItem item;
    /// <summary>
    /// Shared by every cell, so a page or list registers once and hears clicks on any item.
    /// </summary>
    private static List<IRefreshable> refreshListeners = new List<IRefreshable>();
    private float lastClickTime = -1f;

    public static void AddListener(IRefreshable listener)
    {
        Debug.Log("Adding refresh listener: " + (listener as UnityEngine.Object).GetInstanceID());
        // The Contains check keeps a listener that re-registers on each OnEnable from being
        // refreshed more than once per click.
        if (!refreshListeners.Contains(listener))
        {
            refreshListeners.Add(listener);
        }
    }

    public static void RemoveListener(IRefreshable listener)
    {
        refreshListeners.Remove(listener);
    }

    public void Setup(SCItem item)
    {
        this.item = item;
        image.sprite = SCItemBuilder.GetImageFor(item);
        cost.text = item.cost > 0 ? item.cost.ToString() : string.Empty;
        star.SetActive(item.cost > 0);
        SCAction action = ScenarioController.GetCurrentAction();
        // Four cases: examined and still the current Investigate target hides both badges;
        // examined shows the inactive badge; the current target but not yet examined shows the
        // active badge; anything else hides both.
        if (item.alreadyExamined && action.type == SCAction.Type.Investigate && action.param1 == this.item.id)
        {
            bActive.SetActive(false);
            bInactive.SetActive(false);
        }
        else if (item.alreadyExamined)
        {
            bActive.SetActive(false);
            bInactive.SetActive(true);
        }
        else if (action.type == SCAction.Type.Investigate && action.param1 == this.item.id)
        {
            bActive.SetActive(true);
            bInactive.SetActive(false);
        }
        else
        {
            bActive.SetActive(false);
            bInactive.SetActive(false);
        }
    }

    public void OnClick()
    {
        // A cell showing neither badge ignores clicks, so only the current target or an examined
        // item reacts.
        if (!bActive.activeSelf && !bInactive.activeSelf)
        {
            return;
        }
        // Ignores clicks that come within 0.3 seconds of the last accepted one; for example, a
        // click at 5.2 s after one at 5.0 s is dropped.
        if (lastClickTime + 0.3f > Time.time)
        {
            return;
        }
        lastClickTime = Time.time;
        SCAction action = ScenarioController.GetCurrentAction();
        if (item.alreadyExamined && action.type == SCAction.Type.Investigate && action.param1 == item.id)
        {
            return;
        }
        AnalyzeItemHelper.Analyze(item);
        for (int i = 0; i < refreshListeners.Count; i++)
        {
            // The cast uses Unity's overloaded null test, so a listener whose object was destroyed
            // reads as null and is skipped instead of called.
            if (refreshListeners[i] as UnityEngine.Object != null)
            {
                refreshListeners[i].Refresh();
            }
            else
            {
                Debug.LogWarning("One of the refresh listeners is null!");
            }
        }
    }

    private void OnDestroy()
    {
        // Empties the list shared by all cells, so listeners register again through AddListener in
        // their own OnEnable.
        refreshListeners.Clear();
    }
}
