/*
 * Drives the game through Play's scripted commands inside Isolated.Run to check the menu side:
 * first-run setup, the map, the daily reward, the chapter end, the coin and skin shops,
 * achievements, levels, energy and settings. Most tests call Boot, which stores a player name so
 * the setup popup stays away. They then seed static state such as the unlocked case or the clock,
 * advance frames with Play.Wait or Play.Until, and assert on visible paths, texts and player
 * values. ServerAnswer posts an address straight to the backend so its answer can be compared with
 * the id the game stored. Every test ends by asserting that Host recorded no exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Jobs 2-5 and 17-22: first-run setup, map, daily reward, chapter end, shop, skins,
    /// achievements, level and top bars, energy, settings.</summary>
    public class MenuJobTests
    {
        /// <summary>
        /// P prefixes the popup paths and Bar the main top bar; both end in a slash so a child name
        /// can be appended directly.
        /// </summary>
        const string P = "PopupScene/PopupController/", Bar = "MainUI/MainCanvas/TopBar/";

        /// <summary>Boots the loader with a name saved (no setup popup); seed state, then run frames.</summary>
        static void Boot()
        {
            // The name is stored after the boot call but before the caller advances any frame,
            // which is the order the summary relies on to keep the setup popup away.
            Play.Boot("_GameLoaderScene");
            Settings.playerName = "Ann";
        }

        /// <summary>
        /// Reads Play.Shown as newline-separated lines whose first field, up to a double space, is
        /// a path, and needs an exact match, so a parent path does not count as shown because of
        /// its children's lines.
        /// </summary>
        static bool Shows(string path) { return Play.Shown().Split('\n').Any(l => l.Split("  ")[0] == path); }
        static string Text(string path) { return Play.Find<Text>(path).text; }
        /// <summary>
        /// A new Guid in "N" form gives 32 hex digits, so each call yields an address the server
        /// has not seen before this test sends it.
        /// </summary>
        static string Mail() { return Guid.NewGuid().ToString("N") + "@example.org"; }

        /// <summary>What the server answers for an address: a known one gets its user id again.</summary>
        static string ServerAnswer(string email)
        {
            // Posts the address form-encoded to the game's own endpoint and blocks on Result for
            // the raw body, which the tests compare with a JSON id built from Settings.userId.
            using (var c = new HttpClient())
                return c.PostAsync(APIClient.baseURL + APIClient.saveEmailURI, new FormUrlEncodedContent(new Dictionary<string, string> { { "email", email } }))
                    .Result.Content.ReadAsStringAsync().Result;
        }

        [Fact]
        public void FirstRunSetupBlinksForAnEmptyNameThenSavesNameAndEmailAndKeepsTheServersUserId()
        {
            Isolated.Run(() =>
            {
                // Starts without Boot, so no name is stored and the setup popup opens.
                Play.StartGame();
                var placeholder = Play.Find<Text>(P + "StartSetupPopup/NameField/Placeholder");
                var color = placeholder.color;
                // Saving with the name field empty must change the placeholder colour; after one
                // second the colour is back and the popup is still open, so the empty name was
                // refused.
                Play.Do("call " + P + "StartSetupPopup SaveAndClose");
                Assert.NotEqual(color, placeholder.color);
                Play.Wait(1);
                Assert.Equal(color, placeholder.color);
                Assert.True(Shows(P + "StartSetupPopup"));

                Play.Wait(10);                                           // past the start's e-mail send (see APIClient)
                var mail = Mail();
                // Types both fields and saves in one Do call; the popup closing and both settings
                // holding the typed values show that the save took effect.
                Play.Do("type " + P + "StartSetupPopup/NameField Ann", "type " + P + "StartSetupPopup/EmailField " + mail, "call " + P + "StartSetupPopup SaveAndClose");
                Assert.False(Shows(P + "StartSetupPopup"));
                Assert.Equal(("Ann", mail), (Settings.playerName, Settings.email));
                // userId stays -1 until the server's answer to the save arrives, so the test waits
                // on it before comparing.
                Play.Until(() => Settings.userId != -1);
                // Sending the same address again must return the id the game stored, which shows
                // the server already links the address to that user.
                Assert.Equal("{\"id\":" + Settings.userId + "}", ServerAnswer(mail));
                Assert.Empty(Host.Exceptions);
            });
        }

        [Fact]
        public void TheMapZoomsShowsLockedTargetAndCompletedCasesOpensTheirBoxesAndTakesYouToTheLocations()
        {
            Isolated.Run(() =>
            {
                Boot();
                ScenarioListManager.lastUnlockedScenario = 1;            // case 1 done, case 2 at school current
                Play.Wait(2);
                // The menu map's camera is read directly so that the zoom can be checked by
                // position and orthographic size.
                var cam = MenuMapController.instance.GetComponent<Camera>();
                Assert.True(Shows("MainUI/Map/School/Target"));
                Play.Do("back", "tap MainUI/Map/House", "wait 0.5");     // back closes the chapter end
                // Half a second after tapping House, the camera sits at (400, 650) with size 200.
                Assert.Equal((400f, 650f, 200f), (cam.transform.position.x, cam.transform.position.y, cam.orthographicSize));
                // With lastUnlockedScenario at 1, case 1 carries the Completed marker, case 2 the
                // Target and case 3 the Lock.
                Assert.True(Play.Find<Renderer>("MainUI/Map/House/sc_01_TM/Completed").enabled);
                Assert.True(Shows("MainUI/Map/School/sc_02_DS/Target") && Shows("MainUI/Map/Park/sc_03_LO/Lock"));

                // Tapping a finished case shows AlreadyCleared, and tapping a locked one still
                // opens its play box, but with the Locked overlay.
                Play.Do("tap MainUI/Map/House/sc_01_TM", "tap MainUI/Map/Park/sc_03_LO");
                Assert.True(Shows("MainUI/MainCanvas/AlreadyCleared") && Shows("MainUI/MainCanvas/PlayBoxes/sc_03_LO/Locked"));
                Play.Do("press MainUI/MainCanvas/PlayBoxes/sc_03_LO/Play", "wait 3");   // a locked case's Play stays shut
                // LabUI still not loaded three seconds after pressing Play shows that the locked
                // box started nothing.
                Assert.True(Shows("MainUI/MainCanvas/PlayBoxes/sc_03_LO") && !UnityEngine.SceneManagement.SceneManager.GetSceneByName("LabUI").isLoaded);
                Play.Do("back", "tap MainUI/Map/School/sc_02_DS");
                // The box title must equal the scenario-name lookup, so it follows the current
                // language.
                Assert.Equal(ScenarioController.GetScenarioName("sc_02_DS"), Text("MainUI/MainCanvas/PlayBoxes/sc_02_DS/CaseName"));
                Assert.False(Shows("MainUI/MainCanvas/PlayBoxes/sc_02_DS/Locked"));
                Play.Do("back", "back", "wait 0.5");                     // closes the box, then zooms out
                Assert.False(Shows("MainUI/MainCanvas/PlayBoxes/sc_02_DS") || MenuMapController.instance.isZoomed);
                // After zooming out, the camera is back at baseCameraSize.
                Assert.Equal(MenuMapController.instance.baseCameraSize, cam.orthographicSize);

                Play.Do("call MainUI/Map/School/sc_02_DS ShowLocations", "wait 3");
                var rooms = ScenarioListManager.GetLocations("sc_02_DS");
                // Location pages are indexed from 0 in GetLocations order, and each preview sprite
                // is named after its room id.
                for (int i = 0; i < rooms.Count; i++)
                    Assert.Equal(rooms[i], Play.Find<Image>("LabUI/LabMenu/LocationListPage/Location" + i + "/Preview").sprite.name);
                Assert.Empty(Host.Exceptions);
            });
        }

        [Fact]
        public void ALoginADayAfterTheLastPaysTheNextOfFiveRewardsAndShowsItsDay()
        {
            Isolated.Run(() =>
            {
                Boot();
                // Logins two days and one day ago (the first only stores its day, the second pays
                // reward 0), then the clock is back to now for this start.
                Clock.At(DateTime.UtcNow.AddDays(-2));
                DailyRewardChecker.CheckReward();
                Clock.At(DateTime.UtcNow.AddDays(-1));
                // The payout for the login a day ago has index 0, the first of the five rewards.
                Assert.Equal(0, DailyRewardChecker.CheckReward().first);
                Clock.At(DateTime.UtcNow);
                Play.Wait(2);
                Assert.Equal(2000, Player.money);                        // reward 1 of DailyRewardChecker's five
                // Day labels count from 1, so reward index 1, paid at this start, marks Day2 done
                // and leaves Day3 open.
                Assert.True(Shows(P + "DailyReward/Day2/Done"));
                Assert.False(Shows(P + "DailyReward/Day3/Done"));
                Play.Do("call " + P + "DailyReward Close");
                Assert.False(Shows(P + "DailyReward"));
                Assert.Empty(Host.Exceptions);
            });
        }

        [Fact]
        public void MovingToACaseInAnotherBuildingShowsTheChaptersEndingText()
        {
            Isolated.Run(() =>
            {
                Boot();
                ScenarioListManager.lastUnlockedScenario = 1;            // case 2, at school, unlocked
                Clock.At(DateTime.UtcNow.AddDays(-1));                   // a login yesterday: a reward is due
                DailyRewardChecker.CheckReward();
                Clock.At(DateTime.UtcNow);
                Play.Wait(2);
                // The chapter end waits for the daily reward to close.
                Assert.True(Shows(P + "DailyReward") && !Shows(P + "ChapterEnd"));
                Play.Do("call " + P + "DailyReward Close");
                Play.Wait(0.5f);
                // The message names the chapter just finished (home) and the next building
                // (school), where case 2 lies.
                Assert.Equal("Every case at home is solved! Next stop: school.", Text(P + "ChapterEnd/Message"));
                Assert.Empty(Host.Exceptions);
            });
        }

        [Fact]
        public void CoinItemsAreBoughtTooFewCoinsLeadToTheCoinShopAndPacksPassTheGateToTheStoreWhichAnswersUnpaid()
        {
            Isolated.Run(() =>
            {
                Boot();
                // Exactly the two prices, so buying both leaves 0 coins and a third purchase
                // cannot be paid.
                Player.AddMoney(Shop.GetPrice("bonus_hint") + Shop.GetPrice("full_combo"));
                Play.Wait(2);
                var log = new StringWriter();
                // Store messages go to standard error; capturing it shows whether and when a
                // purchase reached the store.
                Console.SetError(log);
                Play.Do("call PopupScene/PopupController ShowShopStarsPopup", "call " + P + "StarsShop Buy bonus_hint", "call " + P + "StarsShop Buy full_combo");
                Assert.Equal((0, 1, 1), (Player.money, Player.inventory.Get("bonus_hint"), Player.inventory.Get("full_combo")));
                Assert.Equal(("0", "1", "1"), (Text("MainUI/MainCanvas/Coins"), Text("MainUI/MainCanvas/Items/bonus_hint"), Text("MainUI/MainCanvas/Items/full_combo")));
                // With no coins left, the count stays at 1 and the NotEnoughMoney popup's action
                // leads to MoneyShop.
                Play.Do("call " + P + "StarsShop Buy bonus_hint");
                Assert.Equal(1, Player.inventory.Get("bonus_hint"));
                Play.Do("call " + P + "NotEnoughMoney TakeAction");
                Assert.True(Shows(P + "MoneyShop"));

                // The gate question is printed to standard output, which is captured only around
                // the purchase; finally restores the console even if the call throws.
                var screen = Console.Out;
                var question = new StringWriter();
                Console.SetOut(question);
                try { Play.Do("call " + P + "MoneyShop Purchase 2"); }
                finally { Console.SetOut(screen); }
                // Nothing reaches the store while the gate is unanswered.
                Assert.DoesNotContain("Store:", log.ToString());
                // Answers with the product of the two printed factors, for example "what is 6 x
                // 7?" gives "gate 42".
                var m = Regex.Match(question.ToString(), @"what is (\d+) x (\d+)\?");
                Play.Do("gate " + int.Parse(m.Groups[1].Value) * int.Parse(m.Groups[2].Value));
                // Pack 2 is requested as coins_3, and the store's decline leaves the coins at 0.
                Assert.Contains("Store: purchase of coins_3 asked", log.ToString());
                Assert.Contains("coins_3: PaymentDeclined", log.ToString());
                Assert.Equal(0, Player.money);
                Assert.Empty(Host.Exceptions);
            });
        }

        [Fact]
        public void ASkinIsBoughtWithCoinsAndWornAndAnAwardedSkinCanBeWorn()
        {
            Isolated.Run(() =>
            {
                Boot();
                var skins = Player.GetSkinManager();
                // Skin 9's price plus one leaves exactly 1 coin after the purchase, which the next
                // assertion checks.
                Player.AddMoney(skins.GetSkin(9).price + 1);
                Play.Wait(2);
                Play.Do("call PopupScene/PopupController ShowShopSkinsPopup", "call " + P + "SkinsShop/Tiles/Skin9 BuyClickHandler", "call " + P + "BuySkinConfirm Buy");
                Assert.Equal(1, Player.money);
                Assert.Equal(skins.GetSkin(9).sprite, Play.Find<Image>("MainUI/MainCanvas/Avatar").sprite);
                Assert.True(Shows(P + "SkinsShop/Tiles/Skin9/Worn"));

                // The award grants skin 20 without coins; selecting it moves both the avatar and
                // the Worn mark from skin 9 to skin 20.
                Global.Award(new Reward(Reward.Type.Avatar, 20));
                Play.Do("call " + P + "SkinsShop/Tiles/Skin20 SelectClickHandler");
                Assert.Equal(skins.GetSkin(20).sprite, Play.Find<Image>("MainUI/MainCanvas/Avatar").sprite);
                Assert.True(Shows(P + "SkinsShop/Tiles/Skin20/Worn") && !Shows(P + "SkinsShop/Tiles/Skin9/Worn"));
                new PlayerSkinManager().AwardSkin(5);                    // after a restart, an award comes first
                // A fresh manager reads the stored state: skin 20 is still current and both skins
                // are owned, so the later award of 5 did not drop them.
                var restarted = new PlayerSkinManager();
                Assert.True(restarted.isCurrent(20) && restarted.IsSkinOwned(9) && restarted.IsSkinOwned(20));
                Assert.Empty(Host.Exceptions);
            });
        }

        [Fact]
        public void AClaimPaysAndShowsTheRewardAndTheBadgeCountsWhatIsClaimable()
        {
            Isolated.Run(() =>
            {
                Boot();
                // Meeting the required values of the current stars and coins achievements makes
                // two of them claimable, so the badge shows 2.
                var stars = Achievements.GetCurrentAchievement(Achievement.Type.EarnedStars);
                Player.AddStars(stars.requiredValue);
                Player.AddMoney(Achievements.GetCurrentAchievement(Achievement.Type.EarnedCoins).requiredValue);
                Play.Wait(2);
                const string badge = "MainUI/MainCanvas/BottomMenu/NewAchievementButton/Badge/Counter";
                Assert.Equal("2", Text(badge));
                // prize is the stars achievement's single money reward; Single fails the test
                // unless there is exactly one.
                int coins = Player.money, prize = stars.rewards.Single(r => r.type == Reward.Type.Money).amount;
                // Claim takes the achievement type as its integer value.
                Play.Do("call PopupScene/PopupController ShowAchievementsPopup", "call " + P + "Achievements Claim " + (int)Achievement.Type.EarnedStars, "wait 0.1");
                Assert.Equal(coins + prize, Player.money);
                Assert.Equal(prize.ToString(), Text(P + "AchievReward/Coins"));
                Play.Do("call " + P + "AchievReward Close");
                // Once one achievement is claimed, the badge counts the one still claimable.
                Assert.Equal("1", Text(badge));
                Assert.Empty(Host.Exceptions);
            });
        }

        [Fact]
        public void XpRaisesTheLevelWithItsPopupAndBonusesAndTheBarsShowLevelEnergyCoinsStarsNameAndItems()
        {
            Isolated.Run(() =>
            {
                Boot();
                Player.AddStars(7);
                Play.Wait(2);
                // xp adds each level's threshold to its running total: after the iteration with
                // level 2 it holds the XP that reaches level 3, which is added then, and after the
                // loop it holds the total for level 5.
                int xp = 0;
                for (int level = 0; level < 5; level++)
                {
                    xp += ExpMapper.expToNextLevel(xp);
                    if (level == 2) Player.AddXP(xp);                    // level 0 -> 3: the energy box bonus
                }
                Play.Wait(0.1f);
                // The bonus popup shows level 3, its money figure equals the coin total, and one
                // energy_box has been granted.
                Assert.Equal(("3", Player.money.ToString(), 1), (Text(P + "LevelUpBonus/Level"), Text(P + "LevelUpBonus/Money"), Player.inventory.Get("energy_box")));
                Play.Do("call " + P + "LevelUpBonus Close");
                // Sets exp halfway from level 5 to 6; for example, with a level 5 total of 1000
                // and 400 more to level 6 the target is 1200, and subtracting Player.exp turns
                // that target into the amount to add.
                Player.AddXP(xp + ExpMapper.expToNextLevel(xp) / 2 - Player.exp);
                Play.Wait(0.1f);                                         // level 5.5: a hint and an energy point more
                Assert.Equal("5", Text(P + "LevelUp/Level"));
                Assert.True(Shows(P + "LevelUp/BonusHint") && Shows(P + "LevelUp/MaxEnergy"));
                // After this level-up, the coins are twice the popup's money figure.
                Assert.Equal(2 * int.Parse(Text(P + "LevelUp/Money")), Player.money);
                Play.Do("call " + P + "LevelUp Close");

                var money = Player.money.ToString();
                Assert.Equal(("Level 5", money, "7"), (Text(Bar + "Level"), Text(Bar + "Money"), Text(Bar + "Stars")));
                Assert.Equal((money, "Ann", "1"), (Text("MainUI/MainCanvas/Coins"), Text("MainUI/MainCanvas/Nick"), Text("MainUI/MainCanvas/Items/energy_box")));
                Play.Do("call MainUI/Map/House/sc_01_TM ShowLocations", "wait 3");
                var lab = "LabUI/TopBar/";
                // The lab bar's fill, rounded to three places, is 0.5 because exp sits halfway,
                // and the energy reads full as map(5)/map(5).
                Assert.Equal(("Level 5", 0.5f, EnergyMapper.map(5) + "/" + EnergyMapper.map(5), money, "7"),
                    (Text(lab + "Level"), (float)Math.Round(Play.Find<Image>(lab + "LevelBar").fillAmount, 3), Text(lab + "Energy"), Text(lab + "Coins"), Text(lab + "Stars")));
                Assert.Empty(Host.Exceptions);
            });
        }

        [Fact]
        public void EnergyIsSpentComesBackAPointEveryTenMinutesWithTheTimerCountingDownAndAnEnergyBoxRefillsIt()
        {
            Isolated.Run(() =>
            {
                Boot();
                Clock.At(DateTime.UtcNow.AddYears(1));                   // until the server's clock answers
                // Waits until the game's UTC is back within a day of real time, which shows the
                // server time has replaced the shifted clock.
                Play.Until(() => DateTimeHelper.GetUtc() < DateTime.UtcNow.AddDays(1));
                Play.Wait(2);
                // A fixed instant twelve hours into Clock.Day, from which each later step is
                // measured.
                var t0 = Clock.Day.AddHours(12);
                Clock.At(t0);
                int max = Player.energyController.maxEnergy;
                // Spending exactly max succeeds and leaves nothing, so even one more point is
                // refused.
                Assert.True(Player.energyController.TryUseEnergy(max));
                Assert.False(Player.energyController.TryUseEnergy(1));
                Clock.At(t0.AddSeconds(0.5));                            // half a second on, as the clock runs
                Play.Wait(1.1f);
                // One point comes back every ten minutes: half a second after t0 there are 599.5 s
                // left, shown as 09:59.
                Assert.Equal(("0/" + max, "09:59"), (Text(Bar + "Energy"), Text(Bar + "EnergyTimer")));
                Clock.At(t0.AddSeconds(270.5));
                Play.Wait(1.1f);
                // 600 - 270.5 = 329.5 s left, shown as 05:29.
                Assert.Equal(("0/" + max, "05:29"), (Text(Bar + "Energy"), Text(Bar + "EnergyTimer")));
                Clock.At(t0.AddMinutes(20).AddSeconds(1));
                Play.Wait(1.1f);
                // 20 min 1 s holds two whole ten-minute periods, so two points are back.
                Assert.Equal("2/" + max, Text(Bar + "Energy"));

                Player.inventory.Add("energy_box", 1);
                Play.Do("call PopupScene/PopupController ShowShopStarsPopup", "call " + P + "StarsShop Use energy_box");
                // Using the box fills the energy to max and uses up the one box.
                Assert.Equal((max + "/" + max, 0), (Text(Bar + "Energy"), Player.inventory.Get("energy_box")));
                Assert.Empty(Host.Exceptions);
            });
        }

        [Fact]
        public void SettingsChangeTheLanguageOfTextsAndCasesMuteMusicAndSoundAndSendAChangedEmail()
        {
            Isolated.Run(() =>
            {
                Boot();
                var log = new StringWriter();
                Console.SetError(log);
                Settings.email = Mail();
                // Waiting for userId makes sure the start's registration finished before the
                // address is changed.
                Play.Until(() => Settings.userId != -1);
                Play.Wait(2);
                Play.Do("call PopupScene/PopupController ShowSettingsPopup");
                // Each row holds a language code, then the expected settings title, the level-0
                // label and case 1's name; English comes last, so the later steps run in English.
                foreach (var l in new[] { new[] { "pl", "Sprawy detektywa", "Poziom 0", "Zaginiony miś" },
                    new[] { "ko", "탐정 사건 파일", "레벨 0", "사라진 곰인형" }, new[] { "en", "Detective Cases", "Level 0", "The Missing Teddy" } })
                {
                    Play.Do("call " + P + "Settings Language " + l[0]);
                    Assert.Equal(l.Skip(1), new[] { Text(P + "Settings/Title"), Text(Bar + "Level"), ScenarioController.GetScenarioName("sc_01_TM") });
                    // The marker name is the code with its first letter capitalised: pl gives
                    // CurrentPl and ko gives CurrentKo.
                    Assert.True(Shows(P + "Settings/Current" + char.ToUpper(l[0][0]) + l[0][1]));
                }
                var audio = AudioManager.instance;
                // Music mutes only the background source, while Sound mutes the click and the
                // object-found sources.
                Play.Do("call " + P + "Settings Music false");
                Assert.True(audio.bgSource.mute && !audio.buttonClickSource.mute);
                Play.Do("call " + P + "Settings Sound false");
                Assert.True(audio.buttonClickSource.mute && audio.hoObjectFoundSource.mute);

                // Waits ten seconds, as the first test does, before sending another e-mail.
                Play.Wait(10);
                var mail = Mail();
                Play.Do("call " + P + "Settings ChangeName", "wait 0.1", "type " + P + "StartSetupPopup/EmailField " + mail, "call " + P + "StartSetupPopup SaveAndClose");
                // Two "save email response" lines are expected in the error log: one for the
                // start's send and one for this change.
                Play.Until(() => Regex.Matches(log.ToString(), "save email response").Count == 2);
                Assert.Equal("{\"id\":" + Settings.userId + "}", ServerAnswer(mail));

                WWW failed = null;                                       // a user the server does not know
                SimpleWWWClient.onError += w => failed = w;
                // With an id the server does not have, the change request fails and onError
                // reports an error starting with 404.
                Settings.userId = 999999;
                Play.Do("wait 10", "call " + P + "Settings ChangeName", "wait 0.1", "type " + P + "StartSetupPopup/EmailField " + Mail(), "call " + P + "StartSetupPopup SaveAndClose");
                Play.Until(() => failed != null);
                Assert.StartsWith("404", failed.error);
                Assert.Empty(Host.Exceptions);
            });
        }
    }
}
