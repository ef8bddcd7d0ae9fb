/*
 * Keeps item counts in PlayerPrefs under keys built from a fixed prefix and a per-item string,
 * saving and raising onChange on every Add.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Inventory
{   
    private const string INVENTORY_PREFIX = "e903c_";

    private static readonly Dictionary<string, string> INVENTORY_KEYS = new Dictionary<string, string>()
    {
         {"bonus_hint", "8ad6a2d5a8afea9a67788e72c89471f3466ddcc5"},
         {"full_combo", "e97cd363a480716dc3b700f54d11d5d3f0fe78ae"},
         {"energy_box", "87aa4b91bb4475ac8188963236c2904b089c434d"},
    };

    public event Action<string> onChange;

    private string GetPrefsKey(string item)
    {
        // Only the three item names in INVENTORY_KEYS are accepted; any other name makes the
        // dictionary indexer throw KeyNotFoundException.
        return string.Format("{0}{1}", INVENTORY_PREFIX, INVENTORY_KEYS[item]);
    }

    public int Get(string item)
    {
        return PlayerPrefs.GetInt(GetPrefsKey(item), 0);
    }

    public void Add(string item, int amount)
    {
        var prefsKey = GetPrefsKey(item);
        // A negative amount subtracts, and no floor is applied here, so TryUse is the path that
        // checks the count.
        PlayerPrefs.SetInt(prefsKey, PlayerPrefs.GetInt(prefsKey, 0) + amount);
        PlayerPrefs.Save();

        if (onChange != null)
        {
            onChange(item);
        }
    }

    public bool TryUse(string item, int amount)
    {
        // Fails without any change when the stored count is below amount; otherwise it goes
        // through Add, so onChange fires.
        if (Get(item) < amount)
        {
            return false;
        }

        Add(item, -amount);
        return true;
    }
}
