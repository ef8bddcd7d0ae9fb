/*
 * Holds the player's persistent money, stars and experience as static state, each read lazily from
 * PlayerPrefs with -1 meaning not yet read. Every change is written back and saved at once, then
 * announced through its event. Level comes from experience through ExpMapper, and crossing a whole
 * level in AddXP triggers LevelUp, which pays coins, may grant an inventory bonus and shows a
 * popup. The energy controller is created on first access.
 */
using System;
using UnityEngine;

public static class Player
{
    private const string STARS_PREFS_KEY = "b930d306eaf1efc029a25384ca9bfcf989f8d829";
    private const string MONEY_PREFS_KEY = "4f7ab3d217db551df3f80aec816c2fbe0dcd6ba4";
    private const string LEVEL_PREFS_KEY = "92378886fb954716e45a2b18fad5ef268b3c44a2";
    private const string EXP_PREFS_KEY = "a9e92ebb42b335bcfd498f6c585bf7e0bdd454da";

    private const int COINS_FOR_LEVEL_UP = 200;

    private static EnergyController _energyController;

    /// <summary>
    /// -1 marks a value not yet loaded; each getter and mutator reads PlayerPrefs when it sees that
    /// marker.
    /// </summary>
    private static int _money = -1;
    private static int _stars = -1;
    private static int _exp = -1;

    public static event Action<int> onExpChanged;
    public static event Action<float> onLevelChanged;
    public static event Action<int> onMoneyChanged;
    public static event Action<int> onStarsChanged;

    private static PlayerSkinManager skinManager = new PlayerSkinManager();

    /// <summary>
    /// Fractional; callers floor it to get the whole level.
    /// </summary>
    public static float level { get { return ExpMapper.map(exp); } }
    public static int money { get {
            if (_money == -1)
            {
                _money = PlayerPrefs.GetInt(MONEY_PREFS_KEY, 0);
            }
            return _money;
        } }
    public static int stars { get {
            if (_stars == -1)
            {
                _stars = PlayerPrefs.GetInt(STARS_PREFS_KEY, 0);
            }
            return _stars;
        } }
    public static int exp { get {
            if (_exp == -1)
            {
                _exp = PlayerPrefs.GetInt(EXP_PREFS_KEY, 0);
            }

            return _exp; 
    } }
    public static int energy {  get { return energyController.energy; } }
    public static string nick { get { return Settings.playerName; } }

    public static EnergyController energyController {
        get {
            if (_energyController == null)
            {
                // Created on first access as its own GameObject, which DontDestroyOnLoad keeps
                // across scene loads.
                var energyControllerGO = new GameObject("EnergyController");
                _energyController = energyControllerGO.AddComponent<EnergyController>();
                UnityEngine.Object.DontDestroyOnLoad(energyControllerGO);
            }
            return _energyController;
        }
    }

    public static void AddXP(int amount)
    {
        if (_exp == -1)
        {
            _exp = PlayerPrefs.GetInt(EXP_PREFS_KEY, 0);
        }
        
        // Whole levels before and after the gain are compared, so a gain that spans several levels
        // still calls LevelUp only once.
        int level = Mathf.FloorToInt(ExpMapper.map(_exp));

        _exp += amount;

        if (Mathf.FloorToInt(ExpMapper.map(_exp)) > level)
        {
            // LevelUp runs before the new exp is saved and before onExpChanged fires, although
            // _exp already holds the new total.
            LevelUp();
        }

        PlayerPrefs.SetInt(EXP_PREFS_KEY, _exp);
        PlayerPrefs.Save();

        if (onExpChanged != null)
        {
            onExpChanged(_exp);
        }
    }

    private static void LevelUp()
    {
        // Goes through AddMoney, so it also saves, advances the EarnedCoins achievement and fires
        // onMoneyChanged.
        AddMoney(COINS_FOR_LEVEL_UP);
        var newLevel = Mathf.FloorToInt(ExpMapper.map(_exp));
        // Each flag compares only the new level with the one below it: at level 5, 2 hints beats 1
        // and the cap rises from 10 to 11, so both flags are true.
        var hintsAdded = HintMapper.map(newLevel) > HintMapper.map(newLevel - 1);
        var energyAdded = EnergyMapper.map(newLevel) > EnergyMapper.map(newLevel - 1);
        bool bonusAdded = false;

        // level reads the already-updated _exp, so the energy box is granted on reaching level 3.
        if (Mathf.FloorToInt(level) == 3)
        {
            bonusAdded = true;
            inventory.Add("energy_box", 1);
        }

        PopupController.LevelUpPopup(Mathf.FloorToInt(ExpMapper.map(_exp)), COINS_FOR_LEVEL_UP, hintsAdded, energyAdded, bonusAdded);

        if (onLevelChanged != null)
        {
            // The whole level is passed, converted to float for the event.
            onLevelChanged(Mathf.FloorToInt(ExpMapper.map(_exp)));
        }
    }

    public static void AddStars(int amount)
    {
        if (_stars == -1)
        {
            _stars = PlayerPrefs.GetInt(STARS_PREFS_KEY, 0);
        }

        _stars += amount;
        // Only gains advance the EarnedStars achievement; a negative amount subtracts without any
        // check.
        if (amount > 0)
        {
            Achievements.TryAdvance(Achievement.Type.EarnedStars, amount);
        }

        PlayerPrefs.SetInt(STARS_PREFS_KEY, _stars);
        PlayerPrefs.Save();

        if (onStarsChanged != null)
        {
            onStarsChanged(_stars);
        }
    }
    
    public static bool TryUseStars(int amount)
    {
        if (_stars == -1)
        {
            _stars = PlayerPrefs.GetInt(STARS_PREFS_KEY, 0);
        }
        if (_stars >= amount)
        {
            _stars -= amount;
            PlayerPrefs.SetInt(STARS_PREFS_KEY, _stars);
            PlayerPrefs.Save();
            if (onStarsChanged != null)
            {
                onStarsChanged(_stars);
            }
            return true;
        }
        return false;
    }

    public static void AddMoney(int amount)
    {
        Debug.Log("AddMoney: " + amount);

        if (_money == -1)
        {
            _money = PlayerPrefs.GetInt(MONEY_PREFS_KEY, 0);
        }

        if (amount > 0)
        {
            Achievements.TryAdvance(Achievement.Type.EarnedCoins, amount);
        }

        _money += amount;
        PlayerPrefs.SetInt(MONEY_PREFS_KEY, _money);
        PlayerPrefs.Save();
        if (onMoneyChanged != null)
        {
            onMoneyChanged(_money);
        }
    }

    /// <summary>
    /// Fails with no change when funds fall short; spending does not advance any achievement.
    /// </summary>
    public static bool TryUseMoney(int amount)
    {
        if (_money == -1)
        {
            _money = PlayerPrefs.GetInt(MONEY_PREFS_KEY, 0);
        }
        if (_money >= amount)
        {
            _money -= amount;
            if (onMoneyChanged != null)
            {
                onMoneyChanged(_money);
            }
            PlayerPrefs.SetInt(MONEY_PREFS_KEY, _money);
            PlayerPrefs.Save();
            return true;
        }

        return false;
    }

    public static PlayerSkinManager GetSkinManager()
    {
        return skinManager;
    }

    public static readonly Inventory inventory = new Inventory();
}
