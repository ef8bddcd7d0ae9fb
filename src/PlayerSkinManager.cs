/*
 * Keeps the player's owned skin ids and chosen avatar, loads them from PlayerPrefs on first use
 * and writes them back after changes. A fixed table maps skin ids to Skin records, which views
 * read through GetSkin and the avatar property. Buying checks the level gate, spends money through
 * Player, marks the skin owned and selects it, while awarding skips the money. Awards, purchases
 * and avatar selections notify the static listener list, which views join in OnEnable and leave in
 * OnDisable.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class PlayerSkinManager
{
	const string AVATAR_PREFS_KEY = "5582bbd83960014f29e5345c77ac7c6704b25c2f";
	const string OWNED_SKINS_KEY = "d08c83736d0745d5da91cfa833092afd62d7b4dd";
	/// <summary>
	/// The avatar getter, IsSkinOwned, AwardSkin, BuySkin and isCurrent call Load while this is
	/// false, so the stored ids are read before anything uses or overwrites them.
	/// </summary>
	bool loaded;

	HashSet<int> ownedSkinIds = new HashSet<int>();
	/// <summary>
	/// Each key equals the id passed first to its Skin, which lets isCurrent(skin.id) compare table
	/// ids with avatarId.
	/// </summary>
	Dictionary<int, Skin> skinDetails = new Dictionary<int, Skin>
	{
		{0,     new Skin(0,  "00_default",           0,   0)},
        {9,     new Skin(9,  "9_europejczyk",    0,    1000)},
        {5,     new Skin(5,  "5_afroamerykanin", 0,    1000)},
        {1,     new Skin(1,  "1_europejka",      0,    1000)},
        {3,     new Skin(3,  "3_afroamerykanka", 0,    1000)},
        {6,     new Skin(6,  "6_azjata",         0,    1000)},
        {7,     new Skin(7,  "7_azjatka",        0,    1000)},
        {8,     new Skin(8,  "8_latino",         0,    1000)},
        {10,    new Skin(10, "10_latynoska",     0,    1000)},
        // premium
        {13,    new Skin(13, "13_cowboy",        0,    2000)},
        {15,    new Skin(15, "15_indianka",      0, 	2000)},
        {11,    new Skin(11, "11_astronauta",    0, 	2500)},
        {18,    new Skin(18, "18_ksiezniczka",   0, 	2500)},
        {2,     new Skin(2,  "2_szerlok",        0,	3000)},
        {17,    new Skin(17, "17_pani_detektyw", 0, 	3000)},
        {16,    new Skin(16, "16_ninja",         0, 	3500)},
        {20,    new Skin(20, "20_panda",         0, 	3500)},
        {19,    new Skin(19, "19_superbohater",  0, 	4000)},
        {4,     new Skin(4,  "4_czarodziejka",   0, 	4000)},
        {14,    new Skin(14, "14_dino",          0, 	4500)},
        {12,    new Skin(12, "12_elf",           0, 	4500)},
    };

    int avatarId;

    public Sprite avatar
    {
        get
        {
            if (!loaded)
            {
                Load();
            }

            // Throws KeyNotFoundException if the stored avatar id is not a key in the table.
            return skinDetails[avatarId].sprite;
        }
    }

    /// <summary>
    /// The list is static, so one list serves every manager instance, and a listener registered
    /// twice is kept once.
    /// </summary>
    static List<IRefreshable> changeListeners = new List<IRefreshable>();
    public static void RegisterListener( IRefreshable listener ) {
        if ( !changeListeners.Contains( listener ) ) {
            changeListeners.Add( listener );
        }
    }

    public static void DeregisterListener( IRefreshable listener ) {
        changeListeners.Remove( listener );
    }


    private void Load()
    {
        // The stored value holds ids joined by ';', so "3;9" gives {3, 9}. An empty or missing
        // value splits into one empty piece that TryParse rejects, which leaves the set empty.
        string[] ids = PlayerPrefs.GetString(OWNED_SKINS_KEY, string.Empty).Split(';');
        int id;
        for (int i = 0; i < ids.Length; ++i)
        {
            if (int.TryParse(ids[i], out id))
            {
                ownedSkinIds.Add(id);
            }
        }

        // Defaults to 0, the default skin, when nothing is stored.
        avatarId = PlayerPrefs.GetInt(AVATAR_PREFS_KEY, 0);

        loaded = true;
    }

    private void Save()
    {
        StringBuilder b = new StringBuilder();
        foreach (int e in ownedSkinIds)
        {
            b.Append(e).Append(';');
        }
        // Drops the ';' appended after the last id.
        b.Length--;
        PlayerPrefs.SetString(OWNED_SKINS_KEY, b.ToString());
        PlayerPrefs.SetInt(AVATAR_PREFS_KEY, avatarId);
        PlayerPrefs.Save();
    }

    public bool IsSkinOwned(int skinId)
    {
        if (!loaded)
        {
            Load();
        }

        return ownedSkinIds.Contains(skinId);
    }

    public void AwardSkin(int id)
    {
        // Loads first, so the save keeps the skins and avatar already stored.
        if (!loaded)
        {
            Load();
        }

        Debug.Log("Awarding skin " + id);
        ownedSkinIds.Add(id);
        Save();

        for (int i = 0; i < changeListeners.Count; ++i)
        {
            changeListeners[i].Refresh();
        }
    }

    public bool BuySkin( int id ) {
        if (!loaded) {
            Load();
        }

        // The id must be a key in the table, or the lookup throws KeyNotFoundException.
        if (Player.level < skinDetails[id].minLevel)
        {
            return false;
        }

        if (Player.TryUseMoney(skinDetails[id].price))
        {
            // The id is added before SetAvatar is called, because SetAvatar only accepts 0 or an
            // owned id.
            ownedSkinIds.Add(id);
            SetAvatar(id);
            // SetAvatar has already stored the avatar, so this call persists the new owned list
            // before listeners refresh again.
            Save();

            for (int i = 0; i < changeListeners.Count; ++i)
            {
                changeListeners[i].Refresh();
            }

            return true;
        }

        return false;
    }

    public void SetAvatar( int avatarId ) {
        if ( avatarId == 0 || IsSkinOwned( avatarId ) ) {
            this.avatarId = avatarId;
            PlayerPrefs.SetInt( AVATAR_PREFS_KEY, avatarId );
            PlayerPrefs.Save();
        }

        // Listeners are notified even when the id is refused, so views redraw the unchanged state.
        for ( int i = 0; i < changeListeners.Count; ++i ) {
            changeListeners[i].Refresh();
        }
    }

    public Skin GetSkin( int id ) {
        if ( skinDetails.ContainsKey( id ) ) {
            return skinDetails[id];
        }

        return new Skin();
    }

    public bool isCurrent( int skinId ) {
        if (!loaded) {
            Load();
        }

        return avatarId == skinId;
    }
}
