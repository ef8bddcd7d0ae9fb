/*
 * Boots the loader scene and checks the start sequence. Half a second in, the loading bar must be
 * part filled. After two seconds, the main UI and popup scenes must be loaded, the loader scene
 * unloaded, and the first scenario current. It then waits until the user id is no longer -1, after
 * an email was set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartingLoadsTheCaseMapAndPopupsAndResendsAnUnsentEmail()
        {
            Isolated.Run(() =>
            {
                Play.Boot("_GameLoaderScene");
                Settings.email = "kid@example.org";
                Play.Wait(0.5f);
                Assert.InRange(Play.Find<LoadingView>("_GameLoaderScene/LoadingView").progressImage.fillAmount, 0.3f, 0.8f);
                Play.Wait(1.5f);
                Assert.True(SceneManager.GetSceneByName("MainUI").isLoaded);
                Assert.True(SceneManager.GetSceneByName("PopupScene").isLoaded);
                Assert.False(SceneManager.GetSceneByName("_GameLoaderScene").isLoaded);
                Assert.Equal("sc_01_TM", ScenarioController.GetCurrentScenarioId());
                Play.Until(() => Settings.userId != -1);
            });
        }
    }
}
