/*
 * Makes a UI image draggable as a puzzle piece that belongs to the single PuzzleController. While
 * one piece is dragged, every other unplaced piece also stops catching raycasts so the drop
 * reaches the target under the pointer, and they catch raycasts again once it is dropped. A piece
 * that sits on its target, or any piece after the game ends, ignores further dragging.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PuzzlePiece : MonoBehaviour,
    IBeginDragHandler, IEndDragHandler, IDragHandler
{
    public string id;

    static RectTransform canvasCache;
    private static RectTransform canvas {
            get {
            // Found once and shared by all pieces; the first Canvas returned by FindObjectOfType
            // is used.
            if (canvasCache == null)
            {
                canvasCache = UnityEngine.Object.FindObjectOfType<Canvas>().transform as RectTransform;
            }
            return canvasCache;
        }
    }

    private bool isOnTarget;
    private Image thisImage;
    private bool gameEnded;

    void Awake()
    {
        isOnTarget = false;
        gameEnded = false;
        // Needs PuzzleController.instance to exist already.
        PuzzleController.instance.RegisterPiece(this);
        PuzzleController.instance.onPicked += PiecePicked;
        PuzzleController.instance.onDropped += PieceDropped;
        thisImage = GetComponent<Image>();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!isOnTarget && !gameEnded)
        {
            // The dragged image stops catching raycasts so the drop lands on the target beneath
            // it.
            thisImage.raycastTarget = false;
            PuzzleController.instance.PickedUpPiece(this);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!isOnTarget && !gameEnded)
        {
            var pos = eventData.position;
            // Screen pixels become canvas coordinates centred on zero: with a 1920 by 1080 screen
            // and canvas, x = 1440 gives 0.75 * 1920 - 960 = 480.
            pos.x = (pos.x / Screen.width) * canvas.rect.width - canvas.rect.width / 2f;
            pos.y = (pos.y / Screen.height) * canvas.rect.height - canvas.rect.height / 2f;
            (transform as RectTransform).anchoredPosition = pos;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!isOnTarget && !gameEnded)
        {
            thisImage.raycastTarget = true;
            PuzzleController.instance.DroppedPiece(this);
        }
    }

    public void OnTarget()
    {
        isOnTarget = true;
        
        // Unsubscribed so that later drops cannot turn raycasts back on for a placed piece.
        PuzzleController.instance.onDropped -= PieceDropped;
        PuzzleController.instance.onPicked -= PiecePicked;
        thisImage.raycastTarget = false;
    }

    public void GameEnded()
    {
        gameEnded = true;
    }

    private void PiecePicked(PuzzlePiece piece)
    {
        if (piece == this)
        {
            return;
        }

        thisImage.raycastTarget = false;
    }

    private void PieceDropped(PuzzlePiece piece)
    {
        Debug.Log("PuzzlePiece.onDropped");
        if (piece == this)
        {
            return;
        }

        // Placed pieces stay non-raycastable, and the others catch raycasts again.
        thisImage.raycastTarget = !isOnTarget;
    }
}
