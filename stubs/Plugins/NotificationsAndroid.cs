// Stands in for the Android local notifications plugin's static binding (NotificationsAndroid):
// scheduled notifications are kept in memory and logged instead of being handed to the system.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class NotificationsAndroid
{
    /// <summary>
    /// One notification as it was scheduled.
    /// </summary>
    public sealed class ScheduledNotification
    {
        public readonly int id;
        public readonly string idString;
        public readonly DateTime timeToFire;
        public readonly long millisToRepeat;
        public readonly string status;
        public readonly string title;
        public readonly string content;
        public readonly bool vibrate;
        public readonly string customSoundId;

        public ScheduledNotification(int id, string idString, DateTime timeToFire, long millisToRepeat, string status, string title, string content, bool vibrate, string customSoundId)
        {
            this.id = id;
            this.idString = idString;
            this.timeToFire = timeToFire;
            this.millisToRepeat = millisToRepeat;
            this.status = status;
            this.title = title;
            this.content = content;
            this.vibrate = vibrate;
            this.customSoundId = customSoundId;
        }

        public override string ToString()
        {
            return string.Format("[Notification {0} '{1}' @ {2} repeat={3}ms: {4} / {5} / {6}]", id, idString, timeToFire, millisToRepeat, status, title, content);
        }
    }

    private const string LOG_TAG = "[NotificationsAndroid] ";

    private static readonly List<ScheduledNotification> scheduled = new List<ScheduledNotification>();

    /// <summary>
    /// One past the highest numeric id scheduled so far.
    /// </summary>
    private static int nextId;

    /// <summary>
    /// The notifications scheduled and not removed, oldest first.
    /// </summary>
    public static IReadOnlyList<ScheduledNotification> scheduledNotifications
    {
        get { return scheduled.AsReadOnly(); }
    }

    public static void Init()
    {
        Debug.Log(LOG_TAG + "Init");
    }

    public static int GetCurrNum()
    {
        return nextId;
    }

    public static void SetRepeatingNotification(int id, DateTime timeToFire, long millisToRepeat)
    {
        Keep(new ScheduledNotification(id, null, timeToFire, millisToRepeat, null, null, null, false, null));
    }

    public static void SetRepeatingNotification(int id, DateTime timeToFire, long millisToRepeat, string status, string title, string content)
    {
        Keep(new ScheduledNotification(id, null, timeToFire, millisToRepeat, status, title, content, false, null));
    }

    public static void SetNotification(int id, DateTime timeToFire)
    {
        Keep(new ScheduledNotification(id, null, timeToFire, 0, null, null, null, false, null));
    }

    public static void SetNotification(int id, DateTime timeToFire, string status, string title, string content)
    {
        Keep(new ScheduledNotification(id, null, timeToFire, 0, status, title, content, false, null));
    }

    /// <summary>
    /// A text id gets the next numeric id.
    /// </summary>
    public static void SetNotification(string id, DateTime timeToFire, string status, string title, string content)
    {
        Keep(new ScheduledNotification(nextId, id, timeToFire, 0, status, title, content, false, null));
    }

    public static void SetNotification(int id, string idString, DateTime timeToFire, long millisToRepeat, string status, string title, string content, bool vibrate, string customSoundId)
    {
        Keep(new ScheduledNotification(id, idString, timeToFire, millisToRepeat, status, title, content, vibrate, customSoundId));
    }

    public static void Remove(int[] id)
    {
        for (int i = 0; i < id.Length; i++)
        {
            int removed = scheduled.RemoveAll(n => n.id == id[i]);
            Debug.Log(LOG_TAG + "Remove " + id[i] + ": " + removed + " removed");
        }
    }

    public static void RemoveAll(bool clearExisting)
    {
        Debug.Log(LOG_TAG + "RemoveAll, clearExisting: " + clearExisting + ", " + scheduled.Count + " removed");
        scheduled.Clear();
    }

    /// <summary>
    /// Like the system's alarms, a notification with an id already scheduled replaces it.
    /// </summary>
    private static void Keep(ScheduledNotification notification)
    {
        scheduled.RemoveAll(n => n.id == notification.id);
        scheduled.Add(notification);
        if (notification.id >= nextId)
        {
            nextId = notification.id + 1;
        }
        Debug.Log(LOG_TAG + "Set " + notification);
    }
}
