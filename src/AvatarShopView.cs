/*
 * Shows one shop entry for the skin in skinId: its sprite, localized name, price, and which one of
 * the buy, select or locked buttons is active. While enabled, the entry is in the skin manager's
 * static listener list, so every purchase, award or avatar change redraws it through Refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using MIVEFEN.F260.i18n;

public class AvatarShopView : MonoBehaviour, IRefreshable
{
    public Image image;
    public Text player_name;
    public Text price;
    public GameObject buttonBuy;
    public GameObject buttonSelect;
    public GameObject buttonLocked;
    public int skinId = 0;
    public GameObject selectedMark;
    private void OnEnable()
    {
        PlayerSkinManager.RegisterListener(this);
        Refresh();
    }

    private void OnDisable()
    {
        PlayerSkinManager.DeregisterListener(this);
    }

    public void Refresh()
    {
        // GetSkin returns a new Skin for an id missing from the table, so the branches below still
        // run on that value.
        Skin skin = Player.GetSkinManager().GetSkin(skinId);
        // Id 0, the default skin, is always selectable without an ownership or level check.
        if (skinId == 0)
        {
            if (buttonBuy != null)
            {
                buttonBuy.SetActive(false);
            }
            if (buttonSelect != null)
            {
                buttonSelect.SetActive(true);
            }
            if (buttonLocked != null)
            {
                buttonLocked.SetActive(false);
            }

        }
        else if (skin.minLevel > Player.level)
        {
            // The level check comes before the ownership check, so a skin whose minimum level is
            // above Player.level shows as locked with its price even if it is owned.
            if (buttonBuy != null)
            {
                buttonBuy.SetActive(false);
            }
            if (buttonSelect != null)
            {
                buttonSelect.SetActive(false);
            }
            if (buttonLocked != null)
            {
                buttonLocked.SetActive(true);
            }
            price.text = skin.price.ToString();
        }
        else if (Player.GetSkinManager().IsSkinOwned(skinId))
        {
            if (buttonBuy != null)
            {
                buttonBuy.SetActive(false);
            }
            if (buttonSelect != null)
            {
                buttonSelect.SetActive(true);
            }
            if (buttonLocked != null)
            {
                buttonLocked.SetActive(false);
            }
            price.text = string.Empty;
        }
        else
        {
            // The skin is not owned and the level allows it, so the buy button appears with the
            // price.
            if (buttonBuy != null)
            {
                buttonBuy.SetActive(true);
            }
            if (buttonSelect != null)
            {
                buttonSelect.SetActive(false);
            }
            if (buttonLocked != null)
            {
                buttonLocked.SetActive(false);
            }
            price.text = skin.price.ToString();
        }

        if ( selectedMark != null ) {
            // The mark follows the manager's current avatar, so after any selection every entry's
            // mark updates through the listener call.
            selectedMark.SetActive( Player.GetSkinManager().isCurrent( skin.id ) );
        }

        image.sprite = skin.sprite;

        if (player_name != null)
        {
            player_name.text = LocalizedText.GetKey( "skin_name_" + skin.name );
        }
    }

    public void BuyClickHandler() {
        // The purchase goes through the confirm popup with this id rather than straight to
        // BuySkin.
        PopupController.ShowShopBuySkinConfirmPopup( skinId );
    }

    public void SelectClickHandler() {
        // SetAvatar ignores ids that are neither 0 nor owned, but it still notifies listeners.
        Player.GetSkinManager().SetAvatar( skinId );
    }
}
