/*
 * Checks the three minigames, localisation, the analysis notification, the break popup, links
 * behind the parental gate, the hardware back button, the tablet, analytics and sound, and the
 * debug selector, all through Play inside Isolated.Run. For the minigames, PlayMinigame places a
 * case at its minigame step and starts play, TimeOutAndTryAgain lets the first try run out and
 * starts a second, and AssertWinPaid checks the pay and the progress.
 * AssertOpensOnlyAfterTheRightAnswer and Gate share the static console writer, which captures
 * standard output so that the printed gate question can be read back and answered. Locale reads a
 * language's XML resource directly, so the expected strings do not come from the game's own
 * lookup.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using MIVEFEN.F260.i18n;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MoreJobTests
    {
        /// <summary>
        /// PC is the popup controller's path, and P adds the slash for its child popups.
        /// </summary>
        const string PC = "PopupScene/PopupController", P = PC + "/";

        /// <summary>
        /// Unlike Shows in MenuJobTests, this splits each line at the first single space and takes
        /// the part before it as the path.
        /// </summary>
        static bool Shown(string path) { return Play.Shown().Split('\n').Any(l => l.Split(' ')[0] == path); }

        /// <summary>Starts with a named player and a case at its minigame step (unlocking the cases before it),
        /// goes to the case's lab, which opens the minigame, and presses its play button.</summary>
        static void PlayMinigame(string building, string caseId, int step, int unlocks, string play)
        {
            Play.Boot("_GameLoaderScene");
            Settings.playerName = "Tester";
            // lastUnlockedScenario is set to the number of cases before this one, and the
            // scenario.<id>.progress key puts the case at its minigame step.
            ScenarioListManager.lastUnlockedScenario = unlocks;
            PlayerPrefs.SetInt("scenario." + caseId + ".progress", step);
            Play.Wait(2);
            // ShowLocations opens the lab; three seconds later the minigame's play popup is on
            // screen, and its ClickHandler starts the clock.
            Play.Do("call MainUI/Map/" + building + "/" + caseId + " ShowLocations");
            Play.Wait(3);
            Play.Do("call " + P + play + " ClickHandler");
        }

        /// <summary>The time left on a minigame's clock.</summary>
        static float Left(string scene) { return Play.Find<Image>(scene + "/Canvas/Timer/Bar").fillAmount * 30; }

        /// <summary>The win pays five coins a second left plus five, at most 150, and 10000 XP; the case moves on.</summary>
        static void AssertWinPaid(float left, int money, int exp, string caseId, int step)
        {
            Play.Wait(3);
            int paid = Player.money - money;
            // Allows 0.1 s of drift in the time read: 12.3 s left gives (int)min(17.2, 30) * 5 =
            // 85 and (int)min(17.4, 30) * 5 = 85, and the cap of 30 limits the pay to 150.
            Assert.InRange(paid, (int)Math.Min(5 + left - 0.1f, 30) * 5, (int)Math.Min(5 + left + 0.1f, 30) * 5);
            Assert.Equal(paid.ToString(), Play.Find<Text>(P + "MinigameRewards/Coins").text);
            Assert.Equal(10000, Player.exp - exp);
            // The case moves one step past the minigame.
            Assert.Equal(step + 1, PlayerPrefs.GetInt("scenario." + caseId + ".progress"));
            Assert.Empty(Host.Exceptions);
        }

        /// <summary>When the clock runs out nothing is paid and the try-again popup shows; its Play
        /// opens the minigame's play popup again, which starts the second try.</summary>
        static void TimeOutAndTryAgain(string play)
        {
            int money = Player.money;
            // 31 seconds passes the 30-second clock.
            Play.Wait(31);
            Assert.True(Shown(P + "TryAgain"));
            Assert.Equal(money, Player.money);
            Play.Do("call " + P + "TryAgain ClickHandler");
            Play.Wait(3);
            // The try-again popup brings back the play popup, whose ClickHandler starts the second
            // try.
            Play.Do("call " + P + play + " ClickHandler");
            Assert.Empty(Host.Exceptions);
        }

        // ---- 14: scratch minigame ----

        [Fact]
        public void ScratchingOffTheDirtInTimeOnASecondTryAfterATimeOutPays()
        {
            Isolated.Run(() =>
            {
                // Case 1 needs no earlier cases unlocked, and step 6 is where this test places its
                // scratch minigame.
                PlayMinigame("House", "sc_01_TM", 6, 0, "CleanPlay");
                TimeOutAndTryAgain("CleanPlay");
                int money = Player.money, exp = Player.exp;
                // Three strokes sweep x 240 to 1680 at y 135, 405 and 675; the win effect stays
                // hidden until the fourth stroke at y 945 clears the last band.
                Play.Do("scratch 240 135 1680 135", "scratch 1680 405 240 405", "scratch 240 675 1680 675");
                Assert.False(Shown("CleanMinigame/Canvas/WinFX"));
                Play.Do("scratch 1680 945 240 945");
                AssertWinPaid(Left("CleanMinigame"), money, exp, "sc_01_TM", 6);
            });
        }

        // ---- 15: find minigame ----

        [Fact]
        public void DraggingEveryItemOutOfTheMiddleInTimeOnASecondTryAfterATimeOutPays()
        {
            Isolated.Run(() =>
            {
                PlayMinigame("School", "sc_02_DS", 7, 1, "FindPlay");
                TimeOutAndTryAgain("FindPlay");
                int money = Player.money, exp = Player.exp;
                Play.Wait(5);
                const string items = "drag FindMinigame/Canvas/Items/";
                // crumbs is dragged to 960,540, the middle, so it still counts as not removed; the
                // win comes only after it moves to 100,100.
                Play.Do(items + "crumbs 960 540", items + "paper_ball 1800 1000", items + "pencil 1800 100");
                Assert.False(Shown("FindMinigame/Canvas/WinFX"));
                Play.Do(items + "crumbs 100 100");
                AssertWinPaid(Left("FindMinigame"), money, exp, "sc_02_DS", 7);
            });
        }

        // ---- 16: puzzle ----

        [Fact]
        public void DroppingEveryPieceOnItsTargetInTimeOnASecondTryAfterATimeOutPays()
        {
            Isolated.Run(() =>
            {
                PlayMinigame("Park", "sc_03_LO", 7, 2, "PuzzlePlay");
                TimeOutAndTryAgain("PuzzlePlay");
                int money = Player.money, exp = Player.exp;
                Play.Wait(5);
                const string pz = "drop Puzzle_01/Canvas/";
                // Piece1 dropped on Target2 is not its target, so WinFX stays hidden until Piece1
                // is dropped on Target1.
                Play.Do(pz + "Piece1 Puzzle_01/Canvas/Target2", pz + "Piece2 Puzzle_01/Canvas/Target2",
                    pz + "Piece3 Puzzle_01/Canvas/Target3", pz + "Piece4 Puzzle_01/Canvas/Target4");
                Assert.False(Shown("Puzzle_01/Canvas/WinFX"));
                Play.Do(pz + "Piece1 Puzzle_01/Canvas/Target1");
                AssertWinPaid(Left("Puzzle_01"), money, exp, "sc_03_LO", 7);
            });
        }

        // ---- 23: texts ----

        /// <summary>A string of a language's locale file, read apart from the game.</summary>
        static string Locale(string lang, string key)
        {
            var doc = new XmlDocument();
            doc.LoadXml(Resources.Load<TextAsset>("Locale/" + lang).text);
            // Selects the string element whose name attribute equals the key; if no such element
            // exists the result is null and reading InnerText throws.
            return doc.SelectSingleNode("/resources/string[@name='" + key + "']").InnerText;
        }

        [Fact]
        public void EveryTextShowsTheCurrentLanguagesString()
        {
            Isolated.Run(() =>
            {
                var culture = CultureInfo.CurrentUICulture;
                CultureInfo.CurrentUICulture = new CultureInfo("ko-KR");   // the device's language
                try
                {
                    Play.Boot("_GameLoaderScene");
                    Settings.playerName = "Tester";
                    Play.Wait(2);
                    Play.Do("call " + PC + " ShowSettingsPopup");
                    foreach (var lang in new[] { "ko", "pl", "en" })
                    {
                        // ko is already the starting language, taken from the culture, so only the
                        // other two need a Language call.
                        if (lang != "ko") Play.Do("call " + P + "Settings Language " + lang);
                        var texts = UnityEngine.Object.FindObjectsOfType<LocalizedText>();
                        Assert.NotEmpty(texts);
                        // Each LocalizedText in the scene must show its key's string from the
                        // current language's file.
                        foreach (var t in texts) Assert.Equal(Locale(lang, t.key), t.text);
                    }
                    LocalizedText.localeFile = "pl";                            // a new file name, then a refresh
                    LocalizedText.FireRefreshAll();
                    foreach (var t in UnityEngine.Object.FindObjectsOfType<LocalizedText>()) Assert.Equal(Locale("pl", t.key), t.text);
                    Assert.Empty(Host.Exceptions);
                }
                finally { CultureInfo.CurrentUICulture = culture; }
            });
        }

        // ---- 25: analysis notification ----

        [Fact]
        public void LeavingDuringAnAnalysisSchedulesItsNotificationAndComingBackRemovesIt()
        {
            Isolated.Run(() =>
            {
                Play.Boot("_GameLoaderScene");
                Settings.playerName = "Tester";
                PlayerPrefs.SetInt("scenario.sc_01_TM.progress", 7);   // adds blanket_thread, 10 s to analyse
                Player.AddStars(1);
                Play.Wait(2);
                Play.Do("call MainUI/Map/House/sc_01_TM ShowLocations");
                Play.Wait(3);
                // Pausing before any analysis runs schedules no notification.
                Play.Do("pause");
                Assert.Empty(NotificationsAndroid.scheduledNotifications);
                Play.Do("resume");
                // Opens lab page 2 and starts analysing the item in the first slot.
                Play.Do("call LabUI/BottomBar ShowLabPage 2", "call LabUI/LabMenu/AnalyzeListPage/ItemsView/Slot0/AnalyzeItem(Clone) OnClick");
                Play.Wait(2);
                Play.Do("pause");
                var n = Assert.Single(NotificationsAndroid.scheduledNotifications);
                // Two seconds into a ten-second analysis, about 8 s remain; the window of 5 to 10
                // s allows for timing slack.
                Assert.InRange(n.timeToFire, DateTime.Now.AddSeconds(5), DateTime.Now.AddSeconds(10));
                Assert.Equal(Locale("en", "notif_content"), n.content);
                Play.Do("resume");
                // Resuming removes the scheduled notification.
                Assert.Empty(NotificationsAndroid.scheduledNotifications);
                Assert.Empty(Host.Exceptions);
            });
        }

        // ---- 26: take a break ----

        [Fact]
        public void EveryThirtyMinutesTheBreakPopupShowsAndItsSiteOpensThroughTheGate()
        {
            Isolated.Run(() =>
            {
                Play.StartGame();
                Settings.playerName = "Tester";
                // The popup is absent at 1790 and appears once the total reaches 1800, thirty
                // minutes in seconds.
                Host.Run(1790, 1);
                Assert.False(Shown(P + "TakeABreak"));
                Host.Run(10, 1);
                Assert.True(Shown(P + "TakeABreak"));
                Play.Do("call " + P + "TakeABreak Close");
                // After closing it, another 1800 brings it back.
                Host.Run(1800, 1);
                Assert.True(Shown(P + "TakeABreak"));
                AssertOpensOnlyAfterTheRightAnswer("call " + P + "TakeABreak OpenSite");
                Assert.Empty(Host.Exceptions);
            });
        }

        // ---- 27: links behind the parental gate ----

        static StringWriter console;

        /// <summary>Answers the parental gate's last printed question, rightly or wrongly.</summary>
        static void Gate(bool right)
        {
            // Takes the last match, so an earlier question still in the captured output is not
            // answered again.
            var q = Regex.Matches(console.ToString(), @"what is (\d+) x (\d+)\?").Last().Groups;
            // A wrong answer is the product plus one.
            Play.Do("gate " + (int.Parse(q[1].Value) * int.Parse(q[2].Value) + (right ? 0 : 1)));
        }

        /// <summary>The command asks the gate; a wrong answer opens nothing, the right one opens one address.</summary>
        static string AssertOpensOnlyAfterTheRightAnswer(string command)
        {
            // Standard output is redirected only on first use; later calls, including ones from
            // other tests, reuse the same writer.
            if (console == null) Console.SetOut(console = new StringWriter());
            // Clearing first means only the opens caused by this command are counted.
            Host.OpenedUrls.Clear();
            Play.Do(command);
            Assert.Empty(Host.OpenedUrls);
            Gate(false);
            Assert.Empty(Host.OpenedUrls);
            // The command is run again because the wrong answer ended the first gate.
            Play.Do(command);
            Gate(true);
            return Assert.Single(Host.OpenedUrls);
        }

        [Fact]
        public void GatedLinksOpenOnlyAfterTheRightAnswer()
        {
            Isolated.Run(() =>
            {
                Play.Boot("_GameLoaderScene");
                Settings.playerName = "Tester";
                Play.Wait(2);
                Play.Do("call " + PC + " ShowSettingsPopup");
                // The privacy link must open exactly the address held under privacy_policy_url in
                // the English locale.
                Assert.Equal(Locale("en", "privacy_policy_url"), AssertOpensOnlyAfterTheRightAnswer("call " + P + "Settings PrivacyPolicy"));
                Play.Do("call " + P + "Settings Close", "call " + PC + " ShowFamilyFriendlyPopup moral_sc_01_TM");
                AssertOpensOnlyAfterTheRightAnswer("call " + P + "FamilyFriendly FamilyFriendly");
                Play.Do("call " + PC + " ShowTabletView");
                AssertOpensOnlyAfterTheRightAnswer("call " + P + "Tablet FamilyFriendlyClick");
                Assert.Empty(Host.Exceptions);
            });
        }

        // ---- 28: hardware back ----

        [Fact]
        public void BackClosesTheTopPopupThenZoomsTheMapOutThenAsksToExit()
        {
            Isolated.Run(() =>
            {
                Play.Boot("_GameLoaderScene");
                Settings.playerName = "Tester";
                Play.Wait(2);
                Play.Do("tap MainUI/Map/House", "call " + PC + " ShowSettingsPopup");
                Play.Wait(1);
                Assert.True(MenuMapController.instance.isZoomed && Shown(P + "Settings"));
                // The first back closes Settings but leaves the map zoomed; the second zooms out
                // without asking to exit.
                Play.Do("back");
                Assert.True(MenuMapController.instance.isZoomed);
                Assert.False(Shown(P + "Settings"));
                Play.Do("back");
                Assert.False(MenuMapController.instance.isZoomed);
                Assert.False(Shown(P + "Exit"));
                // Only the third back opens the Exit popup, and back on that popup closes it
                // without quitting.
                Play.Do("back");
                Assert.True(Shown(P + "Exit"));
                Play.Do("back");
                Assert.False(Shown(P + "Exit"));
                Assert.False(Host.QuitRequested);
                Assert.Empty(Host.Exceptions);
            });
        }

        // ---- 29: tablet ----

        [Fact]
        public void TheTabletShowsTheCaseItsStepAndTheQuestionedSuspects()
        {
            Isolated.Run(() =>
            {
                Play.Boot("_GameLoaderScene");
                Settings.playerName = "Tester";
                PlayerPrefs.SetInt("scenario.sc_01_TM.progress", 11);   // of 14 steps: accuse krzys
                // Adds two characters whose fields differ; the assertion below expects only burek
                // in the questioned-suspects list.
                SCCharacterList.AddIfNotPresent("sc_01_TM", SCCharacter.Deserialize("krzys|Krzyś|sc01_krzys|1|0|0|0|krzys"));
                SCCharacterList.AddIfNotPresent("sc_01_TM", SCCharacter.Deserialize("burek|Burek|sc01_burek|0|1|0|0|burek"));
                Play.Wait(2);
                Play.Do("call MainUI/Map/House/sc_01_TM ShowLocations");
                Play.Wait(3);
                PopupController.ShowSettingsPopup();                    // asked for in the frame the tablet is
                Play.Do("call LabUI/BottomBar ShowTablet");
                Play.Wait(1);
                // After both requests, Settings is still shown and only one PopupController
                // exists.
                Assert.True(Shown(P + "Settings") && UnityEngine.Object.FindObjectsOfType<PopupController>().Length == 1);
                const string T = P + "Tablet/";
                Assert.Equal("#1 " + ScenarioController.GetScenarioName("sc_01_TM"), Play.Find<Text>(T + "CaseName").text);
                Assert.Equal(Locale("en", "top_location_House"), Play.Find<Text>(T + "Building").text);
                // 11 of 14 steps gives a fill of about 0.786, compared to three decimal places.
                Assert.Equal(11f / 14, Play.Find<Image>(T + "Progress/Fill").fillAmount, 3);
                Assert.Equal(Locale("en", "action_indicate_culprit"), Play.Find<Text>(T + "CurrentStep/Text").text);
                Assert.True(Play.Find<Image>(T + "CurrentStep/Accuse").enabled);
                Assert.Equal("burek", Play.Find<Image>(T + "Suspects/Suspect").sprite.name);
                Assert.False(Shown("LabUI/LabMenu/SuspectsPage"));
                // The step button closes the tablet and opens the lab's SuspectsPage for the
                // accusation.
                Play.Do("call " + T + "CurrentStep ButtonClick");
                Assert.False(Shown(P + "Tablet"));
                Assert.True(Shown("LabUI/LabMenu/SuspectsPage"));
                Assert.Empty(Host.Exceptions);
            });
        }

        // ---- 30: analytics and sound ----

        [Fact]
        public void ScreensAreLoggedAndSoundsPlayOnTheirEventsUnlessMuted()
        {
            Isolated.Run(() =>
            {
                var log = new StringWriter();
                Play.Boot("_GameLoaderScene");
                // The error log is captured only after the boot.
                Console.SetError(log);
                Settings.playerName = "Tester";
                PlayerPrefs.SetInt("scenario.sc_01_TM.progress", 6);
                Play.Wait(2);
                var audio = AudioManager.instance;
                Play.Do("call " + PC + " ShowSettingsPopup", "press " + P + "Settings/SoundOff", "wait 1", "press " + P + "Settings/SoundOff");
                // The first press is heard; the second, with the sound off, is not.
                Assert.Equal(2, audio.buttonClickSource.timesPlayed);
                Assert.Single(Regex.Matches(log.ToString(), "plays ButtonClick"));
                Assert.True(audio.buttonClickSource.mute && audio.hoObjectFoundSource.mute && !audio.bgSource.mute);
                Play.Do("call " + P + "Settings Sound true", "call " + P + "Settings Music false");
                Assert.True(audio.bgSource.mute && !audio.buttonClickSource.mute);
                Play.Do("call " + P + "Settings Close", "call MainUI/Map/House/sc_01_TM ShowLocations");
                Play.Wait(3);
                // Opening the case logs the Map screen and then the CleanMinigame screen.
                Assert.Contains("[GA] screen: Map", log.ToString());
                Assert.Contains("[GA] screen: CleanMinigame", log.ToString());
                Play.Do("call " + P + "CleanPlay ClickHandler", "scratch 240 135 1680 135", "scratch 1680 405 240 405",
                    "scratch 240 675 1680 675", "scratch 1680 945 240 945");
                Play.Wait(1);
                // Completing the scratch plays the completion sound once and the hint sound not at
                // all.
                Assert.Equal((1, 0), (audio.minigameCompletedSource.timesPlayed, audio.hoHintSource.timesPlayed));
                Assert.Empty(Host.Exceptions);
            });
        }

        // ---- 31: debug case selector ----

        [Fact]
        public void TheDebugSelectorStartsCasesAndRoomsAddsGoodsUnlocksACaseAndClearsPrefs()
        {
            Isolated.Run(() =>
            {
                Play.Boot("__ScenarioSelector");
                Settings.playerName = "Tester";
                const string D = "call __ScenarioSelector/DebugGameLoader ";
                Play.Do(D + "AddMoney", D + "AddStars", D + "AddCombo", D + "AddBonusHint", D + "AddEnergyBox");
                // AddMoney and AddStars give 100000 coins and 666 stars, and each item add gives
                // 10.
                Assert.Equal((100000, 666), (Player.money, Player.stars));
                Assert.Equal(new[] { 10, 10, 10 }, new[] { "full_combo", "bonus_hint", "energy_box" }.Select(Player.inventory.Get));
                // ClearPrefs empties the stored name and requests a quit.
                Play.Do(D + "ClearPrefs");
                Assert.Equal("", Settings.playerName);
                Assert.True(Host.QuitRequested);
            });
            // Each part boots the selector in its own Isolated.Run, so the earlier ClearPrefs and
            // quit request do not carry over.
            Isolated.Run(() =>
            {
                Play.Boot("__ScenarioSelector");
                Play.Do("call __ScenarioSelector/DebugGameLoader StartScenario sc_01_TM");
                Play.Wait(2);
                // Starting a case unloads the selector and loads LabUI with that case current.
                Assert.True(SceneManager.GetSceneByName("LabUI").isLoaded && !SceneManager.GetSceneByName("__ScenarioSelector").isLoaded);
                Assert.Equal("sc_01_TM", ScenarioController.GetCurrentScenarioId());
                Assert.Empty(Host.Exceptions);
            });
            Isolated.Run(() =>
            {
                Play.Boot("__ScenarioSelector");
                const string D = "__ScenarioSelector/DebugGameLoader";
                Play.Do("call " + D + " LoadDebug", "wait 1");           // the selector again: its music once
                Assert.Single(UnityEngine.Object.FindObjectsOfType<AudioManager>());
                // Types 2 into ScenarioNumber and passes that field's path to UnlokGivenScenario,
                // which leaves lastUnlockedScenario at 2.
                Play.Do("type " + D + "/SelectorButtons/ScenarioNumber 2", "call " + D + " UnlokGivenScenario " + D + "/SelectorButtons/ScenarioNumber");
                Play.Do("call " + D + " PlayHO pokoj_krzysia");
                Play.Wait(2);
                // Playing the named room starts the hidden-object game within two seconds.
                Assert.True(HOGame.running);
                Assert.Empty(Host.Exceptions);
                Assert.Equal(2, ScenarioListManager.lastUnlockedScenario);
            });
        }
    }
}
