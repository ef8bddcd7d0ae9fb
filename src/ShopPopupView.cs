/*
 * Shows a sliding window of shop items on a fixed set of buttons. Button i displays item
 * currentIndex + i, with its price from Shop and its image and description from parallel lists.
 * Next and Prev move the window by one and refresh the arrows. Purchase, Buy and Use forward to
 * Shop or the inventory. Show activates the popup and registers it for the hardware back button,
 * and Close undoes both.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopPopupView : MonoBehaviour, IHardwareBackable
{
    [Serializable]
    public class ButtonView
    {
        public string id;

        public Text price;

        public Text amount;

        public Button button;

        public Image placeholder;
    }
    public List<ButtonView> buttons;

    public GameObject leftArrow;
    public GameObject rightArrow;
    private int currentIndex;

    public List<string> item_ids = new List<string>();
    public List<Sprite> item_images = new List<Sprite>();
    public List<string> item_descriptions = new List<string>();

    private void CheckArrows()
    {
        leftArrow.SetActive(currentIndex != 0);
        // With 7 items and 3 buttons the window can start at 0 to 4, so the right arrow shows
        // while currentIndex is below 4.
        rightArrow.SetActive(currentIndex < item_ids.Count - buttons.Count);
    }

    public void Next()
    {
        if (currentIndex < item_ids.Count - buttons.Count)
        {
            currentIndex++;
            Show();
            CheckArrows();
        }
    }

    public void Prev()
    {
        if (currentIndex != 0)
        {
            currentIndex--;
            Show();
            CheckArrows();
        }
    }

    public void Show()
    {
        for (int i = 0; i < buttons.Count; i++)
        {
            var b = buttons[i];

            if (b.price != null)
            {
                // item_ids, item_images and item_descriptions must each cover index currentIndex +
                // buttons.Count - 1 for the fields that are set, or indexing throws.
                b.price.text = Shop.GetPriceString(item_ids[currentIndex + i]);
            }
            if (b.placeholder != null)
            {
                b.placeholder.sprite = item_images[currentIndex + i];
            }
            if (b.amount != null)
            {
                b.amount.text = item_descriptions[currentIndex + i];
            }
        }

        gameObject.SetActive(true);
        HardwareBackHandler.Register(this);
    }

    public void Close()
    {
        HardwareBackHandler.Deregister(this);
        gameObject.SetActive(false);
    }

    public void ShowChangeNamePopup()
    {
        PopupController.ShowStartSetupPopup();
    }

    public void ShowAvatarChangePopup()
    {
        Close();
        PopupController.ShowShopSkinsPopup();
    }

    public void Purchase(int idx)
    {
        // idx is the button position, not the item position; the null callback means store results
        // are not reported back here.
        Shop.TryBuying(item_ids[currentIndex + idx], null);
    }

    public void Buy(string id)
    {
        Shop.TryBuying(id);
    }

    public void BuyMoreMoney()
    {
        Close();
        PopupController.ShowShopMoneyPopup();
    }

    public void Use(string id)
    {
        // Only energy_box has an effect once TryUse succeeds; other ids it accepts get no further
        // action.
        if (Player.inventory.TryUse(id, 1))
        {
            switch (id)
            {
                case "energy_box":
                    Player.energyController.Refill();
                    break;
                default:
                    break;
            }
        }
    }

    public void HardwareBackAction()
    {
        Close();
    }
}
