/*
 * Extension methods on ETopLocation: GetName looks up a localized key built from "top_location_"
 * plus the enum name, and GetObjectsToFind maps House, School and Park to 5, 10 and 15 and any
 * other value to 4.
 */
using MIVEFEN.F260.i18n;
using MIVEFEN.F260.Utils;

public static class ETopLocationMethods {

    public static string GetName(this ETopLocation location) {
        return LocalizedText.GetKey("top_location_" + location.ToString());
    }

    public static int GetObjectsToFind(this ETopLocation location) {

        switch (location) {
            case ETopLocation.House: return 5;
            case ETopLocation.School: return 10;
            case ETopLocation.Park: return 15;
            default: return 4;

        }

    }

}
