// The player's scene table: a builder for each scene the game loads, by the name it loads it
// under. Scene files are not written; each builder makes the objects the game's code finds, binds
// or calls, with the fields a scene would set.
using System.Linq;
using UnityEngine;

namespace GamePlayer
{
    public static partial class Scenes
    {
        public static void Register()
        {
            Host.RegisterScene("_GameLoaderScene", GameLoaderScene);
            Host.RegisterScene("MainUI", MainUI);
            Host.RegisterScene("PopupScene", PopupScene);
            Host.RegisterScene("InBetweenLoader", InBetweenLoader);
            Host.RegisterScene("LabUI", LabUI);
            Host.RegisterScene("Dialog", Dialog);
            foreach (var room in LocationList.locations.Keys.Where(r => r != "no_location"))
                Host.RegisterScene(room, () => Room(room));
            Host.RegisterScene("CleanMinigame", CleanMinigame);
            Host.RegisterScene("FindMinigame", FindMinigame);
            foreach (var puzzle in PuzzleScenes)
                Host.RegisterScene(puzzle, () => Puzzle(puzzle));
            Host.RegisterScene("__ScenarioSelector", ScenarioSelector);
        }
    }
}
