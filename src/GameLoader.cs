/*
 * Boots the game. Start sets up the store, the current scenario, timers and notifications, and
 * sets the locale. Update fills the loading bar for about 0.9 seconds. A coroutine on the
 * persistent anchor then loads MainUI and PopupScene additively, makes MainUI active and unloads
 * _GameLoaderScene.
 */
using System;
using System.Collections;
using MIVEFEN.F260.i18n;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameLoader : MonoBehaviour
{
    public LoadingView loader;
    public GameObject debugMenuPrefab;

    float t = 0;
    bool wait = true;

    void Start()
    {
        ParentalGateBinding.Init(null);
        IAPController.Get().Init(Shop.allIAPs, Shop.instance);
        var scenario = ScenarioListManager.getCurrentScenarioId();
        ScenarioController.Load(scenario);

        // Called after the scenario is loaded, since it reads a character's interrogation state.
        QuickAndDirtyBugfix(scenario);

        TakeABreakPopup.Setup();
        DateTimeHelper.Init();
        ToastManager.Init();
        NotificationManager.Init();
        
        LocalizedText.localeFile = Settings.language;
        Debug.Log("Checking if we need to send email, userId=" + Settings.userId + ", email="  + Settings.email);
        // -1 is the Settings default when no id is stored, so the stored email is sent with no old
        // address.
        if (Settings.userId == -1)
        {
            APIClient.TrySaveEmail(null, Settings.email);
        }
    }

    void Update()
    {
        if (wait)
        {
            loader.SetProgress(t);

            t += Time.deltaTime;
            if (t > 0.9f)
            {
                wait = false;
                // The coroutine runs on the persistent anchor rather than on this component, whose
                // scene it unloads at the end.
                PersistentAnchor.StartCoroutineOnAnchor(LoadMainMenu());
            }
        }
    }

    IEnumerator LoadMainMenu()
    {
        var sc1 = SceneManager.LoadSceneAsync("MainUI", LoadSceneMode.Additive);
        var sc2 = SceneManager.LoadSceneAsync("PopupScene", LoadSceneMode.Additive);

        while (!sc1.isDone || !sc2.isDone)
            yield return null;

        // A missing player name opens the setup popup once both scenes have loaded.
        if (string.IsNullOrEmpty(Settings.playerName))
            PopupController.ShowStartSetupPopup();

        loader.SetProgress(1f);

        yield return null;

        // An ArgumentException from SetActiveScene is ignored, so the loader scene is unloaded
        // either way.
        try {
            SceneManager.SetActiveScene(SceneManager.GetSceneByName("MainUI"));
        }
        catch(ArgumentException) {
        }
        SceneManager.UnloadScene("_GameLoaderScene");
    }

    void QuickAndDirtyBugfix(string currentScenario)
    {
        // Runs once per install: a stored flag returns early, and the flag is set before the
        // checks. One star is given unless the scenario is sc_01_TM, or it is sc_02_DS and the
        // checked character is not yet interrogated.
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("c542f223816e92e4cece844a6e9c8fec59c1d65e")))
            return;
        PlayerPrefs.SetString("c542f223816e92e4cece844a6e9c8fec59c1d65e", "1");

        if (currentScenario == "sc_01_TM")
            return;
        if (currentScenario == "sc_02_DS")
            if (!SCCharacterList.GetCharacter("sc_02_DS", "martwiak").interrogated)
                return;

        Player.AddStars(1);
    }
}
