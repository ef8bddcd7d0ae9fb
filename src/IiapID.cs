using UnityEngine;

public interface IiapID
{
    /// <summary>
    /// Separate store ids allow different product codes on Android and iOS.
    /// </summary>
    string id { get; }
    string iap_id { get; }
    string iap_id_android { get; } // Android IAP ID
    string iap_id_ios { get; } // iOS IAP ID
}
