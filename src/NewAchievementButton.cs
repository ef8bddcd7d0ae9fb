/*
 * Opens the achievements popup through PopupController when OpenAchievements is invoked.
 */
using UnityEngine;

public class NewAchievementButton : MonoBehaviour
{
    public void OpenAchievements()
    {
        PopupController.ShowAchievementsPopup();
    }
}
