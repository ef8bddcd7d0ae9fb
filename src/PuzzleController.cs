/*
 * Runs one drag-and-drop puzzle minigame. Pieces register themselves, and the controller tracks
 * the piece being dragged, passes pick-up and drop events to all pieces and counts placed pieces
 * down to zero. A 30-second timer runs once StartGame is called. Placing the last piece in time
 * finishes with a reward and the win effect, and running out of time shows a try-again popup; in
 * both cases the stored end callback is cleared as it is handed over.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public sealed class PuzzleController : MonoBehaviour
{
    const float GAME_TIME = 30;

    private static PuzzleController _instance;
    public static PuzzleController instance { get { return _instance; } }

    public MinigameTimerView timerView;
    public GameObject winFX;

    private PuzzlePiece draggedPiece;

    public event Action<PuzzlePiece> onPicked;
    public event Action<PuzzlePiece> onDropped;

    private int numPieces;
    private float timer;
    private bool gameEnded;
    private string evidence_id;
    private bool gameStarted;
    private System.Action endCallback;

    private HashSet<PuzzlePiece> pieces = new HashSet<PuzzlePiece>();

    public void Awake()
    {
        // Pieces reach this controller through instance in their own Awake, so this has to run
        // first; pieces registered earlier would be wiped by the reset below.
        _instance = this;
        gameEnded = false;
        pieces.Clear();
        timer = GAME_TIME;
        timerView.Set(0f, 0f);
        gameStarted = false;
    }

    public void StartGame()
    {
        gameStarted = true;
    }

    public void SetItem(string spriteName)
    {
        evidence_id = spriteName;
    }

    public void SetCallback(Action callback)
    {
        endCallback = callback;
    }

    public void RegisterPiece(PuzzlePiece piece)
    {
        // numPieces counts registrations; ItemPlaced counts them down, and finishing waits for
        // zero.
        numPieces++;
        pieces.Add(piece);
    }

    public void PickedUpPiece(PuzzlePiece piece)
    {
        draggedPiece = piece;

        if (onPicked != null)
        {
            onPicked(piece);
        }
    }

    public void DroppedPiece(PuzzlePiece piece)
    {
        Debug.Log("PuzzleController.DroppedPiece");
        // Clears the reference only when the dropped piece is the one being dragged.
        if (draggedPiece == piece)
        {
            draggedPiece = null;
        }

        if (onDropped != null)
        {
            onDropped(piece);
        }
    }

    public PuzzlePiece GetDraggedPiece()
    {
        return draggedPiece;
    }

    public void ItemPlaced()
    {
        numPieces--;
        // The gameEnded check stops a placement made after the timeout from finishing the game.
        if (numPieces == 0 && !gameEnded)
        {
            FinishGame();
        }
    }

    void FinishGame()
    {
        Debug.Log("GameEnded");
        gameEnded = true;
        foreach (var piece in pieces)
        {
            piece.GameEnded();
        }
        pieces.Clear();

        ScenarioController.Progress(false);

        // The remaining time goes into the results along with the evidence id set by SetItem.
        var res = new MinigameResults(timer, evidence_id);
        MinigameCommon.AddMinigameReward(res);
        StartCoroutine(WaitForFX(res));
    }

    IEnumerator WaitForFX(MinigameResults results)
    {
        AudioManager.instance.PlayMinigameCompleted();
        winFX.SetActive(true);
        // The popup waits two seconds so the win effect can play; the callback is taken and
        // cleared before it is passed on.
        yield return new WaitForSeconds(2f);
        var cb = endCallback;
        endCallback = null;
        PopupController.MinigameEndPopup(results, cb);
    }

    void Update()
    {
        if (!gameStarted)
        {
            return;
        }

        if (gameEnded)
        {
            return;
        }

        timer -= Time.deltaTime;

        // After GameOver the display is held at zero instead of showing a negative time.
        if (timer < 0f && !gameEnded)
        {
            GameOver();
            timerView.Set(0f, GAME_TIME);
        }
        else
        {
            timerView.Set(timer, GAME_TIME);
        }
    }

    public void GameOver()
    {
        gameEnded = true;
        foreach (var piece in pieces)
        {
            piece.GameEnded();
        }
        pieces.Clear();
        
        var cb = endCallback;
        endCallback = null;
        PopupController.ShowMinigameTryAgainPopup(() =>
        {
            if (cb != null)
            {
                cb();
            }
        });
    }
}
