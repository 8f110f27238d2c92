/*
 * Runs a fixed number of glitch bursts over two stacked sprites, then ends the sequence. glitch
 * counts each cycle and starts glitchRoutine. That routine waits a random interval, plays the
 * audio clip from a random point, and hides RLImage while the AnalogGlitch effect runs for a
 * random duration. It then restores both and calls glitch again. Once the count passes
 * NumberOfGlitches, RLImage and the effect are switched off; unless StoryGlitch is inverted, the
 * logo also appears and StoryGlitch cross-fades.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Evdarel;
using Kino;
using UnityEngine;
using Utils.Helpers;

[RequireComponent(typeof(AudioSource))]
public class GlitchImageBlend : MonoBehaviour
{

    public float MinIntervall;
    public float MaxIntervall;

    public float MinDuration;
    public float MaxDuration;
    public AnalogGlitch Glitcher;

    public SpriteRenderer GameImage;
    public SpriteRenderer RLImage;

    public int NumberOfGlitches;
    private int currentNumberOfGlitches = 0;

    public GameObject Logo;

    private AudioSource audioSource;

    private void Start()
    {
        audioSource = GetComponent<AudioSource>();
        
        // In inverted mode the two renderers trade roles, and their local z positions are set to 0
        // and -1 accordingly.
        if (StoryGlitch.Instance.Inverted)
        {
            var temp = GameImage;
            GameImage = RLImage;
            RLImage = temp;

            GameImage.transform.localPosition = new Vector3(0f, 0f, 0f);
            RLImage.transform.localPosition = new Vector3(0f, 0f, -1f);
        }

        glitch();
    }

    float getWaitTime()
    {
        var t = UnityEngine.Random.Range(MinIntervall, MaxIntervall);
        return t;
    }

    float getGlitchTime()
    {
        var t = UnityEngine.Random.Range(MinDuration, MaxDuration);
        return t;
    }

    private IEnumerator glitchCache = null;
    void glitch()
    {
        currentNumberOfGlitches++;
        // The counter is raised before the check, so with NumberOfGlitches = 3 there are three
        // bursts and the fourth call ends the sequence.
        if (currentNumberOfGlitches > NumberOfGlitches)
        {
            RLImage.enabled = false;
            Glitcher.enabled = false;

            if (!StoryGlitch.Instance.Inverted)
            {
                Logo.SetActive(true);
                StoryGlitch.Instance.CrossFade();
            }
            return;
        }
        if (glitchCache != null)
            StopCoroutine(glitchCache);
        glitchCache = glitchRoutine();
        StartCoroutine(glitchCache);
    }

    IEnumerator glitchRoutine()
    {
        yield return new WaitForSeconds(getWaitTime());
        // Resetting to 1 first means each burst's random pitch starts from the base value rather
        // than the previous burst's pitch.
        audioSource.pitch = 1f;
        Utils.Helpers.AudioHelper.RandomizePitch(audioSource, -0.2f, 0.2f);

        float rTime = UnityEngine.Random.RandomRange(0f, audioSource.clip.length);
        audioSource.time = rTime;
        audioSource.Play();
        RLImage.enabled = false;
        Glitcher.enabled = true;

        yield return new WaitForSeconds(getGlitchTime());
        audioSource.Stop();
        RLImage.enabled = true;
        Glitcher.enabled = false;
        glitchCache = null;
        glitch();
    }

}
