/*
 * Displays the held count of one inventory item and keeps it current by listening to inventory
 * changes while enabled. It also switches on an optional effect object whenever this item's count
 * changes.
 */
using UI = UnityEngine.UI;
using UnityEngine;

[RequireComponent(typeof(UI.Text))]
public class InventoryItemView : MonoBehaviour, IRefreshable
{
    public string item_id;
    public GameObject fx;
    private UI.Text textCache;

    private void OnEnable()
    {
        // Cached before Refresh, which writes to it.
        if (textCache == null)
        {
            textCache = GetComponent<UI.Text>();
        }
        Refresh();
        Player.inventory.onChange += OnChangeHandler;
    }

    private void OnDisable()
    {
        // Pairs with the subscription in OnEnable so re-enabling does not attach the handler
        // twice.
        Player.inventory.onChange -= OnChangeHandler;
    }

    public void Refresh()
    {
        textCache.text = Player.inventory.Get(item_id).ToString();
    }

    public void OnChangeHandler(string id)
    {
        if (id == item_id)
        {
            Refresh();
            if (fx != null)
            {
                fx.SetActive(true);
            }
        }
    }
}
