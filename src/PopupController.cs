/*
 * Static front for every popup in the additive PopupScene. Each Show method starts a coroutine on
 * PersistentAnchor, so it can be called from any scene. The coroutine loads PopupScene when it is
 * not loaded, waits one more frame, then calls Show on a popup reference held by _instance.
 * _instance is set in Awake by the controller in that scene, so popups are reached only after the
 * scene has loaded and that extra frame has passed. Load shares one pending load among callers.
 */
using System;
using System.Collections;
using UnityEngine;

public class PopupController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake by the controller in PopupScene. The show coroutines read it directly;
    /// ShowStartSetupPopupC alone checks it for null first.
    /// </summary>
    private static PopupController _instance;
    /// <summary>The PopupScene load under way, handed to every caller until it is done.</summary>
    private static AsyncOperation loading;

    /// <summary>
    /// Read-only access to the controller; it is null until PopupScene has loaded. HOPlayPopup uses
    /// it to watch the shop popups.
    /// </summary>
    public static PopupController instance { get { return _instance; } }

    /// <summary>
    /// Popup references set on the PopupScene controller; each static Show method below opens one
    /// of them.
    /// </summary>
    public PlayPopup puzzlePlayPopup;
    public PlayPopup findMGPlayPopup;
    public PlayPopup clearMGPlayPopup;
    public PlayPopup newEvidencePopup;
    public PlayPopup minigameTryAgainPopup;
    public PlayPopup playPopup;
    public PlayPopup showMapQuestion;
    public TakeABreakPopup breakPopup;
    public ShopPopupView shopEnergy;
    public ShopPopupView shopMoney;
    public ShopPopupView shopStars;
    public ShopPopupView shopSkins;
    public YesNoPopup shopBuyConfirm;
	public BuySkinConfirmPopup shopBuySkinConfirm;
    public ActionPopup notEnoughStarsPopup;
    public ActionPopup notEnoughEnergyPopup;
    public ActionPopup notEnoughMoneyPopup;
	public ActionPopup analysisReadyPopup;
    public FamilyFriendlyPopup familyFriendlyPopup;
	public AchievementsPopupView achievementsPopup;
    
    /// <summary>
    /// These three are opened by activating them directly rather than through a popup script.
    /// </summary>
    public GameObject settingsPopup;
    public GameObject tabletView;
    public GameObject startSetupPopup;
    
    public RaterPopup ratingPopup;
    public ActionPopup exitPopup;
    public ActionPopup breakHOPopup;
    public AnalysisStartedPopup analysisStartPopup;

    public LevelUpPopup levelUpPopup;
    /// <summary>
    /// Chosen over levelUpPopup when the level-up request carries the energy-box flag.
    /// </summary>
    public LevelUpPopup levelUpPopupBonus;

    public MinigameRewardsPopup minigameEndPopup;
    public DailyRewardPopup dailyRewardsPopup;
    
    public PlayPopup chapterEndPopup;

    public AchievRewardPopup achievRewardPopup;
    
    private void Awake()
    {
        // Runs when PopupScene's objects are loaded; until then _instance is null.
        _instance = this;
    }

    public static AsyncOperation Load()
    {
        // Returns null when PopupScene is already loaded; a coroutine that yields this null only
        // waits one frame.
        AsyncOperation asyncOperation = null;
        // Guards against loading PopupScene a second time, which would make a second controller
        // replace the instance; a load still under way is handed to later callers too.
        if (!CheckSceneLoaded())
        {
            // A finished operation is not reused, so a scene that was unloaded after an earlier
            // load gets loaded again.
            if (loading == null || loading.isDone)
                loading = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("PopupScene", UnityEngine.SceneManagement.LoadSceneMode.Additive);
            // While a load is pending, repeated calls all get this same operation, so several
            // popups requested in the same frame wait on one load.
            asyncOperation = loading;
        }
        return asyncOperation;
    }

    private static bool CheckSceneLoaded()
    {
        Debug.Log("PopupController.CheckSceneLoaded");
        // isLoaded stays false until loading completes, so callers arriving mid-load also go
        // through Load and get the shared operation.
        return UnityEngine.SceneManagement.SceneManager.GetSceneByName("PopupScene").isLoaded;
    }

    //Scene refs view
    public static void ShowRatingPopup(System.Action callback)
    {
        // The coroutine runs on PersistentAnchor rather than on this controller, so it can run
        // before PopupScene, and therefore any controller, exists.
        PersistentAnchor.StartCoroutineOnAnchor(ShowRatingPopupC(callback));
    }

    public static IEnumerator ShowRatingPopupC(System.Action callback)
    {
        if (!CheckSceneLoaded())
        {
			    // Yielding the AsyncOperation suspends the coroutine until the load finishes.
			    yield return PopupController.Load();
        }
        // One more frame after the load before _instance is used; every show coroutine below
        // repeats this step.
        yield return null;
        _instance.ratingPopup.Show(callback);
    }

    public static void ShowMapQuestion(System.Action callback)
    {
        PersistentAnchor.StartCoroutineOnAnchor(ShowMapQuestionC(callback));
    }

    public static IEnumerator ShowMapQuestionC(System.Action callback)
    {
       if (!CheckSceneLoaded())
            yield return PopupController.Load();

       yield return null;
        _instance.showMapQuestion.Show(callback);
    }
    
    public static void ShowTabletView()
    {
        PersistentAnchor.StartCoroutineOnAnchor(ShowTabletViewC());
    }

    public static IEnumerator ShowTabletViewC()
    {
		if (!CheckSceneLoaded())
			yield return PopupController.Load();
        yield return null;
		// Tablet and settings views are plain GameObjects, so showing them is activation alone.
		_instance.tabletView.SetActive(true);
    }

    public static void ShowSettingsPopup()
    {
        PersistentAnchor.StartCoroutineOnAnchor(ShowSettingsPopupC());
    }

    public static IEnumerator ShowSettingsPopupC()
    { 
		if (!CheckSceneLoaded())
			yield return PopupController.Load();

        yield return null;
        _instance.settingsPopup.SetActive(true);
    }

	//end refs

    public static void MinigameEndPopup(MinigameResults results, System.Action callback)
    {
        PersistentAnchor.StartCoroutineOnAnchor(MinigameEndPopupC(results, callback));
    }

    static IEnumerator MinigameEndPopupC(MinigameResults results, System.Action callback)
    {
        if (!CheckSceneLoaded())
            yield return PopupController.Load();

        yield return null;
        _instance.minigameEndPopup.Show(results, callback);
    }

  public static void ShowNewEvidencePopup(Sprite image, System.Action callback)
    {
        PersistentAnchor.StartCoroutineOnAnchor(ShowNewEvidencePopupC(image, callback));
    }

    static IEnumerator ShowNewEvidencePopupC(Sprite image, System.Action callback)
    {
        if (!CheckSceneLoaded())
            yield return PopupController.Load();

        yield return null;
        // The image is set before Show so the popup opens with it already in place.
        _instance.newEvidencePopup.SetImage(image);
        _instance.newEvidencePopup.Show(callback);
    }
    /// <summary>
    /// callback defaults to null and is passed on to the popup as is.
    /// </summary>
    public static void ShowMinigameTryAgainPopup(System.Action callback = null)
    {
        PersistentAnchor.StartCoroutineOnAnchor(ShowMinigameTryAgainPopupC(callback));
    }

    static IEnumerator ShowMinigameTryAgainPopupC(System.Action callback)
    {
        if (!CheckSceneLoaded())
            yield return PopupController.Load();

        yield return null;
        _instance.minigameTryAgainPopup.Show(callback);
    }

    /// <summary>
    /// Play, puzzle and minigame popups all take this same path; only the PlayPopup field differs.
    /// </summary>
    public static void ShowPlayPopup(System.Action callback)
    {
        PersistentAnchor.StartCoroutineOnAnchor(ShowPlayPopupC(callback));
    }

    static IEnumerator ShowPlayPopupC(System.Action callback)
    {
        if (!CheckSceneLoaded())
            yield return PopupController.Load();

        yield return null;
        _instance.playPopup.Show(callback);
    }

    public static void ShowPuzzlePlayPopup(System.Action callback)
    {
        PersistentAnchor.StartCoroutineOnAnchor(ShowPuzzlePlayPopupC(callback));
    }

    static IEnumerator ShowPuzzlePlayPopupC(System.Action callback)
    {
        if (!CheckSceneLoaded())
            yield return PopupController.Load();

        yield return null;
        _instance.puzzlePlayPopup.Show(callback);
    }

    public static void ShowFindMGPlayPopup(System.Action callback)
    {
        PersistentAnchor.StartCoroutineOnAnchor(ShowFindMGPlayPopupC(callback));
    }

    static IEnumerator ShowFindMGPlayPopupC(System.Action callback)
    {
        if (!CheckSceneLoaded())
            yield return PopupController.Load();

        yield return null;
        _instance.findMGPlayPopup.Show(callback);
    }

    public static void ShowClearMGPlayPopup(System.Action callback)
    {
        PersistentAnchor.StartCoroutineOnAnchor(ShowClearMGPlayPopupC(callback));
    }

    static IEnumerator ShowClearMGPlayPopupC(System.Action callback)
    {
        if (!CheckSceneLoaded())
            yield return PopupController.Load();

        yield return null;
        _instance.clearMGPlayPopup.Show(callback);
    }

    public static void ShowShopEnergyPopup()
    {
        PersistentAnchor.StartCoroutineOnAnchor(ShowShopEnergyPopupC());
    }

    static IEnumerator ShowShopEnergyPopupC()
    {
        if (!CheckSceneLoaded())
            yield return PopupController.Load();

        yield return null;
        // Shop popups take no callback and report nothing back when closed, which is why
        // HOPlayPopup polls their active state instead.
        _instance.shopEnergy.Show();
    }


    public static void ShowShopMoneyPopup()
    {
        PersistentAnchor.StartCoroutineOnAnchor(ShowShopMoneyPopupC());
    }

    static IEnumerator ShowShopMoneyPopupC()
    {
        if (!CheckSceneLoaded())
            yield return PopupController.Load();

        yield return null;
        _instance.shopMoney.Show();
    }

    public static void ShowShopStarsPopup()
    {
        PersistentAnchor.StartCoroutineOnAnchor(ShowShopStarsPopupC());
    }

    static IEnumerator ShowShopStarsPopupC()
    {
        if (!CheckSceneLoaded())
            yield return PopupController.Load();

        yield return null;
        // HOPlayPopup both opens this shop and watches its active state to refresh its combo
        // label.
        _instance.shopStars.Show();
    }

    public static void ShowShopSkinsPopup()
    {
        PersistentAnchor.StartCoroutineOnAnchor(ShowShopSkinsPopupC());
    }

    static IEnumerator ShowShopSkinsPopupC()
    {
        if (!CheckSceneLoaded())
            yield return PopupController.Load();

        yield return null;
        _instance.shopSkins.Show();
    }

    public static void ShowAchievementsPopup()
    {
        PersistentAnchor.StartCoroutineOnAnchor(ShowAchievementsPopupC());
    }

    static IEnumerator ShowAchievementsPopupC()
    {
        if (!CheckSceneLoaded())
            yield return PopupController.Load();

        yield return null;
        _instance.achievementsPopup.Show();
    }

    public static void ShowNotEnoughStarsPopup()
    {
        PersistentAnchor.StartCoroutineOnAnchor(ShowNotEnoughStarsPopupC());
    }

    static IEnumerator ShowNotEnoughStarsPopupC()
    {
        if (!CheckSceneLoaded())
            yield return PopupController.Load();

        yield return null;
        // Confirming jumps to the Scenes page of the lab when LabMenu.instance is set; otherwise
        // it only logs a warning.
        _instance.notEnoughStarsPopup.Show(() => {
            if (LabMenu.instance != null) {
                LabMenu.instance.ShowPage(ELabPage.Scenes);
            } else {
                Debug.LogWarning("Lab not open, cannot go to scenes!");
            }
        });
    }
    

    public static void ShowNotEnoughEnergyPopup(System.Action callback = null)
    {
        PersistentAnchor.StartCoroutineOnAnchor(ShowNotEnoughEnergyPopupC(callback));
    }

    static IEnumerator ShowNotEnoughEnergyPopupC(System.Action callback)
    {
        if (!CheckSceneLoaded())
            yield return PopupController.Load();

        yield return null;
        // callback may be null, its default; ActionPopup.TakeAction skips a null callback.
        _instance.notEnoughEnergyPopup.Show(callback);
    }

    public static void ShowNotEnoughMoneyPopup()
    {
        PersistentAnchor.StartCoroutineOnAnchor(ShowNotEnoughMoneyPopupC());
    }

    static IEnumerator ShowNotEnoughMoneyPopupC()
    {
        if (!CheckSceneLoaded())
            yield return PopupController.Load();

        yield return null;
        // Confirming chains into the money shop through its own coroutine, so that request checks
        // the scene and waits a frame again.
        _instance.notEnoughMoneyPopup.Show(() => {
            ShowShopMoneyPopup();
        });
    }

    public static void ShowBreakPopup()
    {
        PersistentAnchor.StartCoroutineOnAnchor(ShowBreakPopupC());
    }

    static IEnumerator ShowBreakPopupC()
    {
        if (!CheckSceneLoaded())
            yield return PopupController.Load();

        yield return null;
        _instance.breakPopup.Show();
    }

    public static void ShowFamilyFriendlyPopup(string text_key)
    {
        PersistentAnchor.StartCoroutineOnAnchor(ShowFamilyFriendlyPopupC(text_key));
    }

    static IEnumerator ShowFamilyFriendlyPopupC(string text_key)
    {
        if (!CheckSceneLoaded())
            yield return PopupController.Load();

        yield return null;
        _instance.familyFriendlyPopup.Show(text_key);
    }

    public static void ShowShopConfirmPopup(System.Action callback)
    {
        PersistentAnchor.StartCoroutineOnAnchor(ShowShopConfirmPopupC(callback));
    }

    static IEnumerator ShowShopConfirmPopupC(System.Action callback)
    {
        if (!CheckSceneLoaded())
            yield return PopupController.Load();

        yield return null;
        _instance.shopBuyConfirm.Show(callback);
    }

	public static void ShowShopBuySkinConfirmPopup(int skinId)
	{
		PersistentAnchor.StartCoroutineOnAnchor(ShowShopBuySkinConfirmPopupC(skinId));
	}

	static IEnumerator ShowShopBuySkinConfirmPopupC(int skinId)
	{
		if (!CheckSceneLoaded())
			yield return PopupController.Load();

		yield return null;
		// The skin id goes to the confirm popup, which also hands it to the shop view.
		_instance.shopBuySkinConfirm.Show(skinId);
	}

    public static void ShowStartSetupPopup()
    {
        PersistentAnchor.StartCoroutineOnAnchor(ShowStartSetupPopupC());
    }

    static IEnumerator ShowStartSetupPopupC()
    {
        if (!CheckSceneLoaded())
            yield return PopupController.Load();

        yield return null;
        // The only show coroutine that checks _instance; with no controller the request is dropped
        // without a message.
        if (_instance != null)
        {
            _instance.startSetupPopup.SetActive(true);
        }
    }
    public static void ShowBreakHOPopup()
    {
        PersistentAnchor.StartCoroutineOnAnchor(ShowBreakHOPopupC());
    }

    static IEnumerator ShowBreakHOPopupC()
    {
        if (!CheckSceneLoaded())
            yield return PopupController.Load();

        yield return null;
        _instance.breakHOPopup.Show(() =>
        {
            // LoadScene's default single mode unloads every other scene, PopupScene included, so
            // the next popup request loads PopupScene again; unused assets are released after
            // that.
            UnityEngine.SceneManagement.SceneManager.LoadScene("LabUI");
            Resources.UnloadUnusedAssets();
        });
    }

    public static void ShowExitPopup()
    {
        PersistentAnchor.StartCoroutineOnAnchor(ShowExitPopupC());
    }

    static IEnumerator ShowExitPopupC()
    {
        if (!CheckSceneLoaded())
            yield return PopupController.Load();

        yield return null;
        _instance.exitPopup.Show(() =>
        {
            // Confirming quits the application; Application.Quit is ignored in the Unity editor.
            Application.Quit();
        });
    }



    /// <summary>
    /// Action for the analysis-ready popup: it yields on LoadingHelper.Load for LabUI, then opens
    /// the AnalyzeList page of LabMenu.instance.
    /// </summary>
    static void AnalysisCompleteAction()
    {
        PersistentAnchor.StartCoroutineOnAnchor(AnalysisCompleteActionC());
    }

    static IEnumerator AnalysisCompleteActionC()
    {
        yield return LoadingHelper.Load("LabUI", null);
        LabMenu.instance.ShowPage(ELabPage.AnalyzeList);
    }

    public static void ShowAnalysisReadyPopup()
    {
        PersistentAnchor.StartCoroutineOnAnchor(ShowAnalysisReadyPopupC());
    }

    static IEnumerator ShowAnalysisReadyPopupC()
    {
        UnityEngine.SceneManagement.Scene _lab = UnityEngine.SceneManagement.SceneManager.GetSceneByName("LabUI");
        UnityEngine.SceneManagement.Scene _map = UnityEngine.SceneManagement.SceneManager.GetSceneByName("MainUI");
		// Waits frame by frame until LabUI or MainUI is loaded; only then is PopupScene checked
		// and loaded.
		while (!_lab.isLoaded && !_map.isLoaded)
		{
			yield return null;
			// A scene that was not loaded when asked for gives a handle that never turns loaded,
			// so both are asked for again.
			_lab = UnityEngine.SceneManagement.SceneManager.GetSceneByName("LabUI");
			_map = UnityEngine.SceneManagement.SceneManager.GetSceneByName("MainUI");
		}
        if (!CheckSceneLoaded())
            yield return PopupController.Load();

        yield return null;

        // AnalysisCompleteAction is passed as the callback, so it runs only when the player takes
        // the popup's action.
        _instance.analysisReadyPopup.Show(AnalysisCompleteAction);
    }

    public static void LevelUpPopup(int level, int money, bool hint, bool energy, bool energyBox)
    {
        PersistentAnchor.StartCoroutineOnAnchor(LevelUpPopupC(level, money, hint, energy, energyBox));
    }

    static IEnumerator LevelUpPopupC(int level, int money, bool hint, bool energy, bool energyBox) {
        if (!CheckSceneLoaded())
            yield return PopupController.Load();
        
        yield return null;
        // energyBox only picks the bonus popup and is not forwarded; both popups receive the same
        // four values.
        if (energyBox) {
            _instance.levelUpPopupBonus.Show(level, money, hint, energy);
        } else {
            _instance.levelUpPopup.Show(level, money, hint, energy);
        }
    }

    public static void ShowAnalysisStartPopup()
    {
        PersistentAnchor.StartCoroutineOnAnchor(AnalysisStartPopupC());
    }

    static IEnumerator AnalysisStartPopupC()
    {
        if (!CheckSceneLoaded())
            yield return PopupController.Load();

        yield return null;
        // AnalysisStartedPopup.Show reads the analyzed item right away, so it expects
        // AnalyzeItemHelper to have one.
        _instance.analysisStartPopup.Show();
    }

    public static void ShowDailyRewardPopup(int day)
    {
        // Active from the request on, so a popup waiting for it does not open in the frame before.
        DailyRewardPopup.popupActive = true;
        PersistentAnchor.StartCoroutineOnAnchor(ShowDailyRewardsPopupC(day));
    }

    static IEnumerator ShowDailyRewardsPopupC(int day)
    {
        if (!CheckSceneLoaded())
            yield return PopupController.Load();

        yield return null;
        // DailyRewardPopup.Show sets the same flag again, and its Close clears it.
        _instance.dailyRewardsPopup.Show(day);
    }

    public static void ShowChapterEndPopup()
    {
        PersistentAnchor.StartCoroutineOnAnchor(ShowChapterEndPopupC());
    }

    static IEnumerator ShowChapterEndPopupC()
    {
        if (!CheckSceneLoaded())
            yield return PopupController.Load();

        yield return null;
        // null is passed as the button action, so the chapter-end popup opens with no action
        // attached.
        _instance.chapterEndPopup.Show(null);
    }

    public static void ShowAchievRewardPopup(params Reward[] reward)
    {
        // With no arguments, params gives an empty array, and AchievRewardPopup then shows 0 coins
        // with the energy box and avatar hidden.
        PersistentAnchor.StartCoroutineOnAnchor(ShowAchievRewardPopupC(reward));
    }

    static IEnumerator ShowAchievRewardPopupC(Reward[] reward)
    {
        if (!CheckSceneLoaded())
            yield return PopupController.Load();

        yield return null;
        _instance.achievRewardPopup.Show(reward);
    }
}
