/*
 * Keeps the top bar's level, energy, money and star texts and the level progress bar in step with
 * Player. OnEnable subscribes one handler to each Player event and joins the Settings listener
 * list, then Refresh calls every handler once with the current values. OnDisable undoes each
 * subscription. The click handlers only open shop or settings popups.
 */
using UnityEngine;
using UnityEngine.UI;
using MIVEFEN.F260.i18n;

public class TopBarStatsView : MonoBehaviour, IRefreshable
{
    public Text level;
    public Text energy;
    public Text money;
    public Text stars;
    public Image levelBar;

    void OnEnable()
    {
        RegisterForEvents();
        Refresh();
    }

    void OnDisable()
    {
        DeregisterFromEvents();
    }

    void RegisterForEvents()
    {
        Player.onLevelChanged += LevelChangedHandler;
        Player.energyController.onEnergyChanged += EnergyChangedHandler;
        Player.onMoneyChanged += MoneyChangedHandler;
        Player.onStarsChanged += StarsChangedHandler;

        Settings.RegisterListener(this);
     }

     void DeregisterFromEvents()
    {
        Player.onLevelChanged -= LevelChangedHandler;
        Player.energyController.onEnergyChanged -= EnergyChangedHandler;
        Player.onMoneyChanged -= MoneyChangedHandler;
        Player.onStarsChanged -= StarsChangedHandler;

        Settings.DeregisterListener(this);
     }

	/// <summary>
	/// Settings notifications also land here, so every text is rebuilt from the current Player
	/// values.
	/// </summary>
	public void Refresh()
    {
        LevelChangedHandler(Player.level);
        EnergyChangedHandler(Player.energyController.energy);
        MoneyChangedHandler(Player.money);
        StarsChangedHandler(Player.stars);
    }

     void LevelChangedHandler(float newAmount)
    {
        level.text = string.Format(LocalizedText.GetKey("topbar_level_formatstring"), Mathf.Floor(newAmount));
        // Level is fractional: 3.4 shows as level 3 and fills the bar to 0.4.
        levelBar.fillAmount = newAmount - Mathf.Floor(newAmount);
    }

    void EnergyChangedHandler(int newAmount)
    {
        // The format string gets two arguments, current energy and then maxEnergy.
        energy.text = string.Format(LocalizedText.GetKey("topbar_energy_formatstring"), newAmount, Player.energyController.maxEnergy);
    }

    void MoneyChangedHandler(int newAmount)
    {
        money.text = string.Format(LocalizedText.GetKey("topbar_money_formatstring"), newAmount);
    }

    void StarsChangedHandler(int newAmount)
    {
        stars.text = string.Format(LocalizedText.GetKey("topbar_stars_formatstring"), newAmount);
    }

    public void SettingsClickHandler() {
        PopupController.ShowSettingsPopup();
    }

    public void EnergyClick() {
        PopupController.ShowShopEnergyPopup();
    }

    public void CoinsClick() {
        PopupController.ShowShopMoneyPopup();
    }

    public void StarsClick() {
        PopupController.ShowShopStarsPopup();
    }
}
