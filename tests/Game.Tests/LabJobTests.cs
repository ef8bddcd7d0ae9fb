using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class LabJobTests
    {
        static void W(string f) { var sh = Play.Screen.ToString(); System.IO.File.WriteAllText("/tmp/ljt/" + f, sh + "\n=====\n" + Play.Shown() + "\nEXC\n" + string.Join("\n", Host.Exceptions) + "\nSTEP " + ScenarioController.GetCurrentAction() + " " + ScenarioController.GetCurrentScenarioId() + " money " + Player.money + " stars " + Player.stars); }
        const string Prefs = "/tmp/ljt/prefs.txt";
        [Fact]
        public void Explore()
        {
            System.IO.File.Delete(Prefs);
            Isolated.Run(() =>
            {
                Play.Boot("_GameLoaderScene");
                PlayerPrefs.FilePath = Prefs;
                var log = new System.IO.StreamWriter("/tmp/ljt/log1.txt"); log.AutoFlush = true; Console.SetError(log);
                Settings.playerName = "Tester";
                PlayerPrefs.SetInt("scenario.sc_01_TM.progress", 8);
                ScenarioItemsManager.Add("sc_01_TM", SCItemBuilder.BuildFor("blanket_thread", 2, 10));
                Player.AddStars(2);
                Play.Wait(2);
                Play.Do("call MainUI/Map/House/sc_01_TM ShowLocations");
                Play.Wait(3);
                W("a.txt");
                Play.Do("call LabUI/LabMenu/AnalyzeListPage/ItemsView/Slot0/AnalyzeItem(Clone) OnClick");
                Play.Wait(1);
                W("b.txt");
            });
            Isolated.Run(() =>
            {
                Play.Boot("_GameLoaderScene");
                PlayerPrefs.FilePath = Prefs;
                Player.AddMoney(50);
                Play.Wait(2);
                Play.Do("call MainUI/Map/House/sc_01_TM ShowLocations");
                Play.Wait(3);
                W("c.txt");
                Play.Do("call LabUI/LabMenu/AnalyzeListPage SkipWaitTime");
                Play.Wait(1);
                W("d.txt");
                Play.Do("call PopupScene/PopupController/AnalysisReady TakeAction");
                Play.Wait(2);
                W("e.txt");
                Play.Do("call LabUI/LabMenu/AnalyzeListPage ShowAnalysisResults");
                Play.Wait(2);
                W("f.txt");
                Play.Wait(12);
                W("g.txt");
            });
        }
    }
}
