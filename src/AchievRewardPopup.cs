/*
 * Shows an achievement reward summary. Show folds a list of rewards into a coin count, an energy
 * flag and an optional avatar, fills the panel and activates it. Close hides the panel and
 * refreshes achievements. Back-button handling follows the panel's active state through OnEnable
 * and OnDisable.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AchievRewardPopup : MonoBehaviour, IHardwareBackable {
    public Text coinsText;
    public GameObject energyBox;
    public GameObject avatarObj;
    public Image avatarPlaceholder;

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

    public void Show(params Reward[] reward) {
        int coins = 0;
        int avatarId = -1;
        bool energy = false;

        // Each Money entry overwrites coins rather than adding to them, so the last one wins.
        // Energy only sets the flag, and its amount goes unused. Other types are logged and
        // skipped. For Money 50 plus Energy, the panel shows "50" with the energy box.
        for (int i = 0; i < reward.Length; i++) {
            switch (reward[i].type) {
                case Reward.Type.Money:
                    coins = reward[i].amount;
                    break;
                case Reward.Type.Avatar:
                    avatarId = reward[i].amount;
                    break;
                case Reward.Type.Energy:
                    energy = true;
                    break;
                default:
                    Debug.LogError("AchievRewardPopup cannot handle reward type "+reward[i].type);
                    break;
            }
        }
        coinsText.text = coins.ToString();
        energyBox.SetActive(energy);
        // An Avatar entry's amount is used as a skin id; -1 means none arrived, so the avatar slot
        // is hidden.
        if (avatarId == -1) {
            avatarObj.SetActive(false);
        } else {
            Skin skin = Player.GetSkinManager().GetSkin(avatarId);
            avatarPlaceholder.sprite = skin.sprite;
            avatarObj.SetActive(true);
        }
        
        gameObject.SetActive(true);
    }

    public void Close() {
        gameObject.SetActive(false);
        Achievements.Refresh();
    }
}
