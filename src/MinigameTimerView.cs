/*
 * Shows a countdown as a fill bar and a whole-number seconds value; a total of zero blanks both
 * instead of dividing by zero.
 */
using UI = UnityEngine.UI;
using UnityEngine;

public class MinigameTimerView : MonoBehaviour
{
    public UI.Image bar;
    public UI.Text time;

    public void Set(float timeLeft, float timeTotal)
    {
        if (timeTotal == 0)
        {
            bar.fillAmount = 0;
            time.text = string.Empty;
        }
        else
        {
            bar.fillAmount = timeLeft / timeTotal;
            // The "00" format rounds to at least two digits, so 7.6 seconds shows as 08.
            time.text = string.Format("{0:00}", timeLeft);
        }
    }
}
