/*
 * Plays case 1 through the lab screens as a player would, driving the game through Play. Each test
 * boots at the loader with the case's saved step already set, opens the lab from the map, and
 * issues call commands on scene object paths. It then checks shown texts, sprites, active objects,
 * player totals and the case's current step. Tests that span a restart run two or three
 * Isolated.Run bodies that share one prefs file in the temp folder, deleted before and after. Most
 * bodies end by asserting that the host recorded no exceptions.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Jobs 6-13 and 24: the lab, its pages and the case's steps (case 1, sc_01_TM).</summary>
    public class LabJobTests
    {
        /// <summary>
        /// Path prefixes for the popup controller, the lab menu and the dialog view, joined with
        /// child names in the commands below.
        /// </summary>
        const string P = "PopupScene/PopupController/", Lab = "LabUI/LabMenu/", D = "Dialog/DialogView";
        /// <summary>
        /// The first line of the ending dialog, which a correct accusation and a start at step 12
        /// both show.
        /// </summary>
        const string End1 = "Krzyś, the button and the thread lead to your blanket fort.";
        /// <summary>
        /// Suspect ends in # so that an index can be appended to name one cloned suspect entry.
        /// Cell is the first slot of the analysis list.
        /// </summary>
        const string Suspect = Lab + "SuspectsPage/Suspects/Suspect(Clone)#", Cell = Lab + "AnalyzeListPage/ItemsView/Slot0/AnalyzeItem(Clone)";

        /// <summary>Boots with case 1 at the given step (-1: as saved), prefs in memory or in a file.</summary>
        static void Start(int step, string prefs = null)
        {
            // Boot sets FilePath to null, so the prefs file must be chosen after it; the step is
            // written after that so it lands in the chosen store.
            Play.Boot("_GameLoaderScene");
            PlayerPrefs.FilePath = prefs;
            Settings.playerName = "Tester";
            // A negative step leaves whatever progress the chosen prefs already hold.
            if (step >= 0) PlayerPrefs.SetInt("scenario.sc_01_TM.progress", step);
        }

        static void ToLab()
        {
            // The waits give the loader, and then the transition that ShowLocations starts, time
            // to finish before the lab is used.
            Play.Wait(2);
            Play.Do("call MainUI/Map/House/sc_01_TM ShowLocations");
            Play.Wait(3);
        }

        /// <summary>A prefs file both halves of a restart test share.</summary>
        static string Saved { get { return Path.Combine(Path.GetTempPath(), "LabJobTests." + Environment.ProcessId + ".prefs"); } }

        /// <summary>Clicks the first item of the room's view that is listed to be found.</summary>
        static void FindOne(string view)
        {
            // Picks the first active child whose Image still takes clicks and sends it
            // ClickHandler; such children count as still to be found.
            Play.Do("call " + view + "/Background/Items/" + Play.Find<Transform>(view + "/Background/Items").Cast<Transform>()
                .First(t => t.gameObject.activeSelf && t.GetComponent<Image>().raycastTarget).name + " ClickHandler");
        }

        /// <summary>
        /// Find throws ArgumentException for a path it cannot resolve, which reads here as absent;
        /// any other exception still fails the test.
        /// </summary>
        static bool On(string path) { try { Play.Find<Transform>(path); return true; } catch (ArgumentException) { return false; } }
        static string Text(string path) { return Play.Find<Text>(path).text; }

        /// <summary>The suspects the case's add_character steps add, for starts past them.</summary>
        static void Suspects()
        {
            // Trim strips a trailing \r before the step line is parsed, and param1 of each
            // add_character step is the serialized suspect.
            foreach (var line in Resources.Load<TextAsset>("Scenario/sc_01_TM").text.Split('\n').Where(l => l.StartsWith("add_character")))
                SCCharacterList.AddIfNotPresent("sc_01_TM", SCCharacter.Deserialize(new SCAction(line.Trim()).param1));
        }

        [Fact]
        public void EachStepOpensItsPageWithAToastAndTheMapAsksBeforeLeaving()
        {
            Isolated.Run(() =>
            {
                // Step 0 is the intro dialog.
                Start(0);
                ToLab();
                // Opening page 3 and skipping the dialog lets the case move on to its room step.
                Play.Do("call LabUI/BottomBar ShowLabPage 3", "call " + D + " Skip");
                Play.Wait(1);
                // The intro dialog over, the room step sends the player back to the locations, marked.
                Assert.True(On(Lab + "LocationListPage/Location0/Toast/Indicator") && On("LabUI/BottomBar/Locations/Toast") && !On(Lab + "SuspectsPage"));
                // Leaving for the map first asks for confirmation, with LabUI still loaded.
                Play.Do("call LabUI/BottomBar ShowMap");
                Play.Wait(1);
                Assert.True(On(P + "MapQuestion") && SceneManager.GetSceneByName("LabUI").isLoaded);
                // Confirming swaps LabUI out for MainUI.
                Play.Do("call " + P + "MapQuestion ClickHandler");
                Play.Wait(2);
                Assert.True(SceneManager.GetSceneByName("MainUI").isLoaded && !SceneManager.GetSceneByName("LabUI").isLoaded);
                Assert.Empty(Host.Exceptions);
            });
        }

        [Fact]
        public void ARoomSpendsEnergyScoresCombosAndAddsPointsXpCoinsAndStars()
        {
            Isolated.Run(() =>
            {
                Start(1);
                ToLab();
                int energy = Player.energy;
                // Two clicks on the first location are expected to charge its energyRequired
                // exactly once.
                Play.Do("call " + Lab + "LocationListPage/Location0 ButtonClick", "call " + Lab + "LocationListPage/Location0 ButtonClick");
                Play.Wait(0.2f);
                Assert.Equal(energy - LocationList.locations["pokoj_krzysia"].energyRequired, Player.energy);
                Play.Do("call " + P + "HOPlay ClickHandler");
                Play.Wait(0.2f);
                const string R = "pokoj_krzysia/HOGameView";
                // A hint lowers the counter from HintMapper.map(0) by one, and a click on empty
                // background shows the error mark.
                Play.Do("call " + R + "/Hint ClickHandler", "call " + R + " BackgroundClick");
                Assert.Equal("x" + (HintMapper.map(0) - 1), Text(R + "/Hint/Amount"));
                Assert.True(On(R + "/Background/Error"));
                // n is the number of objects the house rooms ask for, and the expected score
                // values every find at the lamp's basePoints.
                int n = ETopLocation.House.GetObjectsToFind(), basePoints = Play.Find<HOItemView>(R + "/Background/Items/Lamp").basePoints;
                for (int i = 0; i < n; i++)
                    FindOne(R);
                // One find a frame keeps the combo rising (x2, x3, ...) and under a second there is no time penalty.
                int points = Enumerable.Range(2, n).Sum(k => k * basePoints), coins = HOCoinsMapper.map(points);
                // Worked example: four objects worth 10 each give (2+3+4+5)×10 = 140 points. Coins
                // come from HOCoinsMapper on that total, and the time reads 0:00.
                Assert.Equal(new[] { "0:00", points.ToString(), coins.ToString() },
                    new[] { "Time", "Points", "Coins" }.Select(t => Text(R + "/Results/Page1/" + t)));
                // Stars are the mapped value rounded down. The level-up popup's money is read now
                // so it can be added to the expected coins.
                int stars = Mathf.FloorToInt(StarMapper.map(points, ETopLocation.House)), levelUp = int.Parse(Text(P + "LevelUp/Money"));
                // Two clicks turn the results to page 2, where the stars and the points to the
                // next star are shown.
                Play.Do("call " + R + "/Results OnClick", "call " + R + "/Results OnClick");
                Play.Wait(0.1f);
                Assert.Equal(stars + "/" + StarMapper.getMaxStarsFor(ETopLocation.House), Text(R + "/Results/Page2/Stars"));
                Assert.Equal(LocationList.locations["pokoj_krzysia"].pointsToNextStar + " points to the next star", Text(R + "/Results/Page2/PointsToNextStar"));
                // A third click closes the results and hands control back to the case.
                Play.Do("call " + R + "/Results OnClick");
                Play.Wait(1);
                // The room's points, the player's experience and the expected money all follow
                // from the same total; money is the room's coins plus the level-up reward.
                Assert.Equal(new[] { points, points, stars, coins + levelUp }, new[] { LocationList.locations["pokoj_krzysia"].points, Player.exp, Player.stars, Player.money });
                // The case moves on: its item is added and the lab opens on the analysis of it.
                Assert.True(Play.Find<Image>(Cell + "/Image").sprite.name == "teddy_button" && On(Cell + "/Active"));
                Assert.Empty(Host.Exceptions);
            });
        }

        [Fact]
        public void AnAnalysisCostsStarsOutlivesARestartIsSkippedForCoinsAndMovesTheCaseOn()
        {
            // Clears the shared prefs file so an earlier run cannot supply a saved step.
            File.Delete(Saved);
            Isolated.Run(() =>
            {
                // Step 7 is the analysis step, kept in the file so the second body can resume it.
                Start(7, Saved);
                ToLab();
                // Without the star it costs, the analysis sends the player back to the rooms.
                Play.Do("call LabUI/BottomBar ShowLabPage 2", "call " + Cell + " OnClick");
                Play.Wait(1);
                // The popup's action opens the room list, and no item is recorded as under
                // analysis.
                Play.Do("call " + P + "NotEnoughStars TakeAction");
                Assert.True(On(Lab + "LocationListPage") && AnalyzeItemHelper.GetAnalyzedItem().id == null);
                // With one star, the same click starts the analysis and spends that star.
                Player.AddStars(1);
                Play.Do("call LabUI/BottomBar ShowLabPage 2", "call " + Cell + " OnClick");
                Play.Wait(1);
                Assert.Equal(0, Player.stars);
                Assert.True(On(P + "AnalysisStarted"));
            });
            Isolated.Run(() =>
            {
                // -1 keeps the saved step, so the analysis started in the first body must be
                // restored from the file.
                Start(-1, Saved);
                int price = Shop.GetPrice("skip_analysis", 10);
                // Exactly the skip price is given, so the balance must land on 0 after skipping.
                Player.AddMoney(price);
                ToLab();
                Play.Do("call LabUI/BottomBar ShowLabPage 2");
                Assert.Equal("blanket_thread", AnalyzeItemHelper.GetAnalyzedItem().id);
                Assert.Equal(price.ToString(), Text(Lab + "AnalyzeListPage/AnalyzeBox/Skip/Price"));
                Play.Do("call " + Lab + "AnalyzeListPage SkipWaitTime");
                Play.Wait(1);
                Assert.Equal(0, Player.money);
                Assert.True(On(P + "AnalysisReady"));
                // Taking the results moves the case on to its interrogation step.
                Play.Do("call " + P + "AnalysisReady TakeAction", "call " + Lab + "AnalyzeListPage ShowAnalysisResults");
                Play.Wait(1);
                Assert.Equal(SCAction.Type.Interrogate, ScenarioController.GetCurrentAction().type);
                // The analysed item's cell now opens its dialog instead of starting another
                // analysis.
                Play.Do("call LabUI/BottomBar ShowLabPage 2", "call " + Cell + " OnClick");
                Play.Wait(1);
                Assert.Equal("A thread from the old attic blanket.", Text(D + "/Line"));
                // The skipped timer is cancelled: the original end time passes without a second completion.
                Play.Wait(11);
                // The analysis is counted once toward InvestigatedItems.
                Assert.Equal(1, Achievements.GetCurrentAchievement(Achievement.Type.InvestigatedItems).currentValue);
                Assert.Empty(Host.Exceptions);
            });
            Isolated.Run(() =>
            {
                // An analysis that ends while a room is played is announced over the lab after it.
                Start(7);
                // Unlocked ahead of time so the room can be played from step 7.
                LocationList.locations["pokoj_krzysia"].Unlock();
                ToLab();
                Player.AddStars(1);
                // The commands start an analysis, close its popup and start the first room from
                // page 0; the wait commands inside the list run frames between them.
                Play.Do("call LabUI/BottomBar ShowLabPage 2", "call " + Cell + " OnClick", "wait 1", "call " + P + "AnalysisStarted Close",
                    "call LabUI/BottomBar ShowLabPage 0", "call " + Lab + "LocationListPage/Location0 ButtonClick", "call " + Lab + "LocationListPage/Location0 ButtonClick", "wait 0.2", "call " + P + "HOPlay ClickHandler");
                // Eleven seconds pass inside the room, long enough for the analysis timer to end
                // there.
                Play.Wait(11);
                const string R = "pokoj_krzysia/HOGameView";
                // Finds objects one after another until the room's game stops running.
                while (HOGame.running)
                    FindOne(R);
                // Three clicks go through the results pages. The lab must then come back with the
                // ready popup over it.
                Play.Do("call " + R + "/Results OnClick", "call " + R + "/Results OnClick", "call " + R + "/Results OnClick", "wait 3");
                Assert.True(On("LabUI/LabMenu") && On(P + "AnalysisReady"));
            });
            File.Delete(Saved);
        }

        [Fact]
        public void FoundItemsPageBothWaysAndTheShownOneIsAnalysed()
        {
            Isolated.Run(() =>
            {
                Start(7);
                // A second, already examined item is added so the evidence page has two items to
                // page through.
                ScenarioItemsManager.Add("sc_01_TM", SCItemBuilder.BuildFor("teddy_button", 0, 0).Examine());
                Player.AddStars(1);
                ToLab();
                Play.Do("call LabUI/BottomBar ShowLabPage 1");
                const string E = Lab + "EvidencePage";
                Func<string> shown = () => Play.Find<Image>(E + "/ItemBox/Item").sprite.name;
                // The page opens on the item of the current step, and Next and Prev each move one
                // place.
                Assert.Equal("blanket_thread", shown());
                Play.Do("call " + E + " NextItem");
                Assert.Equal("teddy_button", shown());
                Play.Do("call " + E + " PrevItem");
                Assert.Equal("blanket_thread", shown());
                // Analysing acts on the item being shown, not on the first in the list.
                Play.Do("call " + E + " AnalyzeClick");
                Play.Wait(1);
                Assert.True(AnalyzeItemHelper.GetAnalyzedItem().id == "blanket_thread" && On(P + "AnalysisStarted"));
                Assert.Empty(Host.Exceptions);
            });
        }

        [Fact]
        public void QuestioningCostsStarsOncePlaysTheDialogAndMovesTheCaseOn()
        {
            Isolated.Run(() =>
            {
                // Step 9 is an interrogation step.
                Start(9);
                Suspects();
                // Two stars: one goes on the suspect the step is not waiting for, one on the
                // suspect it is.
                Player.AddStars(2);
                ToLab();
                Play.Do("call LabUI/BottomBar ShowLabPage 3", "call " + Suspect + "2 OnClick");   // Krzyś, out of turn
                Play.Wait(1);
                // Questioning out of turn still costs a star, but the step keeps waiting for the
                // other suspect.
                Assert.True(Player.stars == 1 && ScenarioController.GetCurrentAction().param1 == "burek");
                Play.Do("call " + D + " Skip", "call " + Suspect + "1 OnClick");
                Play.Wait(1);
                Assert.Equal(0, Player.stars);
                // The expected suspect's dialog costs the second star.
                Assert.Equal("Burek, did you take the teddy?", Text(D + "/Line"));
                Play.Do("call " + D + " Skip");
                Play.Wait(1);
                var next = ScenarioController.GetCurrentAction();
                Assert.True(next.type == SCAction.Type.Interrogate && next.param1 == "krzys" && On(Lab + "SuspectsPage"));
                Play.Do("call " + Suspect + "2 OnClick", "wait 1", "call " + D + " Skip");      // his own step: free
                Assert.True(Player.stars == 0 && ScenarioController.GetCurrentAction().type == SCAction.Type.IndicateCulprit);
                // Questioning again replays the dialog without charging.
                Play.Do("call " + Suspect + "1 InterrogateAgainClick");
                Play.Wait(1);
                Assert.True(Text(D + "/Line") == "Burek, did you take the teddy?" && Player.stars == 0);
                Assert.Empty(Host.Exceptions);
            });
        }

        [Fact]
        public void AccusingSpendsEnergyMarksTheInnocentAndTheCulpritMovesTheCaseOn()
        {
            Isolated.Run(() =>
            {
                // Step 11 is the accusation step.
                Start(11);
                Suspects();
                ToLab();
                // Each accusation costs indicateCost energy, whether it is right or wrong.
                int energy = Player.energy, cost = InterrogateLabPage.indicateCost;
                Play.Do("call LabUI/BottomBar ShowLabPage 3", "call " + Suspect + "1 OnClick"); // Burek
                Play.Wait(1);
                Assert.Equal(energy - cost, Player.energy);
                // Only the wrongly accused suspect gets the NotCulprit mark.
                Assert.True(On(Suspect + "1/NotCulprit") && !On(Suspect + "2/NotCulprit"));
                Play.Do("call " + Suspect + "2 OnClick"); // Krzyś, the culprit
                Play.Wait(1);
                Assert.Equal(energy - 2 * cost, Player.energy);
                // The right accusation opens the ending dialog.
                Assert.Equal(End1, Text(D + "/Line"));
                Assert.Empty(Host.Exceptions);
            });
        }

        [Fact]
        public void ADialogShowsItsLinesSidesEmotesAndItemsAndGoesBackNextAndSkips()
        {
            Isolated.Run(() =>
            {
                Start(12); // the ending dialog, sc01_end: 3 lines, items teddy_button and blanket_thread
                ToLab();
                Func<string, string> sprite = p => Play.Find<Image>(D + p).sprite.name;
                // Each item of the dialog gets an evidence icon, and the unused third slot's image
                // is switched off.
                Assert.Equal("teddy_button blanket_thread", sprite("/Evidence0/Item") + " " + sprite("/Evidence1/Item"));
                Assert.False(Play.Find<Image>(D + "/Evidence2").enabled);
                Assert.Equal(End1, Text(D + "/Line"));
                // The first line is spoken from the left, so the right character and the back
                // button are hidden.
                Assert.Equal("Detective neutral", Text(D + "/TitleL") + " " + sprite("/CharL"));
                Assert.False(On(D + "/CharR") || On(D + "/Back"));
                Play.Do("call " + D + " NextClickHandler");
                // Next shows the second line, spoken from the right: the back button appears and
                // the left character is hidden.
                Assert.Equal("You're right. I'm sorry, Zosia. Here is your teddy.", Text(D + "/Line"));
                Assert.Equal("Krzyś sad", Text(D + "/TitleR") + " " + sprite("/CharR"));
                Assert.True(On(D + "/Back") && !On(D + "/CharL"));
                // Prev returns to the first line.
                Play.Do("call " + D + " PrevClickHandler");
                Assert.Equal(End1, Text(D + "/Line"));
                // Skip closes the whole dialog and unloads its scene.
                Play.Do("call " + D + " Skip");
                Play.Wait(1);
                Assert.False(SceneManager.GetSceneByName("Dialog").isLoaded);
                Assert.Empty(Host.Exceptions);
            });
        }

        [Fact]
        public void AFinishedCaseIsSentShowsTheMoralAndRatingAndTheNextCaseUnlocksAfterARestart()
        {
            // Clears the shared prefs file before the first body.
            File.Delete(Saved);
            Isolated.Run(() =>
            {
                Start(12, Saved);
                // An email is set so the finished case can be sent.
                Settings.email = "kid@example.org";
                var log = new StringWriter();
                // Error output is captured because the game logs its API results there.
                Console.SetError(log);
                ToLab();
                Assert.Equal(13, PlayerPrefs.GetInt("scenario.sc_01_TM.progress")); // saved past the dialog it resumed at
                Play.Do("call " + D + " Skip");
                Play.Wait(1);
                var rater = PopupController.instance.ratingPopup.gameObject; // (PopupScene is loaded twice here)
                // Finishing the case shows the rating popup together with the family-friendly
                // popup.
                Assert.True(rater.activeSelf && PopupController.instance.familyFriendlyPopup.gameObject.activeSelf);
                // Waits in real time until the server's reply is logged.
                Play.Until(() => log.ToString().Contains("[API] sending succeeded: ok"));
                // The request to the achievement endpoint carries the user id and number 0.
                Assert.Contains("/achievement\nuserId=" + Settings.userId + "&number=0", log.ToString());
                // The back command closes the rating popup.
                Play.Do("back");
                Play.Wait(1);
                Assert.False(rater.activeSelf);
                // The case at index 1 is now unlocked.
                Assert.Equal(1, ScenarioListManager.lastUnlockedScenario);
                Assert.Empty(Host.Exceptions);
            });
            Isolated.Run(() =>
            {
                // Restarting from the saved file lands on the second case.
                Start(-1, Saved);
                Play.Wait(2);
                Assert.Equal("sc_02_DS", ScenarioController.GetCurrentScenarioId());
            });
            File.Delete(Saved);
        }

        [Fact]
        public void RaisedScheduledAndDroppedToastsSwitchTheirIndicators()
        {
            Isolated.Run(() =>
            {
                // From step 1 the room's toast indicator is already on.
                Start(1);
                ToLab();
                var room = Play.Find<LocationView>(Lab + "LocationListPage/Location0").toastListener.indicator;
                var analyze = Play.Find<SimpleToastListener>("LabUI/BottomBar/Analyze").indicator;
                Assert.True(room.activeSelf); // raised by the room step
                // A toast scheduled one second ahead is not raised after 0.1 s, and then comes up
                // by itself.
                ToastManager.Schedule("investigate.teddy_button", DateTimeHelper.GetUtc().AddSeconds(1));
                Play.Wait(0.1f);
                Assert.False(analyze.activeSelf);
                Play.Until(() => analyze.activeSelf);
                // Dropping the room toast clears only that room's indicator.
                ToastManager.Drop("hidden_objects.pokoj_krzysia");
                Assert.False(room.activeSelf);
                Assert.True(analyze.activeSelf);
                var tab = Play.Find<SimpleToastListener>("LabUI/BottomBar/Analyze");
                tab.enabled = false;                                    // a toast dropped while the tab is off
                ToastManager.Drop("investigate.teddy_button");
                tab.enabled = true;
                // Once the tab is enabled again, a raise followed by a drop must leave the
                // indicator off, whatever the listener missed while it was disabled.
                ToastManager.Raise("investigate.teddy_button");
                ToastManager.Drop("investigate.teddy_button");
                Assert.False(analyze.activeSelf);
                Assert.Empty(Host.Exceptions);
            });
        }
    }
}
