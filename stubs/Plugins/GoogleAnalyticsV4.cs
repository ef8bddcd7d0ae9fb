// Stands in for the analytics plugin's GoogleAnalyticsV4 component: the session and each screen
// are written to the log instead of being sent.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    private const string LOG_TAG = "[GA] ";

    public void StartSession()
    {
        Debug.Log(LOG_TAG + "session started");
    }

    public void LogScreen(string title)
    {
        Debug.Log(LOG_TAG + "screen: " + title);
    }
}
