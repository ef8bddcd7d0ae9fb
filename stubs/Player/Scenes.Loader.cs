// The loader scenes: _GameLoaderScene, the first the game loads, and InBetweenLoader.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GamePlayer
{
    public static partial class Scenes
    {
        static void GameLoaderScene()
        {
            var loader = Kit.Make<GameLoader>("GameLoader");
            loader.loader = LoadingBar("LoadingView");
            var analytics = Kit.Make<AnalyticsManager>("AnalyticsManager");
            analytics.ga = analytics.gameObject.AddComponent<GoogleAnalyticsV4>();
            var audio = Kit.Make<AudioManager>("AudioManager");
            AudioSource Source(string name) { return Kit.Make<AudioSource>(name, audio); }
            audio.bgSource = Source("Music");
            audio.culpritCorrectSource = Source("CulpritCorrect");
            audio.minigameCompletedSource = Source("MinigameCompleted");
            audio.buttonClickSource = Source("ButtonClick");
            audio.hoResultsSource = Source("HOResults");
            audio.hoMissedSource = Source("HOMissed");
            audio.hoObjectFoundSource = Source("HOFound");
            audio.hoHintSource = Source("HOHint");
            Kit.Make<EventSystem>("EventSystem");
        }

        static void InBetweenLoader()
        {
            LoadingBar("LoadingView");
        }

        /// <summary>A loading view with its fill bar and percent text.</summary>
        static LoadingView LoadingBar(string name, Transform parent = null)
        {
            var view = Kit.Make<LoadingView>(name, parent);
            view.progressImage = Kit.Picture("Fill", view);
            view.progressText = Kit.Label("Percent", view);
            return view;
        }
    }
}
