/*
 * A dialog that also keeps a list of items, created on the first add or clear. GetItems returns a
 * new empty list when none exists, so adding to that list does not reach the dialog.
 */
using System.Collections.Generic;
using MIVEFEN.F260.Dialog;
using UnityEngine;

public class DialogWithItems : Dialog, IItemContainer
{
    private List<SCItem> items;

    public List<SCItem> GetItems()
    {
        return items ?? new List<SCItem>();
    }

    public void AddItem(SCItem item)
    {
        if (items == null)
            items = new List<SCItem>();

        Debug.Log("Adding item: " + item);
        items.Add(item);
    }

    public void ClearItems()
    {
        if (items == null)
            items = new List<SCItem>();
        items.Clear();
    }
}
