/*
 * Shows the time left until energy is full, refreshing the label about once per second rather than
 * every frame.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class EnergyTimer : MonoBehaviour {
    private Text _text;
    private float heartbeat;

    // Use this for initialization
    void Awake() {
        _text = this.GetComponent<Text>();
    }

    // Update is called once per frame
    void Update() {
        heartbeat -= Time.deltaTime;

        // heartbeat starts at 0, so the first frame refreshes at once.
        if (heartbeat < 0f) {
            float t = (float)Player.energyController.GetTimeToFill().TotalSeconds;
            int hours = Mathf.FloorToInt(t / 3600f);
            // For t = 3725: 1 hour, 62 - 60 = 2 minutes and 5 seconds, giving "01:02:05".
            int mins = Mathf.FloorToInt(t / 60f) - (60 * hours);
            int secs = Mathf.FloorToInt(t - (3600 * hours) - (60 * mins));
            if (hours > 0) {
                _text.text = string.Format("{0:00}:{1:00}:{2:00}", hours, mins, secs);
            }
            else {
                // Under an hour, only minutes and seconds are shown.
                _text.text = string.Format("{1:00}:{2:00}", hours, mins, secs);
            }
            heartbeat = 1f;
        }
    }
}
