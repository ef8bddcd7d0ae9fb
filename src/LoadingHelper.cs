using System;
using System.Collections;
using UnityEngine.SceneManagement;

public static class LoadingHelper
{
    /// <summary>
    /// Does nothing if the scene is already loaded. Otherwise the current scenes are replaced by
    /// the loader scene, and the target is loaded on top of it.
    /// </summary>
    public static IEnumerator Load(string scene, Action callback = null)
    {
        if (SceneManager.GetSceneByName(scene).isLoaded)
            yield break;

        //first, load loading view scene
        SceneManager.LoadScene("InBetweenLoader");
        // Waits for LoadingView.OnEnable, which sets the instance.
        while (LoadingView.instance == null)
            yield return null;

        LoadingView.instance.SetProgress(0);

        //load the scene asynchronously while displaying a loading bar
        var loading = SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
        while (!loading.isDone)
        {
            yield return null;
            // Scaled to 95% so the bar reaches 100% only after activation and the callback.
            LoadingView.instance.SetProgress(loading.progress * 0.95f);
        }

        // The callback runs after the new scene becomes active.
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(scene));
        if (callback != null)
            callback();
        LoadingView.instance.SetProgress(1);

        yield return null;
        //a frame later finish loading, unless a load started meanwhile has replaced the scenes
        if (SceneManager.GetSceneByName(scene).isLoaded)
            SceneManager.UnloadScene("InBetweenLoader");
    }
}
