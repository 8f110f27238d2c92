/*
 * Plays one music clip per scene and moves the mixer's low-pass filter to match the game state.
 * When a scene loads, a hard reset stops and silences LevelTrack. SetUp then picks the clip for
 * the active scene and starts it, and a coroutine fades it up to full volume over
 * CrossFadeDuration. On each game state change, the first MusicState that lists that state gives
 * the targets for the exposed mixer floats "lowPassCutOff" and "lowPassResonance". These are faded
 * over StateTransitionTime. OutroTrack only gets its clip assigned here and is never started.
 */
using Evdarel;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Filter settings for a group of game states; adjustFilters uses only the first entry in
/// MusicStates whose ActivateState contains the new state.
/// </summary>
[System.Serializable]
public class MusicState {
    public List<GameController.State> ActivateState;
    [Range(10, 22000)]
    public float LowPassCutoff = 5000.0f;
    [Range(1, 10)]
    public float LowPassResonance = 1.0f;
    [Range(1, 100)]
    public float SFXVolume = 1.0f;
}

public class MusicManager : MonoListener
{
    public static MusicManager Instance;

    public float StateTransitionTime = 1.0f;

    public float CrossFadeDuration = 1.0f;

    public AudioClip MenuMusic;
    public List<MusicState> MusicStates;
    public AudioMixer Mixer;

    /// <summary>
    /// Holds the running volume fade so that a new fade can stop it before starting, which keeps
    /// two fades from writing LevelTrack.volume at once.
    /// </summary>
    IEnumerator crossFadeRoutine;

    public AudioSource LevelTrack;

    public AudioSource OutroTrack;

    bool levelMusicPlaying = false;

    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        // Only the first MusicManager becomes Instance, but every instance still subscribes to
        // both static events below.
        if (Instance == null)
        {
            Instance = this;
        }
        GameController.OnGameStateChanged += onGameStateChanged;
        SceneManager.sceneLoaded += onSceneLoaded;
    }

    /// <summary>
    /// The order matters here: the hard reset stops LevelTrack, so SetUp sees it not playing and
    /// assigns the new scene's clip. The fade then raises the volume from 0 to 1.
    /// </summary>
    void onSceneLoaded(Scene s, LoadSceneMode loadmode)
    {
        levelMusicPlaying = false;
        ResetMe(true);
        PlayIntroStinger();
    }

    public void PlayIntroStinger()
    {
        SetUp();
        planCrossFade();
    }

    /// <summary>
    /// The hard reset leaves LevelTrack at volume 0, so the clip SetUp starts here stays silent
    /// until a crossfade runs.
    /// </summary>
    void Start()
    {
        ResetMe(true);
        SetUp();
    }
    /// <summary>
    /// Looks up the LevelModel whose scene build index matches the active scene. Build index 0, a
    /// null LevelManager.Levels, or no match all fall back to MenuMusic.
    /// </summary>
    AudioClip getLevelTrack()
    {
        int levelindex = SceneManager.GetActiveScene().buildIndex;
        string levelname = SceneManager.GetActiveScene().name;
        if (levelindex > 0 && LevelManager.Levels != null)
        {
            LevelModel lm = LevelManager.Levels.Find(l => l.UnityScene.BuildIndex == levelindex);
            if (lm != null)
            {
                return lm.LevelMusic;
            }
            return MenuMusic;
        }
        else if (levelname == "00_START")
        {
            return MenuMusic;
        }
        return MenuMusic;
    }
    /// <summary>
    /// Uses the same lookup as getLevelTrack but returns the level's OutroMusic, again falling back
    /// to MenuMusic.
    /// </summary>
    AudioClip getOutroTrack()
    {
        int levelindex = SceneManager.GetActiveScene().buildIndex;
        string levelname = SceneManager.GetActiveScene().name;
        if (levelindex > 0 && LevelManager.Levels != null)
        {
            LevelModel lm = LevelManager.Levels.Find(l => l.UnityScene.BuildIndex == levelindex);
            if (lm != null)
            {
                return lm.OutroMusic;
            }
            return MenuMusic;
        }
        else if (levelname == "00_START")
        {
            return MenuMusic;
        }
        return MenuMusic;
    }

    /// <summary>
    /// A hard reset also clears levelMusicPlaying, so a later GAME_SCREEN fade is allowed again.
    /// </summary>
    public override void ResetMe(bool hardReset = false)
    {
        if (hardReset)
        {
            if (LevelTrack != null)
            {
                LevelTrack.Stop();
                LevelTrack.volume = 0.0f;
            }
            levelMusicPlaying = false;
        }
        base.ResetMe(hardReset);
    }
    /// <summary>
    /// Requires LevelTrack and OutroTrack to be assigned. A source that is already playing keeps
    /// its current clip.
    /// </summary>
    public void SetUp()
    {
        if (!LevelTrack.isPlaying)
        {
            LevelTrack.clip = getLevelTrack();

            LevelTrack.Play();
        }

        if (!OutroTrack.isPlaying)
        {
            OutroTrack.clip = getOutroTrack();
        }
    }

    #region FadeManagement
    void planCrossFade()
    {
        StartCoroutine(planCrossFadeRoutine(0, 0, 1.0f));
    }
    /// <summary>
    /// Waits the given number of seconds, then runs the fade. planCrossFade passes a wait of 0.
    /// </summary>
    IEnumerator planCrossFadeRoutine(float wait, float introEndVol, float levelEndVol)
    {
        yield return new WaitForSeconds(wait);
        crossFadeTracks(introEndVol, levelEndVol);
    }

    public void PlayEndStinger()
    {

    }
    #endregion
    /// <summary>
    /// The events are static, so they would keep calling this destroyed component if it did not
    /// unsubscribe here.
    /// </summary>
    public void OnDestroy()
    {
        GameController.OnGameStateChanged -= onGameStateChanged;
        SceneManager.sceneLoaded -= onSceneLoaded;
    }

    #region Fade Experiments

    void crossFadeTracks(float introEndVol, float levelEndVol)
    {
        if (crossFadeRoutine != null)
        {
            StopCoroutine(crossFadeRoutine);
        }

        crossFadeRoutine = crossFadeTracksRoutine(0f, 1.0f);
        levelMusicPlaying = true;
        StartCoroutine(crossFadeRoutine);
    }

    void crossFadeTracks(GameController.State s)
    {
        // Fades in only on GAME_SCREEN, and only once until a hard reset clears levelMusicPlaying.
        if (s == GameController.State.GAME_SCREEN && !levelMusicPlaying)
        {
            if (crossFadeRoutine != null)
            {
                StopCoroutine(crossFadeRoutine);
            }

            crossFadeRoutine = crossFadeTracksRoutine(0f, 1.0f);
            levelMusicPlaying = true;
            StartCoroutine(crossFadeRoutine);
        }
    }

    /// <summary>
    /// Accumulates deltaTime in s and maps it to t = s / CrossFadeDuration. With a duration of 1, a
    /// start volume of 0 and an end of 1, s = 0.25 gives volume 0.25. The loop exits before t
    /// reaches 1, so the final line sets the exact end value. A duration of 0 or less skips the
    /// loop and sets the end value at once.
    /// </summary>
    IEnumerator crossFadeTracksRoutine(float introEndVol, float levelEndVol)
    {
        float t = 0;
        float levelStartVol = LevelTrack.volume;

        for (float s = 0; s < CrossFadeDuration; s += Time.deltaTime)
        {
            t = Mathf.InverseLerp(0.0f, CrossFadeDuration, s);
            LevelTrack.volume = Mathf.Lerp(levelStartVol, levelEndVol, t);

            yield return null;
        }

        LevelTrack.volume = levelEndVol;
    }
    #endregion

    #region Live Filter Stuff
    void adjustFilters(GameController.State s)
    {
        // Returns without changing anything if no MusicState lists this state.
        MusicState ms = MusicStates.Find(m => m.ActivateState.Contains(s));
        if (ms == null)
        {
            return;
        }
        LerpValueOverTime("lowPassCutOff", ms.LowPassCutoff, StateTransitionTime);
        LerpValueOverTime("lowPassResonance", ms.LowPassResonance, StateTransitionTime);
    }

    void onGameStateChanged(GameController.State e)
    {
        adjustFilters(e);
    }

    void LerpValueOverTime(string effectString, float targetValue, float duration)
    {
        // The fade is skipped when the value read back equals -1, so a parameter that really sits
        // at -1 is never faded from.
        float originalEffectVal = -1;
        Mixer.GetFloat(effectString, out originalEffectVal);
        if (originalEffectVal == -1)
        {
            return;
        }

        StartCoroutine(LerpValueOverTimeRoutine(effectString, originalEffectVal, targetValue, duration));
    }

    /// <summary>
    /// Uses the same time-to-t mapping as crossFadeTracksRoutine, writing the mixer parameter each
    /// frame and setting it exactly to the target at the end. Fades started earlier on the same
    /// parameter are not stopped.
    /// </summary>
    IEnumerator LerpValueOverTimeRoutine(string effectString, float originalValue, float targetValue, float duration)
    {
        float t = 0;
        float newEffectVal = originalValue;

        for (float s = 0; s < duration; s += Time.deltaTime)
        {
            t = Mathf.InverseLerp(0.0f, duration, s);
            newEffectVal = Mathf.Lerp(originalValue, targetValue, t);
            Mixer.SetFloat(effectString, newEffectVal);
            yield return null;
        }

        Mixer.SetFloat(effectString, targetValue);
    }


    #endregion

}
