/*
 * Plays the shared button-click sound at most once per second, and only when an audio manager
 * instance exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonSound: MonoBehaviour
{
    // Rate limiter
    float lastClick = -1f;

    public void Click() {
        if (lastClick + 1 > Time.time) {
            return;
        }
        lastClick = Time.time;

        if (AudioManager.instance != null) {
            AudioManager.instance.PlayButtonClick();
        }
    }
}
