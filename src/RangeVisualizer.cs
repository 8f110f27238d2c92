/*
 * Shows and hides a range sphere that grows and shrinks with an easing curve. Awake makes an
 * inactive child instance of the "RangeViz" prefab from Resources and keeps its material and
 * RangeDetector. ShowRange tells the detector which range type to mark, activates the sphere and
 * scales it from 0.05 up to the range. HideRange scales it back down and deactivates it, and
 * HideRangeImmediately does the same at once. Only one scale routine runs at a time, because each
 * call stops the previous one, and the shown flag turns hide calls into no-ops while the sphere is
 * already hidden.
 */
using System.Collections;
using UnityEngine;

public class RangeVisualizer : MonoBehaviour
{
    #region Range
    public float ShowRangeVizDuration = 0.5f;
    public AnimationCurve ShowRangeVizEasing;

    IEnumerator routine;
    GameObject Viz;
    bool shown;
    private RangeDetector RD;
    private Material myMat;

    private void Awake()
    {
        // The prefab must carry a MeshRenderer and a RangeDetector, because both are read right
        // after instancing.
        GameObject myPrefab = Resources.Load("RangeViz", typeof(GameObject)) as GameObject;
        Viz = Instantiate(myPrefab, transform.position, Quaternion.identity);
        Viz.transform.SetParent(transform);
        Viz.transform.localPosition = Vector3.zero;
        Viz.SetActive(false);
        // Reading .material creates an instance, so SetColor tints only this visualizer's sphere.
        myMat = Viz.GetComponent<MeshRenderer>().material;
        RD = Viz.GetComponent<RangeDetector>();
    }

    public void SetColor(Color col)
    {
        myMat.SetColor("_Color",  col);
    }

    public void ShowRange(float _range, RangeDetector.RangeVizTypeEnum vizType, float duration = -1)
    {
        if (routine != null)
        {
            StopCoroutine(routine);
            routine = null;
        }
        RD.SetRangeViz(vizType);
        routine = ShowRangeRoutine(_range,duration);
        shown = true;
        StartCoroutine(routine);
    }

    public void HideRangeImmediately()
    {
        if (!shown)
            return;
        if (routine != null)
        {
            StopCoroutine(routine);
            routine = null;
        }
        // Resetting to the minimum scale means the next show grows from the same size as a normal
        // hide leaves it.
        Viz.transform.localScale = new Vector3(0.05f, 0.05f, 0.05f);
        Viz.SetActive(false);
        shown = false;
    }

    public void HideRange(float _range, float duration = -1)
    {

        if (!shown)
            return;
        if (routine != null)
        {
            StopCoroutine(routine);
            routine = null;
        }
        routine = HideRangeRoutine(_range,duration);
        // shown is cleared at the start of the shrink, so a second HideRange during the shrink
        // does nothing, while a ShowRange takes over.
        shown = false;
        StartCoroutine(routine);
    }

    private IEnumerator ShowRangeRoutine(float _range, float duration = -1)
    {
        // A duration of -1 selects ShowRangeVizDuration, which is 0.5 seconds by default.
        if (duration == -1)
            duration = ShowRangeVizDuration;
        Vector3 startScale = new Vector3(0.05f, 0.05f, 0.05f);
        Vector3 endScale = new Vector3(_range, _range, _range);
        Viz.SetActive(true);
        // InverseLerp turns elapsed time into 0–1 progress for the curve. A duration of 0 skips
        // the loop and snaps straight to endScale.
        for (float t = 0f; t < duration; t += Time.deltaTime)
        {
            float percent = Mathf.InverseLerp(0f, duration, t);
            float easingValue = ShowRangeVizEasing.Evaluate(percent);
            Viz.transform.localScale = Vector3.Lerp(startScale, endScale, easingValue);
            yield return null;
        }
        // The loop ends before t reaches duration, so the final scale is set explicitly.
        Viz.transform.localScale = endScale;
        routine = null;
    }

    private IEnumerator HideRangeRoutine(float _range, float duration = -1)
    {
        if (duration==-1)
            duration = ShowRangeVizDuration;
        Vector3 startScale = new Vector3(0.05f, 0.05f, 0.05f);
        Vector3 endScale = new Vector3(_range, _range, _range);

        for (float t = 0f; t < duration; t += Time.deltaTime)
        {
            float percent = Mathf.InverseLerp(0f, duration, t);
            float easingValue = ShowRangeVizEasing.Evaluate(percent);
            // The shrink runs the same curve with the ends swapped, so it mirrors the grow in
            // time.
            Viz.transform.localScale = Vector3.Lerp(endScale,startScale, easingValue);
            yield return null;
        }
        Viz.transform.localScale = startScale;
        Viz.SetActive(false);
        routine = null;
    }
    #endregion
}
