/*
 * Static tables of every location: locations maps ids to shared Location instances, and
 * location_to_top_location groups the real locations into House, School or Park. The two test
 * entries and "no_location" appear only in the first table, so looking them up in the second with
 * the indexer throws KeyNotFoundException. Because the instances are shared, their cached points
 * are seen by every reader.
 */
using System.Collections.Generic;

public static class LocationList {

    /// <summary>
    /// Each key must equal the Location id, since LocationView uses the key as the scene name and
    /// Location uses its own id in its PlayerPrefs keys; the second argument is the energy cost, 0
    /// for "no_location".
    /// </summary>
    public readonly static Dictionary<string, Location> locations = new Dictionary<string, Location>() {
        { "test_location", new Location( "test_location", 1 ) },
        { "test_location_2", new Location( "test_location_2", 2 ) },
        /*
         * House
         * 
         */
        { "pokoj_z_d" , new Location("pokoj_z_d", 1) },
        { "poddasze" , new Location("poddasze", 1) },
        { "pokoj_krzysia" , new Location("pokoj_krzysia", 1) },
        { "salon_z_aneksem" , new Location("salon_z_aneksem", 1) },
        /*
         * School
         * 
         */
        { "szkolna_lazienka", new Location("szkolna_lazienka", 1) },
        { "klasa", new Location("klasa", 1) },
        { "sala_gimnastyczna", new Location("sala_gimnastyczna", 1) },
        { "pom_gosp", new Location("pom_gosp", 1) },
        { "stolowka", new Location("stolowka", 1) },
        /*
         * Park
         * 
         */
        { "oczko_wodne", new Location("oczko_wodne", 1) },
        { "plac_zabaw", new Location("plac_zabaw", 1) },
        { "domek_na_drzewie", new Location("domek_na_drzewie", 1) },
        { "szopa", new Location("szopa", 1) },
        { "budka_z_lodami", new Location("budka_z_lodami", 1) },
        { "no_location", new Location("no_location", 0) }
    };

    /// <summary>
    /// Keys repeat those of the table above, so a new location needs an entry in both.
    /// </summary>
    public readonly static Dictionary<string, ETopLocation> location_to_top_location = new Dictionary<string, ETopLocation>() {
        /*
         * House
         * 
         */
        { "pokoj_z_d" , ETopLocation.House },
        { "poddasze" , ETopLocation.House },
        { "pokoj_krzysia" , ETopLocation.House },
        { "salon_z_aneksem" , ETopLocation.House },
        /*
         * School
         * 
         */
        { "szkolna_lazienka", ETopLocation.School },
        { "klasa", ETopLocation.School },
        { "sala_gimnastyczna", ETopLocation.School },
        { "pom_gosp", ETopLocation.School },
        { "stolowka", ETopLocation.School },
        /*
         * Park
         * 
         */
        { "oczko_wodne", ETopLocation.Park },
        { "plac_zabaw", ETopLocation.Park },
        { "domek_na_drzewie", ETopLocation.Park },
        { "szopa", ETopLocation.Park },
        { "budka_z_lodami", ETopLocation.Park }
    };

}
