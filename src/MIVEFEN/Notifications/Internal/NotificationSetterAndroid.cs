/*
 * Implements INotificationSetter for Android by passing each call, with its arguments unchanged,
 * to the static NotificationsAndroid class.
 */
using System;
using System.Collections.Generic;

namespace MIVEFEN.Notifications.Internal
{
    public class NotificationSetterAndroid : INotificationSetter
    {
        public NotificationSetterAndroid()
        {
        }

        public void Init()
        {
            NotificationsAndroid.Init ();
        }

        public int GetCurrentStartNotifId()
        {
            return NotificationsAndroid.GetCurrNum();
        }

        /// <summary>
        /// Converts the id from GetCurrentStartNotifId with int.ToString.
        /// </summary>
        public string GetCurrentStartNotifIdString()
        {
            return GetCurrentStartNotifId ().ToString ();
        }

        /// <summary>
        /// millisToRepeat is passed on as given; nothing here checks or converts it.
        /// </summary>
        public void SetRepeatingNotification(int id, DateTime timeToFire, long millisToRepeat)
        {
            NotificationsAndroid.SetRepeatingNotification (id, timeToFire, millisToRepeat);
        }

        public void SetRepeatingNotification(int id, DateTime timeToFire, long millisToRepeat, string status, string title, string content)
        {
            NotificationsAndroid.SetRepeatingNotification (id, timeToFire, millisToRepeat, status, title, content);
        }

        public void SetNotification(int id, DateTime timeToFire)
        {
            NotificationsAndroid.SetNotification (id, timeToFire);
        }

        public void SetNotification(int id, DateTime timeToFire, string status, string title, string content)
        {
            NotificationsAndroid.SetNotification (id, timeToFire, status, title, content);
        }

        /// <summary>
        /// This overload passes a string id instead of an int.
        /// </summary>
        public void SetNotification(string id, DateTime timeToFire, string status, string title, string content)
        {
            NotificationsAndroid.SetNotification (id, timeToFire, status, title, content);
        }

        public void Remove(int[] id)
        {
            NotificationsAndroid.Remove (id);
        }

        /// <summary>
        /// The default of true applies only when called through this class type; calls through
        /// INotificationSetter use whatever default the interface declares.
        /// </summary>
        public void RemoveAll(bool clearExisting = true)
        {
            NotificationsAndroid.RemoveAll (clearExisting);
        }

        /// <summary>
        /// Has no effect on this platform.
        /// </summary>
        public void SetTileNotificationWP8(string id, DateTime dateTime)
        {

        }

        /// <summary>
        /// Unpacks all nine Notification values into one call, including both the int and the
        /// string id, so both forms reach NotificationsAndroid.
        /// </summary>
        public void SetNotification(Notification notification)
        {
            NotificationsAndroid.SetNotification(notification.Id, notification.IdString, notification.TimeToFire, notification.MillisToRepeat, notification.Status, notification.Title,
                notification.Content, notification.Vibrate, notification.CustomSoundId);
        }
    }
}
