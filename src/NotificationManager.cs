/*
 * Posts a local notification for a running analysis when the app pauses or quits, and removes all
 * notifications when it resumes. Init attaches a single instance to the persistent anchor and
 * initializes it.
 */
using System;
using MIVEFEN.Notifications.Internal;
using MIVEFEN.F260.i18n;
using UnityEngine;

public sealed class NotificationManager : NotificationsBase<NotificationManager>
{
    private static NotificationManager _instance;

    public static NotificationManager Init()
    {
        if (_instance == null)
            _instance = PersistentAnchor.Attach<NotificationManager>();
        _instance.InitInternal();
        return _instance;
    }

    private void OnApplicationQuit()
    {
        // Quitting is treated as a pause, so the notification is also set on quit.
        OnApplicationPause(true);
    }

    private void OnApplicationPause(bool pause)
    {
        var timeLeft = AnalyzeItemHelper.GetAnalyzeTimeLeft();

        Debug.Log("[Notif] setting up analyze complete notification, time: " + timeLeft);
        if (pause)
        {
            // Nothing is scheduled when no analysis is running or it has already ended. The
            // seconds left come from UTC times but are added to local DateTime.Now; a span of
            // seconds does not depend on time zone.
            if (timeLeft > 0)
            {
                var notification = new Notification(
                    1,
                    "analyze",
                    DateTime.Now.AddSeconds(timeLeft),
                    0L,
                    LocalizedText.GetKey("app_name"),
                    LocalizedText.GetKey("app_name"),
                    LocalizedText.GetKey("notif_content"),
                    true,
                    null);

                SetNotification(notification);
            }
        } else {
            Debug.Log("[Notif] Removing notifications.");
            RemoveAll(true);
        }
    }
}
