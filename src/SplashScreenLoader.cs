/*
 * Singleton holding the scene to load after the splash sequence. Unleash shows the loading
 * indicator and loads that scene synchronously in Single mode.
 */
using Evdarel;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScreenLoader : MonoBehaviour
{
    public static SplashScreenLoader Instance;
    public int SceneIndexToLoad;
    public int NonCompatibleSceneIndexToLoad;
    bool release = false;
    public GameObject LoadingIndication;

    AsyncOperation async;
    IEnumerator loadingRoutine;

    private void Awake()
    {
        // Only the first instance registers; later instances stay alive but are not reachable
        // through Instance.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    void Start()
    {
    }

    private int getScene()
    {
        int type = BFPlayerPrefs.GetInt("iscompatible", -1);
        return SceneIndexToLoad;
    }

    /// <summary>
    /// Loads the scene asynchronously with activation held until release is set. Unity pauses such
    /// a load at progress 0.9, so the loop waits for both conditions before activating.
    /// </summary>
    IEnumerator preLoadMenu()
    {
        async = SceneManager.LoadSceneAsync(getScene(), LoadSceneMode.Single);
        async.allowSceneActivation = false;

        while (!release || async.progress < 0.9f)
        {
            yield return null;
        }

        async.allowSceneActivation = true;
    }

    public void Unleash()
    {
        LoadingIndication.SetActive(true);
        SceneManager.LoadScene(getScene());
    }
}
