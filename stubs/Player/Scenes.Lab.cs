// The lab scenes: LabUI (the case's pages), Dialog and the hidden-object rooms.
using System.Collections.Generic;
using System.Linq;
using MIVEFEN.F260.Dialog;
using MIVEFEN.Test;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GamePlayer
{
    public static partial class Scenes
    {
        static readonly Color LabStarLow = Color.gray, LabStarFull = new Color(1f, 0.85f, 0f, 1f);

        /// <summary>The lab: bottom tabs, top bar, and the four pages LabMenu switches.</summary>
        static void LabUI()
        {
            var bar = Kit.Make<LabBottomBar>("BottomBar");
            bar.isInLab = true;
            var names = new[] { "Locations", "Evidence", "Analyze", "Suspects" };
            var toasts = new[] { new[] { "hidden_objects." }, new string[0], new[] { "investigate." }, new[] { "interrogate.", "indicate_culprit." } };
            var toast = new GameObject[4];
            bar.pages = Kit.Many(4, i =>
            {
                var tab = Kit.Press(names[i], bar, () => bar.ShowLabPage(i)).gameObject.AddComponent<LabPageChange>();
                tab.page = (ELabPage)i;
                tab.pageName = Kit.LocalLabel("Label", tab, "tab_" + names[i].ToLowerInvariant());
                var listener = tab.gameObject.AddComponent<SimpleToastListener>();
                listener.idType = SimpleToastListener.IdType.Prefix;
                listener.interestingToasts = toasts[i].ToList();
                listener.indicator = toast[i] = Kit.Obj("Toast", tab, false);
                return tab;
            });
            Kit.Press("Map", bar, () => bar.ShowMap());
            Kit.Press("Tablet", bar, () => bar.ShowTablet());
            LabTopBar("TopBar");

            var menu = Kit.Make<LabMenu>("LabMenu");
            var prefabs = Kit.Obj("Prefabs", menu, false).transform;
            var cell = Kit.Make<AnalyzeListItemView>("AnalyzeItem", prefabs);
            cell.image = Kit.Picture("Image", cell);
            cell.bActive = Kit.Press("Active", cell).gameObject;
            cell.bInactive = Kit.Press("Done", cell).gameObject;
            cell.cost = Kit.Label("Cost", cell);
            cell.star = Kit.Obj("Star", cell);
            var suspect = Kit.Make<SuspectView>("Suspect", prefabs);
            suspect.view = Kit.Picture("View", suspect);
            suspect.suspectName = Kit.Label("Name", suspect);
            suspect.interrogateButton = Kit.Press("Interrogate", suspect).gameObject;
            suspect.interrogateCost = Kit.Label("Cost", suspect.interrogateButton.transform);
            suspect.reinterrogateButton = Kit.Press("Reinterrogate", suspect).gameObject;
            suspect.indicateCulpritButton = Kit.Press("Accuse", suspect).gameObject;
            suspect.suspectCost = Kit.Label("Cost", suspect.indicateCulpritButton.transform);
            suspect.notCulpritButton = Kit.Obj("NotCulprit", suspect);

            var locations = Kit.Make<LocationListView>("LocationListPage", menu, false);
            menu.locationListPage = locations.gameObject;
            locations.toast = toast[0];
            locations.locationPreviews = Kit.Many(3, i =>
            {
                LocationView v = null;
                v = Kit.Press("Location" + i, locations, () => v.ButtonClick()).gameObject.AddComponent<LocationView>();
                v.previewRend = Kit.Picture("Preview", v);
                v.locName = Kit.Label("Name", v);
                v.lockObject = Kit.Obj("Lock", v);
                v.starsObj = Kit.Obj("Stars", v);
                v.stars = new[] { Kit.Picture("Star", v.starsObj.transform) };
                v.starsText = Kit.Label("StarsText", v.starsObj.transform);
                v.pointsToNextStarMessage = Kit.Label("PointsToNextStar", v.starsObj.transform);
                v.starColorLow = LabStarLow;
                v.starColorFull = LabStarFull;
                v.playOverlay = Kit.Press("Play", v, () => v.StartGame()).gameObject;
                v.energyAmount = Kit.Label("Energy", v.playOverlay.transform);
                v.toastListener = Kit.Make<SimpleToastListener>("Toast", v);
                v.toastListener.interestingToasts = new List<string>();
                v.toastListener.indicator = Kit.Obj("Indicator", v.toastListener, false);
                return v;
            });

            var evidence = Kit.Make<EvidencePageView>("EvidencePage", menu, false);
            menu.analyzeItemPage = evidence.gameObject;
            evidence.itemBox = Kit.Obj("ItemBox", evidence);
            evidence.itemImage = Kit.Picture("Item", evidence.itemBox.transform);
            evidence.analyzeButton = Kit.Press("Analyze", evidence.itemBox.transform, () => evidence.AnalyzeClick()).gameObject;
            evidence.analyzeCost = Kit.Label("Cost", evidence.analyzeButton.transform);
            evidence.noEvidence = Kit.Obj("NoEvidence", evidence);
            Kit.Press("Prev", evidence, () => evidence.PrevItem());
            Kit.Press("Next", evidence, () => evidence.NextItem());

            var analyze = Kit.Make<AnalyzeListPageView>("AnalyzeListPage", menu, false);
            menu.analyzeListPage = analyze.gameObject;
            analyze.toast = toast[2];
            analyze.itemsView = LabItems(analyze, cell.gameObject);
            analyze.detectiveImage = Kit.Obj("Detective", analyze);
            analyze.analyzeBox = Kit.Obj("AnalyzeBox", analyze);
            var box = analyze.analyzeBox.transform;
            analyze.analyzeBoxImage = Kit.Picture("Image", box);
            analyze.analyzeBoxText = Kit.Label("Name", box);
            Kit.Make<AnalyzeTimer>("Timer", box);
            analyze.analyzeBoxSkipButton = Kit.Press("Skip", box, () => analyze.SkipWaitTime()).gameObject;
            analyze.analyzeBoxSkipPrice = Kit.Label("Price", analyze.analyzeBoxSkipButton.transform);
            analyze.analyzeBoxButton = Kit.Press("Result", box, () => analyze.ShowAnalysisResults()).gameObject;

            var suspects = Kit.Make<InterrogateLabPage>("SuspectsPage", menu, false);
            menu.suspectsPage = suspects.gameObject;
            suspects.toast = toast[3];
            suspects.suspectPrefab = suspect.gameObject;
            suspects.suspectListAnchor = Kit.Obj("Suspects", suspects).transform;
            suspects.noSuspects = Kit.Obj("NoSuspects", suspects);
            suspects.tryAgainImage = Kit.Obj("TryAgain", suspects, false);
            suspects.itemsView = LabItems(suspects, cell.gameObject);
            Kit.Make<EventSystem>("EventSystem");
        }

        /// <summary>An item grid of three slots, paged by arrows.</summary>
        static ItemsView LabItems(Component parent, GameObject prefab)
        {
            var view = Kit.Make<ItemsView>("ItemsView", parent);
            view.itemPrefab = prefab;
            view.itemSlots = Kit.Many(3, i => Kit.Obj("Slot" + i, view).transform);
            view.leftArrow = Kit.Press("Left", view, () => view.Prev()).gameObject;
            view.rightArrow = Kit.Press("Right", view, () => view.Next()).gameObject;
            view.leftArrow.SetActive(false);
            view.rightArrow.SetActive(false);
            view.noEvidence = Kit.Obj("NoEvidence", view);
            return view;
        }

        /// <summary>The top bar with level, energy, coins and stars.</summary>
        static TopBarStatsView LabTopBar(string name)
        {
            var top = Kit.Make<TopBarStatsView>(name);
            top.level = Kit.Label("Level", top);
            top.levelBar = Kit.Picture("LevelBar", top);
            top.energy = Kit.Press("Energy", top, () => top.EnergyClick()).gameObject.AddComponent<Text>();
            top.money = Kit.Press("Coins", top, () => top.CoinsClick()).gameObject.AddComponent<Text>();
            top.stars = Kit.Press("Stars", top, () => top.StarsClick()).gameObject.AddComponent<Text>();
            Kit.Press("Settings", top, () => top.SettingsClickHandler());
            return top;
        }

        /// <summary>The dialog view: titles, portraits and line on both sides, evidence slots, arrows.</summary>
        static void Dialog()
        {
            var view = Kit.Make<DialogViewWithItems>("DialogView");
            view.dialogViewId = "dialog";
            view.titleL = Kit.Label("TitleL", view);
            view.titleLObj = view.titleL.gameObject;
            view.titleR = Kit.Label("TitleR", view);
            view.titleRObj = view.titleR.gameObject;
            SimpleCharacterView Portrait(string name)
            {
                var c = Kit.Make<SimpleCharacterView>(name, view);
                c.character = c.gameObject.AddComponent<Image>();
                return c;
            }
            view.charL = Portrait("CharL");
            view.charLObj = view.charL.gameObject;
            view.charR = Portrait("CharR");
            view.charRObj = view.charR.gameObject;
            view.textLine = Kit.Label("Line", view);
            view.evidenceBGs = Kit.Many(3, i => Kit.Picture("Evidence" + i, view));
            view.items = Kit.Many(3, i => Kit.Picture("Item", view.evidenceBGs[i]));
            view.backArrow = Kit.Press("Back", view, () => view.PrevClickHandler()).gameObject;
            view.nextArrow = Kit.Press("Next", view, () => view.NextClickHandler()).gameObject;
            Kit.Press("Skip", view, () => view.Skip());
            view.backlogGO = Kit.Obj("Backlog", view, false);
        }

        static readonly Dictionary<string, string> RoomObjects = new Dictionary<string, string>
        {
            { "pokoj_z_d", "ball,book,sock,cup,lamp,pillow" },
            { "poddasze", "sock,cup,lamp,pillow,clock,spoon" },
            { "pokoj_krzysia", "teddy_button,lamp,pillow,clock,spoon,ball,book" },
            { "salon_z_aneksem", "clock,spoon,ball,book,sock,cup" },
            { "szkolna_lazienka", "pencil,eraser,ruler,globe,backpack,notebook,chalk,scissors,apple,glue,crayon" },
            { "klasa", "ruler,globe,backpack,notebook,chalk,scissors,apple,glue,crayon,whistle,sneaker" },
            { "sala_gimnastyczna", "backpack,notebook,chalk,scissors,apple,glue,crayon,whistle,sneaker,pencil,eraser" },
            { "pom_gosp", "chalk,scissors,apple,glue,crayon,whistle,sneaker,pencil,eraser,ruler,globe" },
            { "stolowka", "lunch_box,apple,glue,crayon,whistle,sneaker,pencil,eraser,ruler,globe,backpack,notebook" },
            { "oczko_wodne", "leaf,acorn,pinecone,kite,bucket,shovel,flying_disc,cap,flower,mushroom,snail,butterfly,stone,umbrella,balloon,bottle" },
            { "plac_zabaw", "feather,pinecone,kite,bucket,shovel,flying_disc,cap,flower,mushroom,snail,butterfly,stone,umbrella,balloon,bottle,skateboard,ladybug" },
            { "domek_na_drzewie", "bucket,shovel,flying_disc,cap,flower,mushroom,snail,butterfly,stone,umbrella,balloon,bottle,skateboard,ladybug,leaf,acorn" },
            { "szopa", "flying_disc,cap,flower,mushroom,snail,butterfly,stone,umbrella,balloon,bottle,skateboard,ladybug,leaf,acorn,pinecone,kite" },
            { "budka_z_lodami", "flower,mushroom,snail,butterfly,stone,umbrella,balloon,bottle,skateboard,ladybug,leaf,acorn,pinecone,kite,bucket,shovel" },
        };

        static string RoomItemName(string id)
        {
            return string.Concat(id.Split('_').Select(w => char.ToUpperInvariant(w[0]) + w.Substring(1)));
        }

        /// <summary>A hidden-object room: its items on the background, the game view, results and debug starters.</summary>
        static void Room(string name)
        {
            var camera = Kit.Make<Camera>("Camera");
            var game = Kit.Make<HOGameView>("HOGameView");
            var bg = Kit.Press("Background", game, () => game.BackgroundClick()).gameObject.AddComponent<HOBackground>();
            game.bgView = bg;
            bg.HOCamera = camera;
            var items = Kit.Obj("Items", bg).transform;
            string list;
            var ids = (RoomObjects.TryGetValue(name, out list) ? list : RoomObjects["pokoj_z_d"]).Split(',');
            for (int i = 0; i < ids.Length; i++)
            {
                HOItemView item = null;
                item = Kit.Press(RoomItemName(ids[i]), items, () => item.ClickHandler()).gameObject.AddComponent<HOItemView>();
                item.objectId = ids[i];
                item.transform.localPosition = new Vector3(120 + 100 * i, 300 + 40 * (i % 5), 0);
            }
            bg.errorImage = Kit.Obj("Error", bg, false).transform;
            game.gameTimer = Kit.Label("Timer", game);
            game.points = Kit.Label("Points", game, "0");
            game.comboView = Kit.Picture("Combo", game);
            game.slots = Kit.Many(4, i => Kit.Label("Slot" + i, game));
            game.objectsLeft = Kit.Label("ObjectsFound", game);
            game.objectsTotal = Kit.Label("ObjectsTotal", game);
            game.pointsFloatingGO = Kit.Obj("PointsFloating", game, false);
            game.pointsFloatingText = Kit.Label("Text", game.pointsFloatingGO.transform);
            var hint = Kit.Press("Hint", game, () => HOGame.Hint()).gameObject.AddComponent<HOHintButton>();
            hint.premiumColor = LabStarFull;
            hint.hintsAmount = Kit.Label("Amount", hint);

            HOResultsView results = null;
            results = Kit.Press("Results", game, () => results.OnClick()).gameObject.AddComponent<HOResultsView>();
            game.resultsPopup = results;
            results.page1 = Kit.Obj("Page1", results);
            results.timeText = Kit.Label("Time", results.page1.transform);
            results.itemsText = Kit.Label("Points", results.page1.transform);
            results.coinsText = Kit.Label("Coins", results.page1.transform);
            results.page2 = Kit.Obj("Page2", results, false);
            results.stars = new[] { Kit.Picture("Star", results.page2.transform) };
            results.starsPercent = Kit.Label("StarPercent", results.page2.transform);
            results.starsAmount = Kit.Label("Stars", results.page2.transform);
            results.pointsToNextStarT = Kit.Label("PointsToNextStar", results.page2.transform);
            results.starColorLow = LabStarLow;
            results.starColorFull = LabStarFull;
            results.evidenceText = Kit.Obj("EvidenceText", results);
            results.evidence = Kit.Many(2, i => Kit.Picture("Item", Kit.Obj("Evidence" + i, results).transform));
            results.gameObject.SetActive(false);
            var panic = Kit.Make<HODontPanicView>("DontPanic", game, false);
            Kit.Press("Ok", panic, () => panic.OKClick());
            bg.dontPanicView = panic;

            var effects = Kit.Obj("Effects", null, false).transform;
            game.FoundFX = Kit.Obj("FoundFX", effects);
            game.HintFX = Kit.Obj("HintFX", effects);
            ETopLocation top;
            int toFind = (LocationList.location_to_top_location.TryGetValue(name, out top) ? top : ETopLocation.NoLocation).GetObjectsToFind();
            foreach (var starter in new[] { "DebugStarter", "DummyStarter" })
            {
                var s = Kit.Make<DummyGameStarter>(starter, null, false);
                s.itemsToFind = toFind;
                s.gameObject.tag = starter == "DebugStarter" ? "DEBUG" : "Untagged";
            }
            Kit.Make<EventSystem>("EventSystem");
        }
    }
}
