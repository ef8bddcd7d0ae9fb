/*
 * Implements INotificationSetter with members that return fixed values or do nothing.
 * SetNotification(int, DateTime) and SetTileNotificationWP8 throw NotImplementedException instead.
 */
using System;

namespace MIVEFEN.Notifications.Internal
{
    public class NotificationSetterIos : INotificationSetter
    {
        public NotificationSetterIos()
        {

        }

        public void Init()
        {
        }

        /// <summary>
        /// Always returns -1, whatever was scheduled.
        /// </summary>
        public int GetCurrentStartNotifId()
        {
            return -1;
        }

        /// <summary>
        /// Returns an empty string, not the text of GetCurrentStartNotifId.
        /// </summary>
        public string GetCurrentStartNotifIdString()
        {
            return String.Empty;
        }

        public void SetRepeatingNotification(int id, DateTime timeToFire, long millisToRepeat)
        {
        }

        public void SetRepeatingNotification(int id, DateTime timeToFire, long millisToRepeat, string status, string title, string content)
        {
        }

        public void SetNotification(int id, DateTime timeToFire)
        {
            throw new NotImplementedException();
        }

        public void SetNotification(int id, DateTime timeToFire, string status, string title, string content)
        {
        }

        public void SetNotification(string id, DateTime timeToFire, string status, string title, string content)
        {

        }

        public void Remove(int[] id)
        {
        }

        /// <summary>
        /// clearExisting is not read.
        /// </summary>
        public void RemoveAll(bool clearExisting = true)
        {
        }

        public void SetTileNotificationWP8(string id, DateTime dateTime)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Accepts the notification and discards it without reading any value.
        /// </summary>
        public void SetNotification(Notification notification)
        {

        }
    }
}
