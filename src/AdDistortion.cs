/*
 * Periodically distorts this object's material. Update waits for a randomly scheduled time, then
 * Distort starts a coroutine that drives the shader float "_DistortFactor" up through EaseIn for
 * half of a random duration, then back down through EaseOut for the other half. The next time is
 * drawn as each distortion begins, so intervals count from one start to the next. With the
 * defaults, distortions start at least 15 s apart and last at most 1.5 s, so two never overlap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utils.Helpers;

public class AdDistortion : MonoBehaviour
{
   
    public AnimationCurve EaseIn;
    public AnimationCurve EaseOut;
    public float MinRandomIntervall = 15f;
    public float MaxRandomIntervall = 27f;
    public float MinRandomDuration = 0.5f;
    public float MaxRandomDuration = 1.5f;

    private float nextDistortion;

    private MeshRenderer mr;


    private void Awake()
    {
        mr = GetComponent<MeshRenderer>();
    }

    private void Start()
    {
        nextDistortion = getRandomTime();
    }

    private void Update()
    {
        if (Time.time > nextDistortion)
        {
            nextDistortion = getRandomTime();
            Distort();
        }
    }

    private void Distort()
    {
        var duration = getRandomDuration();
        StartCoroutine(DistortRoutine(duration));
    }

    IEnumerator DistortRoutine(float duration)
    {
        var halfTime = duration / 2f;

        float l = 0f;
        float e = 0f;

        // Example: a duration of 1 gives halfTime 0.5; at f = 0.25, l is 0.5 and EaseIn(0.5) is
        // written.
        for (float f = 0f; f < halfTime; f += Time.deltaTime)
        {
            l = UnityEngine.Mathf.InverseLerp(0f, halfTime, f);
            e = EaseIn.Evaluate(l);

            mr.material.SetFloat("_DistortFactor", e);

            yield return null;
        }

        for (float f = 0f; f < halfTime; f += Time.deltaTime)
        {
            l = UnityEngine.Mathf.InverseLerp(0f, halfTime, f);
            e = EaseOut.Evaluate(l);

            mr.material.SetFloat("_DistortFactor", 1f - e);

            yield return null;
        }


        // Both loops stop just before reaching halfTime, so this write is what ends the effect at
        // exactly 0.
        mr.material.SetFloat("_DistortFactor", 0f);
    }

    private float getRandomTime()
    {
        return Time.time + UnityEngine.Random.Range(MinRandomIntervall, MaxRandomIntervall);
    }

    private float getRandomDuration()
    {
        return UnityEngine.Random.Range(MinRandomDuration, MaxRandomDuration);
    }
}
