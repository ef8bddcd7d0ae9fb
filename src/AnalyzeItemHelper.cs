/*
 * Runs one timed item analysis that survives app restarts. Analyze spends stars to examine an
 * item. When the item has an investigation time, it stores the item and its UTC end time in
 * PlayerPrefs and schedules AnalysisComplete on the persistent anchor. Saved state is loaded on
 * the first GetAnalyzedItem or Analyze call, which schedules completion for the time remaining.
 * Completion, skipping and clearing all raise onAnalyzeComplete so listeners can refresh, and an
 * already examined item opens its dialog in an additively loaded Dialog scene instead.
 */
using System;
using System.Collections;
using System.Linq;
using MIVEFEN.F260.Dialog;
using MIVEFEN.F260.i18n;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class AnalyzeItemHelper
{
    private const string ANALYZED_ITEM = "4961fcc858c780acde563309d1e92cd57c2a386c";
    private const string ANALYZE_END_TIME = "ca3ba9c480ae8640eec917ed8a4ad97ee7d1a814";

    public static event Action onAnalyzeComplete;

    private static IEnumerator analyzeTimerToken;
    private static bool loaded = false;
    private static SCItem itemInAnalysis = default(SCItem);

    /// <summary>
    /// The end time is kept as the 64-bit DateTime.ToBinary value, split by LongDivider into high
    /// and low int prefs, because PlayerPrefs stores only 32-bit ints.
    /// </summary>
    private static DateTime analyzeEndTime
    {
        get
        {
            var bytes = new LongDivider();
            bytes.dIntH = PlayerPrefs.GetInt(ANALYZE_END_TIME + "_H", 0);
            bytes.dIntL = PlayerPrefs.GetInt(ANALYZE_END_TIME + "_L", 0);
            return DateTime.FromBinary(bytes.dLong);
        }
        set
        {
            var bytes = new LongDivider { dLong = value.ToBinary() };
            PlayerPrefs.SetInt(ANALYZE_END_TIME + "_H", bytes.dIntH);
            PlayerPrefs.SetInt(ANALYZE_END_TIME + "_L", bytes.dIntL);
            PlayerPrefs.Save();
        }
    }

    private static void AnalysisComplete()
    {
        Debug.Log("Analysis complete");
        // The value returned by Examine replaces the stored item before listeners are told.
        itemInAnalysis = itemInAnalysis.Examine();
        Achievements.TryAdvance(Achievement.Type.InvestigatedItems, 1);
        PopupController.ShowAnalysisReadyPopup();

        if (onAnalyzeComplete != null)
            onAnalyzeComplete();
    }

    private static void Load()
    {
        // The flag is set before anything is read, so Load runs once per session even when nothing
        // is saved.
        loaded = true;
        if (PlayerPrefs.HasKey(ANALYZED_ITEM))
        {
            itemInAnalysis = SCItemBuilder.Deserialize(PlayerPrefs.GetString(ANALYZED_ITEM));
            if (itemInAnalysis != default(SCItem))
            {
                // Remaining seconds are clamped at zero, so an analysis that ended while the app
                // was closed completes at once. Example: an end time 90 s ahead schedules in 90 s,
                // and one 30 s in the past schedules in 0.
                analyzeTimerToken = PersistentAnchor.InvokeRealtimeOnAnchor(AnalysisComplete, Mathf.Max(0, (float)(analyzeEndTime - DateTimeHelper.GetUtc()).TotalSeconds));
            }
        }
    }

    public static void ClearAnalyzedItem()
    {
        // The toast is keyed by the item id, so it is dropped before the field is reset. The end
        // time is left as is; GetAnalyzeTimeLeft reports zero because the item is now default.
        ToastManager.Drop("investigate." + itemInAnalysis.id);
        itemInAnalysis = default(SCItem);
        PlayerPrefs.DeleteKey(ANALYZED_ITEM);

        if (onAnalyzeComplete != null)
            onAnalyzeComplete();
    }

    public static SCItem GetAnalyzedItem()
    {
        if (!loaded)
            Load();
        return itemInAnalysis;
    }

    public static SCItem Analyze(SCItem item)
    {
        if (!loaded)
            Load();

        // A running analysis blocks a new one only while its end time is still ahead. The item is
        // returned unchanged and no stars are spent.
        if (itemInAnalysis != default(SCItem) && analyzeEndTime > DateTimeHelper.GetUtc())
            return item; //Analysis is taking place - cancel

        var examinedItem = item;
        // Already examined items cost nothing and only reopen their dialog.
        if (item.alreadyExamined)
        {
            StartItemDialog(item);
        }
        else if (Player.TryUseStars(item.cost))
        {
            ScenarioItemsManager.ExamineItem(item);
            // The caller gets the examined value, while itemInAnalysis below keeps the item as
            // passed in; AnalysisComplete examines it when the timer ends.
            examinedItem = item.Examine();

            // A zero or negative investigation time gives the result at once and advances the
            // scenario instead of starting a timer.
            if (item.investigateTime > 0)
            {
                // start analysis
                itemInAnalysis = item;
                PlayerPrefs.SetString(ANALYZED_ITEM, SCItemBuilder.Serialize(itemInAnalysis));
                // The end time is saved along with the item, so Load can reschedule the same
                // deadline after a restart.
                analyzeEndTime = DateTimeHelper.GetUtc().AddSeconds(item.investigateTime);
                analyzeTimerToken = PersistentAnchor.InvokeRealtimeOnAnchor(AnalysisComplete, item.investigateTime);
                PopupController.ShowAnalysisStartPopup();
            }
            else
            {
                ScenarioController.Progress(true);
            }
        }
        else
        {
            Debug.LogWarning("Not enough stars!");
            PopupController.ShowNotEnoughStarsPopup();
        }

        return examinedItem;
    }

    public static void BuySkipWaitTime()
    {
        // The second argument passed to the shop is the item's full investigateTime, not the time
        // left.
        Shop.TryBuying("skip_analysis", GetAnalyzedItem().investigateTime);
    }

    public static void SkipWaitTime(int amount)
    {
        if (analyzeTimerToken != null)
            PersistentAnchor.Cancel(analyzeTimerToken);

        // Moving the end time one second into the past lets Analyze accept a new item and makes
        // the remaining time clamp to zero.
        analyzeEndTime = DateTimeHelper.GetUtc().AddSeconds(-1);
        AnalysisComplete();
    }

    public static void StartItemDialog(SCItem item)
    {
        PersistentAnchor.StartCoroutineOnAnchor(StartItemDialogC(item));
    }

    private static IEnumerator StartItemDialogC(SCItem item)
    {
        // LoadScene finishes on a later frame, so two frames are yielded before the view is looked
        // up in existingDialogViews.
        if (!SceneManager.GetSceneByName("Dialog").isLoaded)
        {
            SceneManager.LoadScene("Dialog", LoadSceneMode.Additive);
            yield return null;
            yield return null;
        }

        var dv = MIVEFEN.F260.Dialog.DialogView.existingDialogViews["dialog"];
        var d = DialogStarter.Create(item.dialogId);

        // Images are set only when the view can show items and the dialog holds them; each SCItem
        // is mapped to its sprite.
        if (dv is DialogViewWithItems && d is IItemContainer)
        {
            DialogViewWithItems dvi = (dv as DialogViewWithItems);
            dvi.SetItems((d as IItemContainer).GetItems().Select(scit => SCItemBuilder.GetImageFor(scit)).ToList());

        }

        DialogController.instance.AttachView(dv);

        // The callback is set before StartDialog; when the dialog ends, it unloads the Dialog
        // scene and frees unused assets.
        DialogController.instance.SetCallback(() =>
        {
            SceneManager.UnloadScene("Dialog");
            Resources.UnloadUnusedAssets();
        });

        DialogController.instance.StartDialog(d);
    }

    public static float GetAnalyzeTimeLeft()
    {
        // With no item in analysis the result is zero, whatever end time is stored.
        if (itemInAnalysis == default(SCItem))
            return 0;

        return Mathf.Max(0, (float)(analyzeEndTime - DateTimeHelper.GetUtc()).TotalSeconds);
    }
}
