/*
 * Gives Unity MonoBehaviour subclasses protected wrappers for scheduling and removing local
 * notifications. Each wrapper writes a tagged Debug.Log line and then passes its arguments
 * unchanged to the one INotificationSetter held by the component. That setter is created
 * unconditionally as a NotificationSetterAndroid when the component is constructed. InitInternal
 * forwards to the setter's Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using MIVEFEN.Notifications.Internal;

namespace MIVEFEN.Notifications.Internal
{
    /// <summary>
    /// The self-referencing constraint means a subclass passes itself as T, as in class Foo :
    /// NotificationsBase&lt;Foo&gt;.
    /// </summary>
    public abstract class NotificationsBase<T> : MonoBehaviour where T : NotificationsBase<T>
    {
        INotificationSetter notif = new NotificationSetterAndroid();
        /// <summary>
        /// Because it is static in a generic class, one copy exists per closed type T, and it
        /// prefixes every log line.
        /// </summary>
        static string logTag = "[NotificationsBase] ";


		protected void InitInternal(){
            Debug.Log(logTag + "InitInternal");
			notif.Init ();
		}

        protected int GetCurrentStartNotifId()
        {
            Debug.Log(logTag + "GetCurrentStartNotifId");
            return notif.GetCurrentStartNotifId();
        }

        /// <summary>
        /// Logs twice, once here and once in GetCurrentStartNotifId, then converts the int with
        /// ToString instead of calling the setter's string variant.
        /// </summary>
        protected string GetCurrentStartNotifIdString(){
            Debug.Log(logTag + "GetCurrentStartNotifIdString");
            return GetCurrentStartNotifId().ToString();
		}

        protected void SetNotification(global::Notification notification)
        {
            Debug.Log(logTag + "SetNotification for notification object ");
            notif.SetNotification(notification);
        }

        /// <summary>
        /// The Obsolete overloads still forward normally, and the attribute only flags their uses
        /// with warnings.
        /// </summary>
        [Obsolete]
        protected void SetRepeatingNotification(int id, DateTime timeToFire, long millisToRepeat)
        {
            Debug.Log(logTag + "SetRepeatingNotification, id: " + id + ", timeToFire: " + timeToFire + ", millisToRepeat: " + millisToRepeat);
            notif.SetRepeatingNotification(id, timeToFire, millisToRepeat);
		}

        [Obsolete]
        protected void SetRepeatingNotification(int id, DateTime timeToFire, long millisToRepeat, string status, string title, string content)
        {
            Debug.Log(logTag + "SetRepeatingNotification, id: " + id + ", timeToFire: " + timeToFire + ", millisToRepeat: " + millisToRepeat + ", status: " + status + ", title: " + title + ", content = " + content);
            notif.SetRepeatingNotification(id, timeToFire, millisToRepeat, status, title, content);
		}

        [Obsolete]
        protected void SetNotification(int id, DateTime timeToFire)
        {
            Debug.Log(logTag + "SetNotification, id: " + id + ", timeToFire: " + timeToFire);
            notif.SetNotification(id, timeToFire);
		}

        [Obsolete]
        protected void SetNotification(int id, DateTime timeToFire, string status, string title, string content)
        {
            Debug.Log(logTag + "SetNotification, id: " + id + ", timeToFire: " + timeToFire + ", status: " + status + ", title: " + title + ", content = " + content);
            notif.SetNotification(id, timeToFire, status, title, content);
		}

        [Obsolete]
        protected void SetNotification(string id, DateTime timeToFire, string status, string title,string content)
        {
            Debug.Log(logTag + "SetNotification, id: " + id + ", timeToFire: " + timeToFire + ", status: " + status + ", title: " + title + ", content = " + content);
            notif.SetNotification(id, timeToFire, status, title, content);
		}

        /// <summary>
        /// Logs each id separately before making one batch Remove call. A null array throws in the
        /// foreach before the setter is reached, while an empty array logs nothing but is still
        /// forwarded.
        /// </summary>
        protected void Remove(int[] id)
        {
            foreach (int I in id)
            {
                Debug.Log(logTag + "Remove, id: " + I);
            }
            notif.Remove(id);
		}

		/// <summary>
		/// clearExisting defaults to true here and is passed through exactly as given.
		/// </summary>
		protected void RemoveAll(bool clearExisting = true){
            Debug.Log(logTag + "Remove all, clearExisting: " + clearExisting);
            notif.RemoveAll(clearExisting);
		}

		protected void SetTileNotificationWP8(string id, DateTime dateTime){
            Debug.Log(logTag + "SetTileNotificationWP8 ");
            notif.SetTileNotificationWP8(id, dateTime);
		}
	}
}
