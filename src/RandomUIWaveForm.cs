/*
 * Draws a waveform with a UI line renderer and, when Animated, morphs it: a coroutine makes a new
 * random sine wave every CustomUpdateTick seconds, keeping the previous one, and Update blends
 * previous into new by the fraction of the tick elapsed. The end points stay at mid height.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RandomUIWaveForm : MonoBehaviour
{

    public bool Animated;

    public int Samples = 5;

    public UnityEngine.UI.Extensions.UILineRenderer Line;

    Vector2[] oldWave;
    Vector2[] wave;

    Vector2[] applyWave;
    bool locked = true;

    public float CustomUpdateTick = 0.3f;

    float customTime;
    float lerp;

    void Awake()
    {
        Line.Points = new Vector2[Samples + 2];
        // applyWave is sized once from Samples while wave is resized on each new wave, so Samples
        // must not change at runtime.
        applyWave = new Vector2[Samples + 2];
        for (int i = 0; i < applyWave.Length; i++)
        {
            applyWave[i] = Vector2.zero;
        }
        // wave is still null here, so oldWave and wave become the same array and the line holds
        // still until the coroutine makes a second wave; without Animated it never changes.
        oldWave = getRandomWave();
        updateWave();
    }

    System.Collections.IEnumerator customUpdateRoutine;

    // Use this for initialization
    void Start()
    {
        if (Animated)
        {
            StartCoroutine(customUpdate(CustomUpdateTick));
        }
    }
    System.Collections.IEnumerator customUpdate(float tick)
    {
        while (true)
        {
            locked = true;
            CustomUpdate();
            locked = false;
            yield return new WaitForSeconds(tick);
        }
    }

    void CustomUpdate()
    {
        getRandomWave();
    }

    Vector2[] getRandomWave()
    {

        if (wave != null)
        {
            oldWave = wave;
        }

        wave = new Vector2[Samples + 2];

        wave[0] = new Vector2(0, 0.5f);
        wave[wave.Length - 1] = new Vector2(1, 0.5f);

        float x = 0;
        // A random phase per wave makes each new wave different. x runs evenly between the end
        // points at 0 and 1 across the inner points.
        float startOffset = Random.Range(0f, 865f);
        for (int i = 1; i < Samples + 1; i++)
        {
            x = Mathf.InverseLerp(0, Samples + 1, i);

            // Rad2Deg scales x by about 57.3, so with 5 samples x runs 1/6 to 5/6 and the sine
            // argument spans about 9.5 to 47.7 radians, several cycles; y stays within 0 to 1.
            float y = Mathf.Sin(Mathf.Rad2Deg * x + startOffset) * 0.5f + 0.5f;
            wave[i] = new Vector2(x, y);
        }
        return wave;
    }

    void updateWave()
    {
        // The same array is assigned every frame, so the enable toggle is what is relied on to
        // make the line redraw with the updated points.
        Line.Points = applyWave;
        Line.enabled = false;
        Line.enabled = true;
    }

    // Update is called once per frame
    void Update()
    {
        customTime += Time.deltaTime;
        customTime %= CustomUpdateTick;
        lerp = Mathf.InverseLerp(0, CustomUpdateTick, customTime);
        for (int i = 0; i < wave.Length; i++)
        {
            applyWave[i] = Vector2.Lerp(oldWave[i], wave[i], lerp);
        }
        updateWave();
    }
}
