/*
 * Player settings kept in PlayerPrefs: language, music and effects switches, user id, name and
 * email. The setters for language, the switches, name and email save the value and then call
 * Refresh on every registered listener; the language setter first reloads the localized texts.
 * Name and email ignore empty values, and a new email is passed to APIClient.TrySaveEmail together
 * with the old one.
 */
using System.Collections.Generic;
using MIVEFEN.F260.i18n;
using UnityEngine;

public static class Settings
{
    private const string LANG_KEY = "59585e42a361d6567d57da78bc8e550955cfc859";

    private static List<IRefreshable> changeListeners = new List<IRefreshable>();

    private static readonly Dictionary<SystemLanguage, string> availableLanguages = new Dictionary<SystemLanguage, string>()
    {
        {SystemLanguage.English, "en"},
        {SystemLanguage.Polish, "pl"},
        {SystemLanguage.Korean, "ko"}
    };

    public static string language
    {
        get
        {
            // With no language stored, the device language is mapped to a supported code and
            // saved, so the choice stays fixed on later runs.
            var lang = PlayerPrefs.GetString(LANG_KEY, string.Empty);
            if (string.IsNullOrEmpty(lang))
            {
                lang = DefaultLanguage();
                PlayerPrefs.SetString(LANG_KEY, lang);
                PlayerPrefs.Save();
            }
            return lang;
        }

        set
        {
            PlayerPrefs.SetString(LANG_KEY, value);
            PlayerPrefs.Save();

            LocalizedText.localeFile = value;
            LocalizedText.ReadLocale();
            LocalizedText.FireRefreshAll();

            NotifyListeners();
        }
    }

    public static bool musicOn
    {
        get
        {
            // Both switches default to on (1) when never set.
            return PlayerPrefs.GetInt("music_on", 1) == 1;
        }

        set
        {
            PlayerPrefs.SetInt("music_on", value ? 1 : 0);
            PlayerPrefs.Save();
            NotifyListeners();
        }
    }

    public static bool sfxOn
    {
        get
        {
            return PlayerPrefs.GetInt("sfx_on", 1) == 1;
        }

        set
        {
            PlayerPrefs.SetInt("sfx_on", value ? 1 : 0);
            PlayerPrefs.Save();
            NotifyListeners();
        }
    }

    public static int userId
    {
        get
        {
            // -1 means no id is stored; GameLoader checks for it to resend the email.
            return PlayerPrefs.GetInt("userId", -1);
        }

        set
        {
            // Unlike the other setters, this one neither saves nor notifies listeners.
            PlayerPrefs.SetInt("userId", value);
        }
    }

    public static string playerName
    {
        get
        {
            return PlayerPrefs.GetString("player_name", string.Empty);
        }

        set
        {
            if (!string.IsNullOrEmpty(value))
            {
                PlayerPrefs.SetString("player_name", value);
                PlayerPrefs.Save();
                NotifyListeners();
            }
        }
    }

    public static string email
    {
        get
        {
            return PlayerPrefs.GetString("player_email", string.Empty);
        }

        set
        {
            if (!string.IsNullOrEmpty(value))
            {
                // The old address is read before it is overwritten, so both reach TrySaveEmail.
                var oldMail = PlayerPrefs.GetString("player_email", string.Empty);
                PlayerPrefs.SetString("player_email", value);
                PlayerPrefs.Save();
                NotifyListeners();
                APIClient.TrySaveEmail(oldMail, value);
            }
        }
    }

    public static void RegisterListener(IRefreshable listener)
    {
        changeListeners.Add(listener);
    }

    public static void DeregisterListener(IRefreshable listener)
    {
        changeListeners.Remove(listener);
    }

    private static void NotifyListeners()
    {
        // Count is read on each pass, so a listener added during Refresh is also called in the
        // same loop.
        for (int i = 0; i < changeListeners.Count; i++)
            changeListeners[i].Refresh();
    }

    private static string DefaultLanguage()
    {
        // Languages other than English, Polish and Korean fall back to "en".
        var lang = Application.systemLanguage;
        if (availableLanguages.ContainsKey(lang))
            return availableLanguages[lang];
        return "en";
    }
}
