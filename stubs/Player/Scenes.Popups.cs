// PopupScene: the PopupController and every popup it shows, each inactive until shown.
using System;
using System.Linq;
using MIVEFEN.F260.i18n;
using UnityEngine;
using UnityEngine.UI;

namespace GamePlayer
{
    public static partial class Scenes
    {
        static void PopupScene()
        {
            var suspects = new[] { "krzys", "burek", "martwiak", "mia", "leo", "kra" };
            var pc = Kit.Make<PopupController>("PopupController");
            T Popup<T>(string name) where T : Component { return Kit.Make<T>(name, pc, false); }
            T Play<T>(string name) where T : PlayPopup
            {
                var p = Popup<T>(name);
                Kit.Press("Play", p, p.ClickHandler);
                Kit.Press("Cancel", p, p.Cancel);
                return p;
            }
            ActionPopup Act(string name)
            {
                var p = Popup<ActionPopup>(name);
                Kit.Press("Ok", p, p.TakeAction);
                Kit.Press("Close", p, p.Close);
                return p;
            }
            pc.puzzlePlayPopup = Play<PlayPopup>("PuzzlePlay");
            pc.findMGPlayPopup = Play<PlayPopup>("FindPlay");
            pc.clearMGPlayPopup = Play<PlayPopup>("CleanPlay");
            pc.newEvidencePopup = Play<PlayPopup>("NewEvidence");
            pc.newEvidencePopup.image = Kit.Picture("Evidence", pc.newEvidencePopup);
            pc.minigameTryAgainPopup = Play<PlayPopup>("TryAgain");
            pc.showMapQuestion = Play<PlayPopup>("MapQuestion");
            var ho = Play<HOPlayPopup>("HOPlay");
            ho.full_combo = Kit.Press("FullCombo", ho, ho.FullComboStart);
            ho.comboButtonText = Kit.Label("Label", ho.full_combo);
            ho.hints = Kit.Press("Hints", ho, ho.BuyHint);
            pc.playPopup = ho;
            var chapter = Play<ChapterEndPopup>("ChapterEnd");
            chapter.message = Kit.Label("Message", chapter);
            pc.chapterEndPopup = chapter;

            var pause = pc.breakPopup = Popup<TakeABreakPopup>("TakeABreak");
            Kit.Press("Site", pause, pause.OpenSite);
            Kit.Press("Close", pause, pause.Close);

            pc.shopEnergy = ShopView(pc, "EnergyShop", "energy_", new[] { 3, 8, 12, 18, 40, 60, 80, 100, 120 });
            pc.shopMoney = ShopView(pc, "MoneyShop", "coins_", new[] { 10000, 25000, 40000, 80000, 180000, 240000, 300000, 400000, 600000 });
            var stars = pc.shopStars = ShopView(pc, "StarsShop", null, null);
            stars.item_ids = new[] { "bonus_hint", "full_combo", "energy_box" }.ToList();
            stars.item_descriptions = stars.item_ids.Select(_ => "1").ToList();
            stars.item_images = stars.item_ids.Select(_ => (Sprite)null).ToList();
            stars.buttons = stars.item_ids.Select(id =>
            {
                var b = Kit.Press(Camel(id), stars, () => { if (id == "energy_box") stars.Use(id); else stars.Buy(id); });
                return new ShopPopupView.ButtonView { id = id, button = b, amount = Kit.Label("Amount", b), placeholder = Kit.Picture("Image", b), price = id == "energy_box" ? null : Kit.Label("Price", b) };
            }).ToList();
            Kit.Press("BuyMoreMoney", stars, stars.BuyMoreMoney);
            var skins = pc.shopSkins = ShopView(pc, "SkinsShop", null, null);
            Kit.Press("ChangeName", skins, skins.ShowChangeNamePopup);
            var tiles = Kit.Obj("Tiles", skins).transform;
            for (int id = 0; id <= 20; id++) SkinTile("Skin" + id, tiles, id, true);

            var confirm = pc.shopBuyConfirm = Popup<YesNoPopup>("BuyConfirm");
            Kit.Press("Yes", confirm, confirm.Yes);
            Kit.Press("No", confirm, confirm.No);
            var skinConfirm = pc.shopBuySkinConfirm = Popup<BuySkinConfirmPopup>("BuySkinConfirm");
            skinConfirm.view = SkinTile("Skin", skinConfirm.transform, 0, false);
            skinConfirm.skinName = Kit.Label("SkinName", skinConfirm);
            Kit.Press("Buy", skinConfirm, skinConfirm.Buy);
            Kit.Press("Close", skinConfirm, skinConfirm.Close);

            pc.notEnoughStarsPopup = Act("NotEnoughStars");
            pc.notEnoughEnergyPopup = Act("NotEnoughEnergy");
            pc.notEnoughMoneyPopup = Act("NotEnoughMoney");
            pc.analysisReadyPopup = Act("AnalysisReady");
            pc.exitPopup = Act("Exit");
            pc.breakHOPopup = Act("BreakHO");

            var family = pc.familyFriendlyPopup = Popup<FamilyFriendlyPopup>("FamilyFriendly");
            Kit.Press("Site", family, family.FamilyFriendly);
            Kit.Press("Close", family, family.Close);

            var ach = pc.achievementsPopup = Popup<AchievementsPopupView>("Achievements");
            ach.achievViews = Enum.GetValues(typeof(Achievement.Type)).Cast<Achievement.Type>().Select(t =>
            {
                var row = Kit.Obj(t.ToString(), ach).transform;
                return new AchievementsPopupView.AchievViewMapping
                {
                    type = t,
                    progress = LoadingBar("Progress", row),
                    claimButton = Kit.Press("Claim", row, () => ach.Claim((int)t)).gameObject,
                    allDoneButton = Kit.Obj("AllDone", row, false),
                    descr = Kit.Label("Descr", row)
                };
            }).ToArray();
            Kit.Press("Close", ach, ach.Close);

            var settings = Popup<SettingsPopup>("Settings");
            pc.settingsPopup = settings.gameObject;
            Kit.Make<LocalizedText>("Title", settings).key = "app_name";
            var flags = settings.gameObject.AddComponent<LocalizedObject>();
            flags.objects = new[] { "en", "pl", "ko" }.Select(l =>
            {
                Kit.Press(Camel(l), settings, () => settings.Language(l));
                return new LocalizedObject.LOBJData { langCode = l, obj = Kit.Obj("Current" + Camel(l), settings, false) };
            }).ToList();
            Kit.Press("MusicOff", settings, () => settings.Music(false));
            Kit.Press("SoundOff", settings, () => settings.Sound(false));
            Kit.Press("ChangeName", settings, settings.ChangeName);
            Kit.Press("PrivacyPolicy", settings, settings.PrivacyPolicy);
            Kit.Press("Close", settings, settings.Close);

            var tablet = Popup<TabletView>("Tablet");
            pc.tabletView = tablet.gameObject;
            tablet.house = new Sprite { name = "house" };
            tablet.school = new Sprite { name = "school" };
            tablet.park = new Sprite { name = "park" };
            tablet.scenarioName = Kit.Label("CaseName", tablet);
            tablet.progressBar = LoadingBar("Progress", tablet.transform);
            tablet.scenarioProgressBG = Kit.Picture("ProgressBackground", tablet);
            tablet.locationName = Kit.Label("Building", tablet);
            tablet.locationImage = Kit.Picture("BuildingImage", tablet);
            tablet.noEvidenceYet = Kit.Obj("NoEvidenceYet", tablet, false);
            Kit.Press("Avatar", tablet, tablet.ShowChangeAvatarPopup);
            Kit.Press("FamilyFriendly", tablet, tablet.FamilyFriendlyClick);
            Kit.Press("Close", tablet, tablet.Close);
            var step = Kit.Make<CurrentStepView>("CurrentStep", tablet);
            step.tablet = tablet;
            step.characters = suspects.Select(id => new CurrentStepView.AvatarIdMapNode { id = id, avatar = Resources.Load<Sprite>("Scenario/Characters/" + id) }).ToList();
            step.txt = Kit.Label("Text", step);
            step.img_ho = Kit.Picture("Room", step);
            step.img_item = Kit.Picture("Item", step);
            step.img_person = Kit.Picture("Person", step);
            step.img_interrogate = Kit.Picture("Accuse", step);
            Kit.Press("Go", step, step.ButtonClick);
            var list = Kit.Make<CharacterListView>("Suspects", tablet);
            list.characters = suspects.Select(id => new CharacterListView.AvatarIdMapNode { id = id, avatar = Resources.Load<Sprite>("Scenario/Characters/" + id) }).ToList();
            list.characterPlaceholder = Kit.Picture("Suspect", list);
            list.noSuspects = Kit.Obj("NoSuspects", list, false);
            Kit.Press("Next", list, list.Next);
            Kit.Press("Prev", list, list.Prev);

            var setup = Popup<StartSetupPopup>("StartSetupPopup");
            pc.startSetupPopup = setup.gameObject;
            InputField Field(string name, string hint)
            {
                var f = Kit.Make<InputField>(name, setup);
                f.placeholder = Kit.Label("Placeholder", f, hint);
                return f;
            }
            setup.nameField = Field("NameField", "Name");
            setup.emailField = Field("EmailField", "E-mail");
            Kit.Press("Save", setup, setup.SaveAndClose);

            var rater = pc.ratingPopup = Popup<RaterPopup>("Rater");
            rater.storeUrl = "http://store.example/app";
            Kit.Press("Rate", rater, rater.Rate);
            Kit.Press("Close", rater, rater.Close);

            var analysis = pc.analysisStartPopup = Popup<AnalysisStartedPopup>("AnalysisStarted");
            analysis.skipButton = Kit.Press("Skip", analysis, analysis.SkipClick);
            analysis.skipPrice = Kit.Label("Price", analysis.skipButton);
            Kit.Press("Close", analysis, analysis.Close);

            LevelUpPopup LevelUp(string name)
            {
                var p = Popup<LevelUpPopup>(name);
                p.levelText = Kit.Label("Level", p);
                p.moneyText = Kit.Label("Money", p);
                p.bonusHint = Kit.Obj("BonusHint", p, false);
                p.maxEnergy = Kit.Obj("MaxEnergy", p, false);
                Kit.Press("Close", p, p.Close);
                return p;
            }
            pc.levelUpPopup = LevelUp("LevelUp");
            pc.levelUpPopupBonus = LevelUp("LevelUpBonus");
            Kit.Obj("EnergyBox", pc.levelUpPopupBonus);

            var rewards = pc.minigameEndPopup = Popup<MinigameRewardsPopup>("MinigameRewards");
            rewards.coinsText = Kit.Label("Coins", rewards);
            rewards.xpText = Kit.Label("XP", rewards);
            rewards.evidenceImage = Kit.Picture("Evidence", rewards);
            Kit.Press("Close", rewards, rewards.Close);

            var daily = pc.dailyRewardsPopup = Popup<DailyRewardPopup>("DailyReward");
            daily.days = Kit.Many(5, i => Kit.Picture("Day" + (i + 1), daily));
            daily.completeMark = daily.days.Select(d => Kit.Obj("Done", d, false)).ToArray();
            Kit.Press("Close", daily, daily.Close);

            var prize = pc.achievRewardPopup = Popup<AchievRewardPopup>("AchievReward");
            prize.coinsText = Kit.Label("Coins", prize);
            prize.energyBox = Kit.Obj("EnergyBox", prize, false);
            prize.avatarObj = Kit.Obj("Avatar", prize, false);
            prize.avatarPlaceholder = Kit.Picture("Image", prize.avatarObj.transform);
            Kit.Press("Close", prize, prize.Close);

            ShopPopupView ShopView(Component parent, string name, string prefix, int[] amounts)
            {
                var s = Kit.Make<ShopPopupView>(name, parent, false);
                s.buttons = new System.Collections.Generic.List<ShopPopupView.ButtonView>();
                s.leftArrow = Kit.Press("Prev", s, s.Prev).gameObject;
                s.rightArrow = Kit.Press("Next", s, s.Next).gameObject;
                s.leftArrow.SetActive(false);
                s.rightArrow.SetActive(false);
                Kit.Press("Close", s, s.Close);
                if (prefix == null) return s;
                s.item_ids = global::Shop.allIAPs.Select(p => p.id).Where(id => id.StartsWith(prefix)).ToList();
                s.item_descriptions = amounts.Select(a => a.ToString()).ToList();
                s.item_images = s.item_ids.Select(_ => (Sprite)null).ToList();
                for (int i = 0; i < s.item_ids.Count; i++)
                {
                    int k = i;
                    var b = Kit.Press("Pack" + (i + 1), s, () => s.Purchase(k));
                    s.buttons.Add(new ShopPopupView.ButtonView { id = s.item_ids[i], button = b, price = Kit.Label("Price", b), amount = Kit.Label("Amount", b), placeholder = Kit.Picture("Image", b) });
                }
                return s;
            }

            AvatarShopView SkinTile(string name, Transform parent, int id, bool buttons)
            {
                var t = Kit.Make<AvatarShopView>(name, parent);
                t.skinId = id;
                t.image = Kit.Picture("Image", t);
                t.player_name = Kit.Label("Name", t);
                t.price = Kit.Label("Price", t);
                if (!buttons) return t;
                t.buttonBuy = Kit.Press("Buy", t, t.BuyClickHandler).gameObject;
                t.buttonSelect = Kit.Press("Wear", t, t.SelectClickHandler).gameObject;
                t.buttonLocked = Kit.Obj("Locked", t, false);
                t.selectedMark = Kit.Obj("Worn", t, false);
                return t;
            }

            string Camel(string id)
            {
                return string.Concat(id.Split('_').Select(w => char.ToUpper(w[0]) + w.Substring(1)));
            }
        }
    }
}
