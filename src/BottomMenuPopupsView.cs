/*
 * Maps each bottom-menu button handler to one PopupController call that opens the matching shop,
 * achievements or settings popup, with no state kept between calls.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BottomMenuPopupsView : MonoBehaviour
{
    public void UserClick()
    {
        PopupController.ShowShopSkinsPopup();
    }

    public void MoneyClick()
    {
        PopupController.ShowShopMoneyPopup();
    }

    public void EnergyClick()
    {
        PopupController.ShowShopEnergyPopup();
    }

    public void StarsClick()
    {
        PopupController.ShowShopStarsPopup();
    }

    public void AchievementsClick()
    {
        PopupController.ShowAchievementsPopup();
    }

    public void SettingsClick()
    {
        PopupController.ShowSettingsPopup();
    }
}
