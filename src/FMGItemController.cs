/*
 * Makes a UI image draggable: SetSprite gives it an id from the sprite name plus instance id and
 * registers it with FMGController, OnDrag moves it to the pointer in canvas units, and OnDrop
 * reports it cleared once it lies outside the central box, then removes this component so it stops
 * reacting.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FMGItemController : MonoBehaviour, IDragHandler {

    const float minDistance = 0.35f;

    string id;

    public void OnDrag(PointerEventData eventData) {

        var pos = eventData.position;

        // Scales screen pixels to canvas units: a 1920 px wide screen, a 1080 wide canvas and
        // pointer x 960 give 540.
        pos.x = pos.x / Screen.width * FMGView.instance.canvas.rect.width;
        pos.y = pos.y / Screen.height * FMGView.instance.canvas.rect.height;
        (transform as RectTransform).anchoredPosition = pos;
    }

    public void OnDrop() {
        var anchoredPosition = (transform as RectTransform).anchoredPosition;
        float w = FMGView.instance.canvas.rect.width;
        float h = FMGView.instance.canvas.rect.height;
        
        if (CheckCleaned(anchoredPosition, w, h)) {
            FMGController.ItemCleared(new FMGItem(id));
            Image i = GetComponent<Image>();
            if (i != null) {
                i.raycastTarget = false;
            }
            // Removes only this script; the Image stays visible but no longer takes raycasts.
            Destroy(this);
        }

    }


    public void SetSprite(Sprite s) {
        // The instance id keeps items that share a sprite distinct.
        id = s.name + GetInstanceID();
        FMGController.RegisterItem(new FMGItem(id) );

        var i = GetComponent<Image>();

        i.sprite = s;
        i.SetNativeSize();
    }


    public bool CheckCleaned( Vector2 pos, float w, float h) {

        // Cleaned means outside the 35%–65% box on either axis: with w = 1000, x = 300 counts,
        // while x = 500 with a middle y does not.
        return (pos.x < w * minDistance || pos.x > w * 0.65f || pos.y < h * minDistance || pos.y > h * 0.65f );
    }


}
