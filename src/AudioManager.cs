/*
 * Holds one persistent set of audio sources. Background music starts on Awake, each sound effect
 * has its own Play method, and Refresh mutes music and effects from Settings, which calls it as a
 * registered listener whenever a setting changes.
 */
using System.Collections.Generic;using UnityEngine;

public class AudioManager : MonoBehaviour, IRefreshable
{
    public AudioSource bgSource;
    public AudioSource culpritCorrectSource;
    public AudioSource minigameCompletedSource;
    public AudioSource buttonClickSource;
    public AudioSource hoResultsSource;
    public AudioSource hoMissedSource;
    public AudioSource hoObjectFoundSource;
    public AudioSource hoHintSource;

    public static AudioManager instance;

    /// <summary>
    /// Music follows musicOn alone; all seven effect sources follow sfxOn.
    /// </summary>
    public void Refresh()
    {
        bgSource.mute = !Settings.musicOn;
        culpritCorrectSource.mute = !Settings.sfxOn;
        minigameCompletedSource.mute = !Settings.sfxOn;
        buttonClickSource.mute = !Settings.sfxOn;
        hoResultsSource.mute = !Settings.sfxOn;
        hoMissedSource.mute = !Settings.sfxOn;
        hoObjectFoundSource.mute = !Settings.sfxOn;
        hoHintSource.mute = !Settings.sfxOn;
    }

    void Awake()
    {
        // Kept across scene loads; a copy from the same scene loaded again removes itself, so the
        // music plays once.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        // Unity keeps the whole GameObject of the passed component across scene loads.
        DontDestroyOnLoad(this);
        instance = this;
        // Mute state is applied before listening and before playing, so music never starts audible
        // while musicOn is off.
        Refresh();
        Settings.RegisterListener(this);
        bgSource.Play();
    }

    public void PlayCulpritCorrect()
    {
        culpritCorrectSource.Play();
    }

    public void PlayMinigameCompleted()
    {
        minigameCompletedSource.Play();
    }

    public void PlayButtonClick()
    {
        buttonClickSource.Play();
    }

    public void PlayHOResults()
    {
        hoResultsSource.Play();
    }

    public void PlayHOMissed()
    {
        hoMissedSource.Play();
    }

    public void PlayHOFound()
    {
        hoObjectFoundSource.Play();
    }

    public void PlayHint()
    {
        hoHintSource.Play();
    }
}
