/*
 * Shared helpers. Award maps each reward type to money, stars, an inventory item or a skin.
 * Cleared-room state is kept per room as a semicolon-joined list of keys in one PlayerPrefs
 * string. The privacy policy opens only after the parental gate succeeds.
 */
using System;
using System.Collections.Generic;
using MIVEFEN.F260.i18n;
using UnityEngine;
using UnityEngine.UI;

public static class Global
{
    public const string FAMILY_FRIENDLY_URL = "http://familyfriendly.example/";

    private const string _CLEARED_ROOM_KEY = "38f2af449278cfa68bd76aee15fac0789e18b20a";

    static Action<bool> eb;

    public static void Award(Reward r)
    {
        Debug.Log("Trying to award " + r);

        // Types not listed are ignored; for Avatar, amount picks the skin to award.
        switch (r.type)
        {
            case Reward.Type.Money:     Player.AddMoney(r.amount); break;
            case Reward.Type.Stars:     Player.AddStars(r.amount); break;
            case Reward.Type.Energy:    Player.inventory.Add("energy_box", r.amount); break;
            case Reward.Type.Hint:      Player.inventory.Add("bonus_hint", r.amount); break;
            case Reward.Type.FullCombo: Player.inventory.Add("full_combo", r.amount); break;
            case Reward.Type.Avatar:    Player.GetSkinManager().AwardSkin(r.amount); break;
        }
    }

    public static void Award(IEnumerable<Reward> rewards)
    {
        foreach (var reward in rewards)
            Award(reward);
    }

    public static bool isRoomCleared(string id, string clearKey)
    {
        // Example: room "r1" stored as ";a;b" splits into "", "a" and "b", so key "a" counts as
        // cleared.
        var item = String.Format("{0}.{1}", _CLEARED_ROOM_KEY, id);
        var itemData = PlayerPrefs.GetString(item, string.Empty).Split(';');
        return Array.Exists(itemData, k => k == clearKey);
    }

    public static void ClearRoom(string id, string clearKey)
    {
        var item = String.Format("{0}.{1}", _CLEARED_ROOM_KEY, id);
        var itemData = PlayerPrefs.GetString(item, string.Empty).Split(';');
        
        if (!Array.Exists(itemData, k => k == clearKey))
        {
            // Each new key is appended after a semicolon, so the stored string starts with one. A
            // key already present is not written again.
            var saveData = PlayerPrefs.GetString(item, string.Empty) + ";" + clearKey;
            PlayerPrefs.SetString(item, saveData);
            PlayerPrefs.Save();
        }
    }
    
    public static void ShowPrivacyPolicy()
    {
        // The action is set before the gate is shown, and a failed check opens nothing.
        ParentalGateBinding.ChangeAction(success =>
            {
                if (success)
                    Application.OpenURL(LocalizedText.GetKey("privacy_policy_url"));
            }
        );
        ParentalGateBinding.Show();
    }
}
