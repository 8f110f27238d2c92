/*
 * Loads scenes by build index asynchronously and reports progress through OnProgressUpdate. Load
 * announces the level and sets the LOADING state. FadeIn then waits one frame and starts
 * LoadNewScene through StartLoadRoutine, which stops any earlier fade or load. For scenes other
 * than the start scene, activation is held once loading reaches 0.9, and the game waits in
 * LOADED_CONFIRM until SetTriggerLoose lets the scene activate. The start scene activates at once
 * and receives the requested state directly. sceneLoaded clears the loading flags.
 */
using Evdarel;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelLoader : MonoListener {
    public static LevelLoader Instance;

    IEnumerator fadeRoutine;
    IEnumerator loadRoutine;

    bool loadingScene = false;

    bool readyToLoad = false;
    bool loadNow = false;

    /// <summary>
    /// Receives the LevelModel whose scene has the requested build index, or null when no entry
    /// matches.
    /// </summary>
    public static Action<LevelModel> OnStartLevelLoading;
    public static Action<float> OnProgressUpdate;

    void Awake() {
        if (Instance == null) {
            Instance = this;
        }
        SceneManager.sceneLoaded += onLevelLoaded;
    }

    void OnDestroy() {
        SceneManager.sceneLoaded -= onLevelLoaded;
    }

    void onLevelLoaded(Scene scene, LoadSceneMode loadSceneMode) {
        loadingScene = false;
        readyToLoad = false;
        loadNow = false;
    }

    /// <summary>
    /// When loadNow is set, the next Update performs the same activation as SetTriggerLoose.
    /// </summary>
    void Update() {
        if (loadNow) {
            async.allowSceneActivation = true;
            loadNow = false;
            readyToLoad = false;

            StartCoroutine(fadeRoutine);
        }
    }

    /// <summary>
    /// Lets a held scene finish. Unity keeps a load with activation disabled at 0.9, and once
    /// activation is allowed the scene switches in and sceneLoaded resets the flags.
    /// </summary>
    public void SetTriggerLoose() {
        async.allowSceneActivation = true;
        loadNow = false;
        readyToLoad = false;

        if (fadeRoutine != null) StartCoroutine(fadeRoutine);
    }

    public void Load(int buildIndex, GameController.State newState, float fadeInDuration = -1) {
        if (OnStartLevelLoading != null) {
            LevelModel lm = LevelManager.Levels.Find(l => l.UnityScene.BuildIndex == buildIndex);
            OnStartLevelLoading.Invoke(lm);
        }

        // The first argument is this GameObject's name.
        GameView.Instance.SetGameState(name, GameController.State.LOADING);

        loadingScene = true;
        if (fadeRoutine != null) {
            StopCoroutine(fadeRoutine);
            fadeRoutine = null;
        }

        // The new fade routine is kept in fadeRoutine so a later Load can stop it before it starts
        // the loading coroutine.
        fadeRoutine = FadeIn(duration: fadeInDuration, buildIndex: buildIndex, newState: newState);
        StartCoroutine(fadeRoutine);
    }

    public override void ResetMe(bool hardReset = false) {
        loadingScene = false;
    }

    AsyncOperation async;

    //Load the Scene
    IEnumerator LoadNewScene(int buildIndex, GameController.State newState) {
        async = SceneManager.LoadSceneAsync(buildIndex);
        // The scene is not loaded yet, so its name comes from its path in the build settings.
        var sceneName = System.IO.Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(buildIndex));

        // Scenes other than 00_START stop at progress 0.9 with activation off; the start scene
        // loads and activates fully before its loop ends.
        if (sceneName != "00_START") {
            async.allowSceneActivation = false;
            while (async.progress < 0.9f) {
                //Output the current progress
                if (OnProgressUpdate != null) OnProgressUpdate(async.progress);

                yield return null;
            }
        }
        else {
            async.allowSceneActivation = true;
            while (async.isDone == false) {
                //Output the current progress
                if (OnProgressUpdate != null) OnProgressUpdate(async.progress);

                yield return null;
            }
        }

        loadingScene = false;

        //set progress so the next level loads cleanly
        if (OnProgressUpdate != null) OnProgressUpdate(1f);

        loadRoutine = null;

        //reset core before player is ready
        if (sceneName != "00_START") GameView.Instance.ResetMe();
        // Statistics are hard-reset for every scene, while GameView is reset only for scenes other
        // than 00_START.
        LevelStatisticsManager.Instance.ResetMe(true);

        //If this wasn't set to null apps couldnt switch levels
        loadRoutine = null;


        // Held scenes move to LOADED_CONFIRM and wait for SetTriggerLoose; only the start scene
        // receives newState here.
        if (sceneName != "00_START") {
            readyToLoad = true;
            GameView.Instance.SetGameState(name, GameController.State.LOADED_CONFIRM);
        }
        else {
            GameView.Instance.SetGameState(name, newState);
            if (fadeRoutine != null) StartCoroutine(fadeRoutine);
        }
    }

    /// <summary>
    /// Reports 0 and yields once before starting the load, so listeners see the progress reset for
    /// a frame first.
    /// </summary>
    IEnumerator FadeIn(float duration, int buildIndex, GameController.State newState) {
        //delay need to make sure animations dont start yet
        if (OnProgressUpdate != null) OnProgressUpdate(0);
        yield return null;

        if (loadRoutine != null) {
            StopCoroutine(loadRoutine);
            loadRoutine = null;
        }

        StartLoadRoutine(buildIndex, newState);
    }

    /// <summary>
    /// Clears both routine fields before starting, so at most one load coroutine is tracked at a
    /// time.
    /// </summary>
    void StartLoadRoutine(int buildIndex, GameController.State newState) {
        if (fadeRoutine != null) {
            StopCoroutine(fadeRoutine);
            fadeRoutine = null;
        }
        if (loadRoutine != null) {
            StopCoroutine(loadRoutine);
            loadRoutine = null;
        }

        loadRoutine = LoadNewScene(buildIndex, newState);
        StartCoroutine(loadRoutine);
    }

    IEnumerator FadeOut(float duration) {
        //delay need to make sure animations dont start yet
        if (OnProgressUpdate != null) OnProgressUpdate(0);
        yield return null;
        fadeRoutine = null;
    }
}
