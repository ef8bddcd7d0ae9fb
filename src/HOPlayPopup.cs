/*
 * Play popup with a full-combo button. The label depends on the full_combo stock, and using one
 * starts the game. With none left, the stars shop opens and the label is refreshed once the shop
 * closes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HOPlayPopup : PlayPopup {

    public Text comboButtonText;
    public Button full_combo;
    public Button hints;

    public override void Cancel()
    {
        // Cancelling also tells the location list to cancel its game when that view exists.
        if (LocationListView.instance != null) {
            LocationListView.instance.CancelGame();
        }
        base.Cancel();
    }

    public override void Show(System.Action buttonAction) {
        base.Show (buttonAction);
        Refresh();
    }

    private void Refresh() {
        if (Player.inventory.Get("full_combo") > 0) {
            comboButtonText.text = MIVEFEN.F260.i18n.LocalizedText.GetKey("use");
        } else {
            comboButtonText.text = MIVEFEN.F260.i18n.LocalizedText.GetKey("buy_more");
        }
    }


    public void FullComboStart() {
        // TryUse takes one full_combo; on success the static trigger is set before the base click
        // handler runs.
        if (Player.inventory.TryUse("full_combo", 1)) {
            HOGame.full_combo_trigger = true;
            ClickHandler();
        } else {
            PopupController.ShowShopStarsPopup();
            StartCoroutine(WaitForBack());
        }
    }

    public void BuyHint() {
        PopupController.ShowShopStarsPopup();
    }

    private IEnumerator WaitForBack() {
        // Waits a frame, then polls each frame until neither the stars nor the money shop is
        // active, so the label reflects any purchase made there.
        yield return null;

        Debug.Log("WaitForBack()");
        while (PopupController.instance.shopStars.gameObject.activeSelf  ||
            PopupController.instance.shopMoney.gameObject.activeSelf) {
            yield return null;
        }

        Refresh();
    }
}
