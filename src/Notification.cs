/*
 * Holds the nine values of one scheduled notification;
 * NotificationSetterAndroid.SetNotification(Notification) passes every one of them on.
 */
using System;

/// <summary>
/// Declared in the global namespace, so code in any namespace can use it without a using directive.
/// </summary>
public class Notification 
{
    private int id;
    private string idString;
    private DateTime timeToFire;
    private long millisToRepeat;
    private string status;
    private string title;
    private string content;
    private bool vibrate;
    private string customSoundId;

    /// <summary>
    /// Only id, idString and timeToFire are required. Example: new Notification(5, "daily", when)
    /// leaves MillisToRepeat 0, Vibrate false, and Status, Title, Content and CustomSoundId null.
    /// </summary>
    public Notification(int id, string idString, DateTime timeToFire, long millisToRepeat = 0, string status = null, string title = null, string content = null, bool vibrate = false, string customSoundId = null) {
        Id = id;
        this.IdString = idString;
        this.TimeToFire = timeToFire;
        this.MillisToRepeat = millisToRepeat;
        this.Status = status;
        this.Title = title;
        this.Content = content;
        this.Vibrate = vibrate;
        this.CustomSoundId = customSoundId;
    }

    /// <summary>
    /// Every property is a plain read-write wrapper over its field with no checks, so any value,
    /// null included, can be set after construction.
    /// </summary>
    public int Id {
        get {
            return this.id;
        }
        set {
            this.id = value;
        }
    }

    public string IdString {
        get {
            return this.idString;
        }
        set {
            this.idString = value;
        }
    }

    /// <summary>
    /// The DateTime is stored as given, with its Kind unchanged.
    /// </summary>
    public DateTime TimeToFire {
        get {
            return this.timeToFire;
        }
        set {
            this.timeToFire = value;
        }
    }

    public long MillisToRepeat {
        get {
            return this.millisToRepeat;
        }
        set {
            this.millisToRepeat = value;
        }
    }

    public string Status {
        get {
            return this.status;
        }
        set {
            this.status = value;
        }
    }

    public string Title {
        get {
            return this.title;
        }
        set {
            this.title = value;
        }
    }

    public string Content {
        get {
            return this.content;
        }
        set {
            this.content = value;
        }
    }

    public bool Vibrate {
        get {
            return this.vibrate;
        }
        set {
            this.vibrate = value;
        }
    }

    public string CustomSoundId {
        get {
            return this.customSoundId;
        }
        set {
            this.customSoundId = value;
        }
    }
}
