/*
 * Shows how much of the level's reachable node graph has been discovered, as a slider and a
 * percentage label. A scene load resets it to 0%, and loaded level progress refreshes it after
 * half a second. A node discovery shows the canvas if hidden, refreshes, and switches the game to
 * ALLDISCOVERED at 100%. Each refresh animates the slider and reports the percentage to
 * LevelStatisticsManager.
 */
using System.Collections;
using System.Collections.Generic;
using Evdarel;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utils.Helpers;

public class PathProgress : MonoListener {

    public Slider Slide;
    public Text PathPercent;
    public float UpdateDuration = 0.4f;

    UICanvas myCanvas;


    public override void ResetMe(bool hardreset)
    {
        base.ResetMe(hardreset);
    }

    public override void GameStart()
    {
        base.GameStart();
    }

    private void Awake()
    {
        myCanvas = GetComponent<UICanvas>();
        SceneManager.sceneLoaded += onLevelLoaded;

        NodeManager.OnNodeDiscovered += onNodeDiscovered;
        LevelProgress.OnProgressLoaded += onLevelProgressLoaded;
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= onLevelLoaded;
        NodeManager.OnNodeDiscovered -= onNodeDiscovered;
        LevelProgress.OnProgressLoaded -= onLevelProgressLoaded;
    }

    private void onLevelProgressLoaded()
    {
        Invoke("updateProgressAutonomous", 0.5f);
    }

    void updateProgressAutonomous()
    {
        // InverseLerp clamps to 0–1 and returns 0 when TotalReachableNodes is 0; e.g. 3 of 12
        // nodes gives 0.25 and the label "25%".
        var k = Mathf.InverseLerp(0f, NodeManager.Instance.TotalReachableNodes, NodeManager.Instance.DiscoveredNodes);
        PathPercent.text = Mathf.RoundToInt(k * 100f) + "%";
        updateProgress(k);
    }
    void onLevelLoaded(Scene s, LoadSceneMode loadMode)
    {

        // Both values are computed from 0 discovered nodes, so a newly loaded scene starts at 0%.
        var target = Mathf.InverseLerp(0f, NodeManager.Instance.TotalReachableNodes, 0);
        var current = Mathf.InverseLerp(0f, NodeManager.Instance.TotalReachableNodes, 0);
        Slide.value = current;
        PathPercent.text = Mathf.RoundToInt(target * 100f) + "%";

    }

    void onNodeDiscovered(int e)
    {
        if (!isActiveAndEnabled)
            return;
        if (!myCanvas.IsVisible && !myCanvas.IsInTransition)
        {
            myCanvas.Show();
        }

        var k = Mathf.InverseLerp(0f, NodeManager.Instance.TotalReachableNodes, NodeManager.Instance.DiscoveredNodes);
        updateProgress(k);

        PathPercent.text = Mathf.RoundToInt(k * 100f) + "%";

        // Because k is clamped, this holds exactly when the discovered nodes reach or pass a
        // positive reachable total.
        if (k * 100f >= 100f)
        {
            GameView.Instance.SetGameState(gameObject.name, GameController.State.ALLDISCOVERED);
        }
    }

    IEnumerator progressRoutine = null;

    private void updateProgress(float progress)
    {
        if (progressRoutine != null)
        {
            // The running animation is stopped so the new one starts from the slider's current
            // value, and two routines never write the slider at once.
            StopCoroutine(progressRoutine);
            progressRoutine = null;
        }
        progressRoutine = updateProgressRoutine(progress);
        StartCoroutine(progressRoutine);

        LevelStatisticsManager.Instance.SetNodePercentage(progress * 100f);
    }

    IEnumerator updateProgressRoutine(float progress)
    {

        float l = 0;
        float currentProgress = Slide.value;
        float targetProgress = progress;
        for (float f = 0f; f < UpdateDuration; f += Time.deltaTime)
        {
            l = UnityEngine.Mathf.InverseLerp(0f, UpdateDuration, f);
            Slide.value = Mathf.Lerp(currentProgress, targetProgress, l);
            yield return null;
        }
        Slide.value = progress;
        progressRoutine = null;
    }
}
