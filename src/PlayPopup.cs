using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup whose confirm button plays: ClickHandler runs the action, while Cancel and the back key
/// close without it.
/// </summary>
public class PlayPopup : ActionPopup, IHardwareBackable {
    public Image image;

    /// <summary>
    /// Skipped when the popup has no image.
    /// </summary>
    public void SetImage(Sprite sprite) {
        if (image != null) {
            image.sprite = sprite;
        }
    }

    public void ClickHandler() {
        TakeAction();
    }

    public virtual void Cancel() {
        Close();
    }

    /// <summary>
    /// Goes through Cancel, so a subclass undoing its pending game runs on the back key too.
    /// </summary>
    public new void HardwareBackAction() {
        Cancel();
    }
}
