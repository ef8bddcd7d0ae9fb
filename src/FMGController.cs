/*
 * Holds the static state of a timed drag-away minigame, plus the reward rule it shares with the
 * cleaning minigame. Setup clears the item set, stores the evidence id and callback and forwards
 * the data to the view; StartGame schedules the 30 second "fmg_over" timer. Items register
 * themselves and report when cleared; an empty set calls GameEnd, which cancels the timer, grants
 * rewards and shows the end popup after two seconds, while the timer firing calls GameOver and a
 * try-again popup.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.SceneManagement;
using MIVEFEN.F260.Utils;

public static class MinigameCommon {

    public static void AddMinigameReward(MinigameResults result) {

        Player.AddMoney(GetMoneyReward(result));
        Player.AddXP(GetXP(result));
    }

    public static int GetMoneyReward( MinigameResults results ) {
        // The cast applies to the capped value before multiplying: time 12.7 gives 17.7, then 17,
        // then 85; any time of 25 or more gives the maximum 150.
        return (int)Mathf.Min(5 + results.time, 30) * 5;
    }

    public static int GetXP( MinigameResults results ) {
        // Same XP for every result.
        return 10000;
    }

}

public static class FMGController {

    const float GAME_TIME = 30;

    static System.Action endCallback;
    static Sprite evidence;
    static string evidence_id;

    static float startTime;

    /// <summary>
    /// RegisterItem and ItemCleared each pass a new FMGItem built from an id, so removal depends on
    /// how FMGItem defines equality.
    /// </summary>
    static HashSet<FMGItem> allItems = new HashSet<FMGItem>();

    public static void Setup( FMGSetupData data ) {
        allItems.Clear();

        evidence_id = data.evidence;
        endCallback = data.endCallback;
        evidence = Resources.Load<Sprite>("Scenario/ItemImages/" + data.evidence);
        if (evidence == null) {
            Debug.LogError("Cannot find evidence sprite: " + "Scenario/ItemImages/" + data.evidence);
        }
        

        if (FMGView.instance != null)
            FMGView.instance.Setup(data );

    }

    public static void StartGame() {
        Timer.Get().Schedule("fmg_over",
            GAME_TIME,
            GameOver
            );
        startTime = Time.time;

        if (FMGView.instance != null)
            FMGView.instance.StartTimerView(GAME_TIME);
    }

    #region gameplay
    public static void RegisterItem(FMGItem item) {
        Debug.Log("RegisterItem: " + item);
        allItems.Add(item);
    }

    public static void ItemCleared(FMGItem item) {
        Debug.Log("ItemCleared: " + item);
        allItems.Remove(item);
        if (allItems.Count == 0) {
            GameEnd();
        }
    }

    public static void GameEnd() {
        Timer.Get().Remove("fmg_over");

        ScenarioController.Progress(false);
        // Remaining time is GAME_TIME minus elapsed: started at 100 and ending at 112 gives 18.
        MinigameResults results = new MinigameResults( GAME_TIME + startTime - Time.time, evidence_id );
        MinigameCommon.AddMinigameReward(results);

        // Started on PersistentAnchor because this static class has no MonoBehaviour to run
        // coroutines on.
        PersistentAnchor.StartCoroutineOnAnchor( WaitForFX(results) );
    }

    static IEnumerator WaitForFX(MinigameResults results) {
        AudioManager.instance.PlayMinigameCompleted();
        if (FMGView.instance != null)
            FMGView.instance.ShowWinFX();
        yield return new WaitForSeconds(2.0f);

        var cb = endCallback;
        endCallback = null;
        PopupController.MinigameEndPopup(results, cb);

    }

    public static void GameOver() {
        // Taken out of the field first so the callback is handed on once.
        var cb = endCallback;
        endCallback = null;
        PopupController.ShowMinigameTryAgainPopup(() => {
            if (cb != null) {
                cb();
            }
        } );
    }
    #endregion
}
