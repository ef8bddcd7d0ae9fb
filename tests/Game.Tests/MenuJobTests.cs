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
    }
}
