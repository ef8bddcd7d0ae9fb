/*
 * Confirms a skin purchase. Show hands the skin id to both the shop view and this popup. Buy tries
 * the purchase and then either refreshes the view or opens the not-enough-money popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuySkinConfirmPopup : MonoBehaviour, IHardwareBackable
{
    public AvatarShopView view;

    public Text skinName;

    private int skinId;

    public void Show(int id) {
        view.skinId = id;
        skinId = id;
        skinName.text = Skin.getReadableName(id);
        gameObject.SetActive(true);
    }

    public void Close() {
        skinId = 0;
        gameObject.SetActive (false);
    }

    public void Buy() {
        // Hidden first, whatever the purchase result; unlike Close, Buy leaves skinId as it was.
        gameObject.SetActive (false);
        if (!Player.GetSkinManager().BuySkin(skinId)) {
            PopupController.ShowNotEnoughMoneyPopup();
        } else {
            view.Refresh();
        }
    }

    void OnEnable()
    {
        HardwareBackHandler.Register(this);
    }

    void OnDisable()
    {
        HardwareBackHandler.Deregister(this);
    }

    public void HardwareBackAction()
    {
        Close();
    }
}
