/*
 * Accepts a dropped puzzle piece when its id matches this target's id and snaps the piece onto the
 * target.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PuzzlePieceTarget : MonoBehaviour, IDropHandler
{
    public string id;

    public void OnDrop(PointerEventData eventData)
    {
        var draggedPiece = PuzzleController.instance.GetDraggedPiece();
        // A drop with no piece dragged, e.g. after the game ended, has nothing to place.
        if (draggedPiece == null)
            return;

        if (draggedPiece.id == id)
        {
            var rect = draggedPiece.transform as RectTransform;
            var parent = rect.parent;
            // Parenting the piece briefly to the target and zeroing anchoredPosition moves it to
            // the target's anchor point; reparenting it back keeps that world position.
            rect.SetParent(transform);
            rect.anchoredPosition = Vector3.zero;
            rect.SetParent(parent);
            PuzzleController.instance.ItemPlaced();
            draggedPiece.OnTarget();
        }
        
        // Runs whether or not the ids matched, clearing the dragged piece and letting the other
        // pieces catch raycasts again.
        PuzzleController.instance.DroppedPiece(draggedPiece);
    }
}
