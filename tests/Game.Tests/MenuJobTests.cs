using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using MIVEFEN.F260.i18n;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Jobs 2-5 and 17-22: setup, map, daily reward, chapter end, shop, skins,
    /// achievements, level and top bar, energy, settings.</summary>
    public class MenuJobTests
    {
        const string P = "PopupScene/PopupController/";

        static bool Shows(string path) { return Play.Shown().Split('\n').Any(l => l.Split("  ")[0] == path); }
        static string Text(string path) { return Play.Find<Text>(path).text; }

        /// <summary>The id the server keeps for an address (a known address gets its id again).</summary>
        static string ServerId(string email)
        {
            using (var c = new HttpClient())
                return c.PostAsync(APIClient.baseURL + APIClient.saveEmailURI, new FormUrlEncodedContent(new Dictionary<string, string> { { "email", email } }))
                    .Result.Content.ReadAsStringAsync().Result;
        }

        static string Mail() { return Guid.NewGuid().ToString("N") + "@example.org"; }

        [Fact]
        public void FirstRunSetupKeepsThePopupForAnEmptyNameThenSavesNameAndEmailAndKeepsTheServersUserId()
        {
            Isolated.Run(() =>
            {
                Play.StartGame();
                var placeholder = Play.Find<Text>(P + "StartSetupPopup/NameField/Placeholder");
                var color = placeholder.color;
                Play.Do("call " + P + "StartSetupPopup SaveAndClose");
                Assert.NotEqual(color, placeholder.color);
                Play.Wait(1);
                Assert.Equal(color, placeholder.color);
                Assert.True(Shows(P + "StartSetupPopup"));
                Assert.Equal("", Settings.playerName);

                Play.Wait(10);
                var mail = Mail();
                Play.Do("type " + P + "StartSetupPopup/NameField Ann", "type " + P + "StartSetupPopup/EmailField " + mail,
                    "call " + P + "StartSetupPopup SaveAndClose");
                Assert.False(Shows(P + "StartSetupPopup"));
                Assert.Equal(("Ann", mail), (Settings.playerName, Settings.email));
                Play.Until(() => Settings.userId != -1);
                Assert.Equal("{\"id\":" + Settings.userId + "}", ServerId(mail));
                Assert.Empty(Host.Exceptions);
            });
        }
            [Fact]
        public void TheMapZoomsInAndOutShowsLockedTargetAndCompletedCasesOpensTheirBoxesAndTheLabLocations()
        {
            Isolated.Run(() =>
            {
                Play.Boot("_GameLoaderScene");
                Settings.playerName = "Ann";
                ScenarioListManager.lastUnlockedScenario = 0;            // case 1 done, case 2 (School) current
                Play.Wait(2);
                var map = MenuMapController.instance;
                var cam = map.GetComponent<Camera>();
                Assert.True(Shows("MainUI/Map/School/Target"));
                Play.Do("back", "tap MainUI/Map/House");               // back closes the chapter end
                Play.Wait(0.5f);
                Assert.True(map.isZoomed);
                Assert.Equal((400f, 650f, 200f), (cam.transform.position.x, cam.transform.position.y, cam.orthographicSize));
                Assert.True(Play.Find<Renderer>("MainUI/Map/House/sc_01_TM/Completed").enabled);
                Assert.True(Shows("MainUI/Map/School/sc_02_DS/Target"));
                Assert.True(Shows("MainUI/Map/Park/sc_03_LO/Lock"));

                Play.Do("tap MainUI/Map/House/sc_01_TM");
                Assert.True(Shows("MainUI/MainCanvas/AlreadyCleared"));
                Play.Do("tap MainUI/Map/Park/sc_03_LO");
                Assert.True(Shows("MainUI/MainCanvas/PlayBoxes/sc_03_LO/Locked"));
                Play.Do("back", "tap MainUI/Map/School/sc_02_DS");
                Assert.Equal(ScenarioController.GetScenarioName("sc_02_DS"), Text("MainUI/MainCanvas/PlayBoxes/sc_02_DS/CaseName"));
                Assert.False(Shows("MainUI/MainCanvas/PlayBoxes/sc_02_DS/Locked"));
                Play.Do("back");
                Assert.False(Shows("MainUI/MainCanvas/PlayBoxes/sc_02_DS"));
                Play.Do("back");
                Play.Wait(0.5f);
                Assert.False(map.isZoomed);
                Assert.Equal(map.baseCameraSize, cam.orthographicSize);

                Play.Do("call MainUI/Map/School/sc_02_DS ShowLocations");
                Play.Wait(3);
                var rooms = ScenarioListManager.GetLocations("sc_02_DS");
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
                Play.Boot("_GameLoaderScene");
                Settings.playerName = "Ann";
                // Two earlier logins, two days and one day ago: the first stores the day, the
                // second pays reward 0. The clock is set back to now before the map starts.
                Clock.At(DateTime.UtcNow.AddDays(-2));
                DailyRewardChecker.CheckReward();
                Clock.At(DateTime.UtcNow.AddDays(-1));
                Assert.Equal(0, DailyRewardChecker.CheckReward().first);
                Clock.At(DateTime.UtcNow);
                Play.Wait(2);
                Assert.Equal(2000, Player.money);                        // the second reward: 2000 coins
                Assert.True(Shows(P + "DailyReward"));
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
                Play.Boot("_GameLoaderScene");
                Settings.playerName = "Ann";
                ScenarioListManager.lastUnlockedScenario = 0;            // case 2, at school, unlocked
                Play.Wait(2);
                Assert.Equal("Every case at home is solved! Next stop: school.", Text(P + "ChapterEnd/Message"));
                Play.Do("call " + P + "ChapterEnd ClickHandler");
                Assert.False(Shows(P + "ChapterEnd"));
                Assert.Empty(Host.Exceptions);
            });
        }
            [Fact]
        public void CoinItemsAreBoughtTooFewCoinsLeadToTheCoinShopAndPacksPassTheGateToTheStoreWhichAnswersUnpaid()
        {
            Isolated.Run(() =>
            {
                Play.Boot("_GameLoaderScene");
                Settings.playerName = "Ann";
                Player.AddMoney(Shop.GetPrice("bonus_hint") + Shop.GetPrice("full_combo"));
                Play.Wait(2);
                var log = new StringWriter();
                Console.SetError(log);
                Play.Do("call PopupScene/PopupController ShowShopStarsPopup");
                Play.Do("call " + P + "StarsShop Buy bonus_hint", "call " + P + "StarsShop Buy full_combo");
                Assert.Equal((0, 1, 1), (Player.money, Player.inventory.Get("bonus_hint"), Player.inventory.Get("full_combo")));
                Assert.Equal(("0", "1", "1"), (Text("MainUI/MainCanvas/Coins"), Text("MainUI/MainCanvas/Items/bonus_hint"), Text("MainUI/MainCanvas/Items/full_combo")));

                Play.Do("call " + P + "StarsShop Buy bonus_hint");
                Assert.Equal(1, Player.inventory.Get("bonus_hint"));
                Assert.True(Shows(P + "NotEnoughMoney"));
                Play.Do("call " + P + "NotEnoughMoney TakeAction");
                Assert.True(Shows(P + "MoneyShop"));

                var screen = Console.Out;
                var question = new StringWriter();
                Console.SetOut(question);
                try { Play.Do("call " + P + "MoneyShop Purchase 2"); }
                finally { Console.SetOut(screen); }
                Assert.DoesNotContain("Store:", log.ToString());
                var m = Regex.Match(question.ToString(), @"what is (\d+) x (\d+)\?");
                Play.Do("gate " + int.Parse(m.Groups[1].Value) * int.Parse(m.Groups[2].Value));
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
                Play.Boot("_GameLoaderScene");
                Settings.playerName = "Ann";
                var skins = Player.GetSkinManager();
                Player.AddMoney(skins.GetSkin(9).price + 1);
                Play.Wait(2);
                Play.Do("call PopupScene/PopupController ShowShopSkinsPopup");
                Play.Do("call " + P + "SkinsShop/Tiles/Skin9 BuyClickHandler", "call " + P + "BuySkinConfirm Buy");
                Assert.Equal(1, Player.money);
                Assert.Equal(skins.GetSkin(9).sprite, Play.Find<Image>("MainUI/MainCanvas/Avatar").sprite);
                Assert.True(Shows(P + "SkinsShop/Tiles/Skin9/Worn"));

                Global.Award(new Reward(Reward.Type.Avatar, 20));
                Play.Do("call " + P + "SkinsShop/Tiles/Skin20 SelectClickHandler");
                Assert.Equal(skins.GetSkin(20).sprite, Play.Find<Image>("MainUI/MainCanvas/Avatar").sprite);
                Assert.True(Shows(P + "SkinsShop/Tiles/Skin20/Worn"));
                Assert.False(Shows(P + "SkinsShop/Tiles/Skin9/Worn"));
                Assert.True(skins.IsSkinOwned(9));
                Assert.Empty(Host.Exceptions);
            });
        }

        [Fact]
        public void AClaimPaysAndShowsTheRewardAndTheBadgeCountsWhatIsClaimable()
        {
            Isolated.Run(() =>
            {
                Play.Boot("_GameLoaderScene");
                Settings.playerName = "Ann";
                var stars = Achievements.GetCurrentAchievement(Achievement.Type.EarnedStars);
                Player.AddStars(stars.requiredValue);
                Player.AddMoney(Achievements.GetCurrentAchievement(Achievement.Type.EarnedCoins).requiredValue);
                Play.Wait(2);
                const string badge = "MainUI/MainCanvas/BottomMenu/NewAchievementButton/Badge/Counter";
                Assert.Equal("2", Text(badge));
                int coins = Player.money, prize = stars.rewards.Single(r => r.type == Reward.Type.Money).amount;
                Play.Do("call PopupScene/PopupController ShowAchievementsPopup");
                Play.Do("call " + P + "Achievements Claim " + (int)Achievement.Type.EarnedStars);
                Play.Wait(0.1f);
                Assert.Equal(coins + prize, Player.money);
                Assert.Equal(prize.ToString(), Text(P + "AchievReward/Coins"));
                Play.Do("call " + P + "AchievReward Close");
                Assert.Equal("1", Text(badge));
                Assert.Empty(Host.Exceptions);
            });
        }
            [Fact]
        public void XpRaisesTheLevelWithItsPopupAndBonusesAndTheBarsShowLevelEnergyCoinsStarsNameAndItems()
        {
            Isolated.Run(() =>
            {
                Play.Boot("_GameLoaderScene");
                Settings.playerName = "Ann";
                Player.AddStars(7);
                Play.Wait(2);
                int xp = 0;
                for (int level = 0; level < 5; level++)
                {
                    xp += ExpMapper.expToNextLevel(xp);
                    if (level == 2) Player.AddXP(xp);                    // level 0 -> 3: the energy box bonus
                }
                Play.Wait(0.1f);
                Assert.Equal("3", Text(P + "LevelUpBonus/Level"));
                Assert.Equal(Player.money.ToString(), Text(P + "LevelUpBonus/Money"));
                Assert.Equal(1, Player.inventory.Get("energy_box"));
                Play.Do("call " + P + "LevelUpBonus Close");
                Player.AddXP(xp + ExpMapper.expToNextLevel(xp) / 2 - Player.exp);
                Play.Wait(0.1f);                                         // level 5.5: one more hint and energy point
                Assert.Equal("5", Text(P + "LevelUp/Level"));
                Assert.True(Shows(P + "LevelUp/BonusHint") && Shows(P + "LevelUp/MaxEnergy"));
                Assert.Equal(2 * int.Parse(Text(P + "LevelUp/Money")), Player.money);
                Play.Do("call " + P + "LevelUp Close");

                const string map = "MainUI/MainCanvas/";
                Assert.Equal(("Level 5", Player.money.ToString(), "7"), (Text(map + "TopBar/Level"), Text(map + "TopBar/Money"), Text(map + "TopBar/Stars")));
                Assert.Equal((Player.money.ToString(), "Ann", "1"), (Text(map + "Coins"), Text(map + "Nick"), Text(map + "Items/energy_box")));

                // XP is earned in the lab's rooms, whose bar shows it in full.
                Play.Do("call MainUI/Map/House/sc_01_TM ShowLocations", "wait 3");
                Assert.Equal(("Level 5", 0.5f), (Text("LabUI/TopBar/Level"), (float)Math.Round(Play.Find<Image>("LabUI/TopBar/LevelBar").fillAmount, 3)));
                Assert.Equal((EnergyMapper.map(5) + "/" + EnergyMapper.map(5), Player.money.ToString(), "7"),
                    (Text("LabUI/TopBar/Energy"), Text("LabUI/TopBar/Coins"), Text("LabUI/TopBar/Stars")));
                Assert.Empty(Host.Exceptions);
            });
        }
    }
}
