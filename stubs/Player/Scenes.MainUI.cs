// The map scene MainUI and the debug case selector __ScenarioSelector.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GamePlayer
{
    public static partial class Scenes
    {
        const int MapLayer = 8;

        /// <summary>The case list's rows: id, name, building, rooms.</summary>
        static List<string[]> CaseRows()
        {
            return Resources.Load<TextAsset>("Scenario/scenario_list_" + Settings.language).text.Split('\n')
                .Select(l => l.Split('#')[0].Replace("\r", "").Split('\t')).Where(p => p.Length > 2).ToList();
        }

        /// <summary>A map object the camera's raycast hits: renderer and box collider on the map layer.</summary>
        static GameObject MapPiece(string name, Transform parent, float x, float y, float size)
        {
            var go = Kit.Obj(name, parent);
            go.layer = MapLayer;
            go.transform.localPosition = new Vector3(x, y, 0);
            go.AddComponent<Renderer>();
            go.AddComponent<BoxCollider>().size = new Vector3(size, size, 1);
            return go;
        }

        // The map: buildings zoom in, each case button opens its box, whose Play shows its locations in the
        // lab. The camera is made last so the map registers for the back key after the lab bar.
        static void MainUI()
        {
            var map = Kit.Obj("Map").transform;
            var canvas = Kit.Make<Canvas>("MainCanvas");
            var boxes = Kit.Obj("PlayBoxes", canvas).transform;
            var rows = CaseRows();
            var buildingMarks = new Dictionary<ETopLocation, GameObject[]>();
            var spots = new[] { ETopLocation.House, ETopLocation.School, ETopLocation.Park };
            for (int i = 0; i < spots.Length; i++)
            {
                var building = MapPiece(spots[i].ToString(), map, 400 + 560 * i, 650, 300);
                building.AddComponent<LocationZoomButton>().camSize = 200;
                buildingMarks[spots[i]] = new[] { Kit.Obj("Lock", building.transform, false), Kit.Obj("Target", building.transform, false) };
                var cases = rows.Where(r => r[2] == spots[i].ToString()).ToList();
                for (int k = 0; k < cases.Count; k++)
                {
                    var go = MapPiece(cases[k][0], building.transform, 160 * k - 80 * (cases.Count - 1), -300, 140);
                    var button = go.AddComponent<ScenarioSelectButton>();
                    button.id = cases[k][0];
                    button.lockObject = Kit.Obj("Lock", go.transform, false);
                    button.targetIndicator = Kit.Obj("Target", go.transform, false);
                    button.completedMark = Kit.Make<Renderer>("Completed", go.transform);
                    var box = button.playMessageBox = Kit.Make<PlayMessageBox>(button.id, boxes, false);
                    box.caseNameText = Kit.Label("CaseName", box);
                    box.lockedObject = Kit.Obj("Locked", box, false);
                    box.playButton = Kit.Press("Play", box, button.ShowLocations);
                    Kit.Press("Close", box, box.Close);
                }
            }

            var top = Kit.Make<TopBarStatsView>("TopBar", canvas);
            top.level = Kit.Label("Level", top);
            top.levelBar = Kit.Picture("LevelBar", top);
            top.energy = Kit.Label("Energy", top);
            top.money = Kit.Label("Money", top);
            top.stars = Kit.Label("Stars", top);
            Kit.Make<EnergyTimer>("EnergyTimer", top);
            Kit.Make<AvatarView>("Avatar", canvas);
            Kit.Make<NickView>("Nick", canvas);
            Kit.Make<CoinsView>("Coins", canvas);
            var items = Kit.Obj("Items", canvas).transform;
            foreach (var id in new[] { "bonus_hint", "full_combo", "energy_box" })
            {
                var item = Kit.Make<InventoryItemView>(id, items);
                item.item_id = id;
                item.fx = Kit.Obj("Fx", item, false);
            }

            var menu = Kit.Make<BottomMenuPopupsView>("BottomMenu", canvas);
            Kit.Press("User", menu, menu.UserClick);
            Kit.Press("MoneyShop", menu, menu.MoneyClick);
            Kit.Press("EnergyShop", menu, menu.EnergyClick);
            Kit.Press("StarsShop", menu, menu.StarsClick);
            Kit.Press("Settings", menu, menu.SettingsClick);
            var achievements = Kit.Make<NewAchievementButton>("NewAchievementButton", menu);
            Kit.Press("Open", achievements, achievements.OpenAchievements);
            var badge = Kit.Make<CompletedAchievementCountToast>("Badge", achievements);
            badge.counter = Kit.Label("Counter", badge);

            var lab = Kit.Make<LabBottomBar>("LabBar", canvas);
            var tabs = new[] { "Locations", "Evidence", "Analyze", "Suspects", "Map" };
            var pages = new[] { ELabPage.Scenes, ELabPage.Evidence, ELabPage.AnalyzeList, ELabPage.Suspects, ELabPage.Map };
            lab.pages = Kit.Many(5, i =>
            {
                var tab = Kit.Press(tabs[i], lab, () => { if (i == 4) lab.ShowMap(); else lab.ShowLabPage(i); }).gameObject.AddComponent<LabPageChange>();
                tab.page = pages[i];
                tab.pageName = Kit.LocalLabel("Label", tab, "tab_" + tabs[i].ToLowerInvariant());
                return tab;
            });
            Kit.Press("Tablet", lab, lab.ShowTablet);

            var locations = Kit.Make<Canvas>("LocationCanvas").gameObject;
            var bottomBar = Kit.Obj("BottomBar", locations.transform);
            var topBar = Kit.Obj("TopBar", locations.transform);
            topBar.AddComponent<GameSelectorBackHandler>();
            var alreadyCleared = Kit.Press("AlreadyCleared", canvas);
            alreadyCleared.onClick.AddListener(() => alreadyCleared.gameObject.SetActive(false));
            alreadyCleared.gameObject.SetActive(false);
            Kit.Make<EventSystem>("EventSystem");

            var cam = Kit.Make<Camera>("MapCamera");
            var catcher = cam.gameObject.AddComponent<ButtonClickCatcher>();
            catcher.uiCamera = cam;
            catcher.uiLayer = 1 << MapLayer;
            var mmc = cam.gameObject.AddComponent<MenuMapController>();
            mmc.backButton = Kit.Press("BackButton", canvas, mmc.BackClick).gameObject;
            mmc.backButton.SetActive(false);
            mmc.hideOnZoom = new[] { menu.gameObject, lab.gameObject };
            mmc.leftScrollLimit = -480;
            mmc.rightScrollLimit = 480;
            mmc.bottomBar = bottomBar;
            mmc.topBar = topBar;
            mmc.locationCanvas = locations;
            mmc.mainCanvasUI = canvas.gameObject;
            mmc.houseLockObject = buildingMarks[ETopLocation.House][0];
            mmc.houseTargetObject = buildingMarks[ETopLocation.House][1];
            mmc.schoolLockObject = buildingMarks[ETopLocation.School][0];
            mmc.schoolTargetObject = buildingMarks[ETopLocation.School][1];
            mmc.parkLockObject = buildingMarks[ETopLocation.Park][0];
            mmc.parkTargetObject = buildingMarks[ETopLocation.Park][1];
            mmc.alreadyClearedButton = alreadyCleared.gameObject;
            mmc.labMenu = lab;
        }

        // The debug case selector: start a case in the lab, play a room, add goods, unlock a case number.
        // Started on its own, it also makes the managers the game loader would have kept.
        static void ScenarioSelector()
        {
            var loader = Kit.Make<DebugGameLoader>("DebugGameLoader");
            var buttons = (loader.selector_buttons = Kit.Obj("SelectorButtons", loader)).transform;
            foreach (var row in CaseRows())
                Kit.Press("Start_" + row[0], buttons, () => loader.StartScenario(row[0]));
            foreach (var room in LocationList.locations.Keys.Where(r => r != "no_location"))
                Kit.Press("Play_" + room, buttons, () => loader.PlayHO(room));
            Kit.Press("AddCombo", buttons, loader.AddCombo);
            Kit.Press("AddEnergyBox", buttons, loader.AddEnergyBox);
            Kit.Press("AddBonusHint", buttons, loader.AddBonusHint);
            Kit.Press("AddMoney", buttons, loader.AddMoney);
            Kit.Press("AddStars", buttons, loader.AddStars);
            Kit.Press("ClearPrefs", buttons, loader.ClearPrefs);
            var number = Kit.Make<InputField>("ScenarioNumber", buttons);
            Kit.Press("Unlock", buttons, () => loader.UnlokGivenScenario(number));
            loader.loader = LoadingBar("LoadingView");
            loader.loader.gameObject.SetActive(false);
            loader.eventSystem = Kit.Make<EventSystem>("EventSystem");
            var audio = Kit.Make<AudioManager>("AudioManager");
            foreach (var f in typeof(AudioManager).GetFields().Where(f => f.FieldType == typeof(AudioSource)))
                f.SetValue(audio, Kit.Make<AudioSource>(f.Name, audio));
            if (AnalyticsManager.instance != null) return;
            var analytics = Kit.Make<AnalyticsManager>("AnalyticsManager");
            analytics.ga = analytics.gameObject.AddComponent<GoogleAnalyticsV4>();
        }
    }
}
