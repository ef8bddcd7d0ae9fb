/*
 * Implements INotificationSetter with every method, Init included, throwing
 * NotImplementedException; only constructing the object succeeds.
 */
using System;

namespace MIVEFEN.Notifications.Internal
{
    public class NotificationSetterWp8 : INotificationSetter
    {
        /// <summary>
        /// Does nothing; the first method call of any kind throws.
        /// </summary>
        public NotificationSetterWp8()
        {

        }

        public void Init()
        {
            throw new NotImplementedException ();
        }

        public int GetCurrentStartNotifId()
        {
            throw new NotImplementedException ();
        }

        public string GetCurrentStartNotifIdString()
        {
            throw new NotImplementedException ();
        }

        public void SetRepeatingNotification(int id, DateTime timeToFire, long millisToRepeat)
        {
            throw new NotImplementedException ();
        }

        public void SetRepeatingNotification(int id, DateTime timeToFire, long millisToRepeat, string status, string title, string content)
        {
            throw new NotImplementedException ();
        }

        public void SetNotification(int id, DateTime timeToFire)
        {
            throw new NotImplementedException ();
        }

        public void SetNotification(int id, DateTime timeToFire, string status, string title, string content)
        {
            throw new NotImplementedException ();
        }

        public void SetNotification(string id, DateTime timeToFire, string status, string title, string content)
        {
            throw new NotImplementedException ();
        }

        public void Remove(int[] id)
        {
            throw new NotImplementedException ();
        }

        public void RemoveAll(bool clearExisting = true)
        {
            throw new NotImplementedException ();
        }

        public void SetTileNotificationWP8(string id, DateTime dateTime)
        {
            throw new NotImplementedException ();
        }

        public void SetNotification(Notification notification)
        {
            throw new NotImplementedException ();
        }
    }
}
