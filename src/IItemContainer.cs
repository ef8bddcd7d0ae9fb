/*
 * Container contract to read the item list, add one item, or clear them all.
 */
using UnityEngine;
using System.Collections.Generic;

public interface IItemContainer
{
    List<SCItem> GetItems();
    void AddItem(SCItem item);
    void ClearItems();
}
