/*
 * Shows Player.money through a localized format string on this object's Text, drawing the current
 * amount on enable and then on each onMoneyChanged event until the object is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using MIVEFEN.F260.i18n;

[RequireComponent(typeof(Text))]
public class CoinsView : MonoBehaviour
{
    Text coins;

    void OnEnable()
    {
        coins = GetComponent<Text>();

        MoneyChangedHandler(Player.money);
        Player.onMoneyChanged += MoneyChangedHandler;
    }

    private void OnDisable()
    {
        Player.onMoneyChanged -= MoneyChangedHandler;
    }

    public void MoneyChangedHandler(int newAmount)
    {
        coins.text = string.Format(LocalizedText.GetKey("topbar_money_formatstring"), newAmount);
    }
}
