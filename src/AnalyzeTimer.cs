/*
 * Shows the analysis time left in its Text, redrawn about twice a second in real time, as
 * hh:mm:ss, or as mm:ss under an hour.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class AnalyzeTimer : MonoBehaviour
{
    private float nextUpdate;
    private Text timerView;

    void OnEnable()
    {
        timerView = GetComponent<Text>();
        nextUpdate = Time.realtimeSinceStartup;
    }

    private void Update()
    {
        if (Time.realtimeSinceStartup > nextUpdate)
        {
            var timeLeft = AnalyzeItemHelper.GetAnalyzeTimeLeft();

            // Example: 3725 s gives 1 h, 62 − 60 = 2 min and 3725 − 3600 − 120 = 5 s, shown as
            // 01:02:05.
            int hours = Mathf.FloorToInt(timeLeft / 3600);
            int minutes = Mathf.FloorToInt(timeLeft / 60) - 60 * hours;
            int seconds = Mathf.FloorToInt(timeLeft - 3600 * hours - 60 * minutes);

            if (hours > 0)
                timerView.text = string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
            else
                timerView.text = string.Format("{1:00}:{2:00}", hours, minutes, seconds);

            // Stepping from the previous due time keeps the half-second cadence; after a stall,
            // later Update calls redraw until it catches up.
            nextUpdate += 0.5f;
        }
    }
}
