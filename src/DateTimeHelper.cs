using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// UTC time corrected by the server's clock, so changing the device's clock does not speed up
/// timers. Until the server answers, or when it cannot, the device's clock is used as it is.
/// </summary>
public static class DateTimeHelper {

    private const string LOG_TAG = "[DateTimeHelper] ";

    /// <summary>
    /// Server clock minus device clock.
    /// </summary>
    private static TimeSpan serverOffset = TimeSpan.Zero;

    /// <summary>
    /// Asks the server for its time; the answer is a plain text body with the UTC time in ISO 8601
    /// round-trip form ("o").
    /// </summary>
    public static void Init() {
        SimpleWWWClient.GET(APIClient.baseURL + APIClient.serverDateURI, HandleServerDate);
    }

    private static void HandleServerDate(string response) {
        DateTime serverTime;
        // A time without an offset is taken as UTC; one with an offset is converted to UTC.
        if (response != null && DateTime.TryParseExact(response.Trim(), "o", CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out serverTime)) {
            serverOffset = serverTime - DateTime.UtcNow;
            Debug.Log(LOG_TAG + "server time " + serverTime.ToString("o") + ", offset " + serverOffset);
        } else {
            Debug.LogWarning(LOG_TAG + "cannot read server time: " + response);
        }
    }

    public static DateTime GetUtc() {
        return DateTime.UtcNow + serverOffset;
    }
}
