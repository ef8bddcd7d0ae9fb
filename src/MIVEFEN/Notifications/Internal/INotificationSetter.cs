/*
 * Contract for scheduling and cancelling local notifications, and NotificationsBase forwards each
 * of its calls to one implementation. The overloads differ in whether the id is an int or a string
 * and whether status, title and content text are supplied. RemoveAll takes clearExisting, which
 * defaults to true, and a separate method sets a WP8 tile notification.
 */
using UnityEngine;

namespace MIVEFEN.Notifications.Internal
{
    public interface INotificationSetter
    {
        void Init();

        int GetCurrentStartNotifId();

        string GetCurrentStartNotifIdString();

        void SetRepeatingNotification(int id, System.DateTime timeToFire, long millisToRepeat);

        void SetRepeatingNotification(int id, System.DateTime timeToFire, long millisToRepeat, string status, string title, string content);

        void SetNotification(int id, System.DateTime timeToFire);

        void SetNotification(int id, System.DateTime timeToFire, string status, string title, string content);

		void SetNotification(string id, System.DateTime timeToFire, string status, string title, string content);

        void Remove(int[] id);

        void RemoveAll(bool clearExisting = true);

        void SetTileNotificationWP8(string id, System.DateTime dateTime);

        void SetNotification(global::Notification notification);
    }
}
