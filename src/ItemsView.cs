/*
 * Lays out list cells for every item in the current scenario across a fixed set of slots, like a
 * carousel. Refresh reuses cells cached by item or makes new ones from the prefab. Adding a cell
 * moves the window to the newest items. RefreshView puts the visible cells into the slots and
 * hides the rest, but only when a change has set the dirty flag. Arrows, swipes, Next and Prev
 * move the window one cell at a time. It stays between 0 and the cell count minus the slot count.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class ItemsView : MonoBehaviour, IBeginDragHandler, IEventSystemHandler, IEndDragHandler, IDragHandler, IRefreshable
{
    private const float V_THRESHOLD = 10f;
    private List<Transform> allItems = new List<Transform>();
    /// <summary>
    /// Maps each item to its cell, so a Refresh updates existing cells instead of making new ones.
    /// </summary>
    private Dictionary<SCItem, AnalyzeListItemView> itemsCache = new Dictionary<SCItem, AnalyzeListItemView>();
    private Vector2 beginDragPoint;
    private int currentIndex;
    /// <summary>
    /// Set by any change to the cells or the window; RefreshView does its layout only while this is
    /// true.
    /// </summary>
    private bool dirty;
    public Transform[] itemSlots;
    public GameObject itemPrefab;
    public GameObject leftArrow;
    public GameObject rightArrow;
    public GameObject noEvidence;

    private void OnEnable()
    {
        dirty = true;
        AnalyzeListItemView.AddListener(this);
    }

    public void Clear()
    {
        dirty = true;
        for (int i = 0; i < allItems.Count; i++)
        {
            UnityEngine.Object.Destroy(allItems[i].gameObject);
        }
        allItems.Clear();
        itemsCache.Clear();
        RefreshView();
    }

    public void AddItem(Transform item)
    {
        dirty = true;
        allItems.Add(item);
        // Moves the window to the end; with 4 slots and 6 cells, currentIndex becomes 2, showing
        // cells 2 to 5.
        currentIndex = ((allItems.Count > itemSlots.Length) ? (allItems.Count - itemSlots.Length) : 0);
    }

    public void Next()
    {
        dirty = true;
        // Moves forward only while the window's last slot is not on the last cell; with 4 slots or
        // more and 4 cells, it never moves.
        if (currentIndex < allItems.Count - itemSlots.Length)
        {
            currentIndex++;
        }
        RefreshView();
    }

    public void Prev()
    {
        dirty = true;
        if (currentIndex > 0)
        {
            currentIndex--;
        }
        RefreshView();
    }

    public void Refresh()
    {
        if (null == this)
        {
            return;
        }
        List<SCItem> scenarioItems = ScenarioItemsManager.GetScenarioItems(ScenarioController.GetCurrentScenarioId());
        Dictionary<SCItem, AnalyzeListItemView> dictionary = new Dictionary<SCItem, AnalyzeListItemView>();
        // Builds a new cache from the current item list. Items no longer listed are dropped from
        // the cache.
        for (int i = 0; i < scenarioItems.Count; i++)
        {
            if (itemsCache.ContainsKey(scenarioItems[i]) && itemsCache[scenarioItems[i]] != null)
            {
                dictionary[scenarioItems[i]] = itemsCache[scenarioItems[i]];
                dictionary[scenarioItems[i]].Setup(scenarioItems[i]);
                continue;
            }
            GameObject cell = UnityEngine.Object.Instantiate(itemPrefab);
            // The new cell is moved into the scene that holds this view, so it belongs to that
            // scene and not to whichever scene is active.
            SceneManager.MoveGameObjectToScene(cell, gameObject.scene);
            AnalyzeListItemView component = cell.GetComponent<AnalyzeListItemView>();
            component.Setup(scenarioItems[i]);
            dictionary[scenarioItems[i]] = component;
            AddItem(cell.transform);
        }
        // dirty is set only when AddItem ran, so a pass that reuses every cell does not lay the
        // slots out again.
        itemsCache = dictionary;
        RefreshView();
    }

    public void RefreshView()
    {
        if (!dirty)
        {
            return;
        }
        dirty = false;
        for (int i = 0; i < allItems.Count; i++)
        {
            // Cell i goes into slot i - currentIndex; with currentIndex 2 and 4 slots, cells 2 to
            // 5 fill slots 0 to 3.
            if (i >= currentIndex && i < currentIndex + itemSlots.Length)
            {
                allItems[i].gameObject.SetActive(true);
                allItems[i].SetParent(itemSlots[i - currentIndex]);
                allItems[i].localPosition = Vector3.zero;
                // The position and scale are reset because SetParent keeps the cell's world
                // transform by default.
                allItems[i].localScale = Vector3.one;
            }
            else
            {
                allItems[i].gameObject.SetActive(false);
            }
        }
        if (allItems.Count <= itemSlots.Length)
        {
            leftArrow.SetActive(false);
            rightArrow.SetActive(false);
        }
        else
        {
            leftArrow.SetActive(currentIndex != 0);
            // With 6 cells, 4 slots and currentIndex 2, the left arrow shows and the right arrow
            // hides.
            rightArrow.SetActive(currentIndex != allItems.Count - itemSlots.Length);
        }
        if (noEvidence != null)
        {
            noEvidence.SetActive(allItems.Count == 0);
        }
    }

    private void OnDestroy()
    {
        AnalyzeListItemView.RemoveListener(this);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        beginDragPoint = eventData.position;
        eventData.Use();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        Debug.Log("End swipe");
        Vector2 swipe = eventData.position - beginDragPoint;
        // Same angle test as in EvidencePageView: a mostly leftward drag (over 100 degrees) calls
        // Next, and a mostly rightward one (under 80) calls Prev.
        float angle = Mathf.Abs(Mathf.Atan2(swipe.y, swipe.x)) * Mathf.Rad2Deg;
        Debug.Log(angle);
        if (angle > 100f)
        {
            Next();
        }
        else if (angle < 80f)
        {
            Prev();
        }
        eventData.Use();
    }

    public void OnDrag(PointerEventData eventData)
    {
    }
}
