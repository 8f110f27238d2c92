/*
 * On each enable, waits Delay seconds, then plays the attached AudioSource and sets the main
 * camera's DigitalGlitch intensity to DesiredIntensity for Duration seconds before stopping the
 * sound and zeroing the intensity. Only one glitch coroutine is kept at a time. Disabling stops it
 * and resets both sound and intensity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GlitchController : MonoBehaviour
{
    public float Delay = 1.5f;
    public float Duration = 1.0f;
    public float DesiredIntensity = 0.2f;
    AudioSource audioSource;
    IEnumerator glitchRoutineObj;

    private void OnEnable()
    {
        audioSource = GetComponent<AudioSource>();
        enableGlitch(Delay);
    }

    void enableGlitch(float delay)
    {
        if (glitchRoutineObj != null)
        {
            StopCoroutine(glitchRoutineObj);
        }

        glitchRoutineObj = enableGlitchRoutine(Delay);
        StartCoroutine(glitchRoutineObj);
    }

    IEnumerator enableGlitchRoutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        audioSource.Play();
        Camera.main.GetComponent<Kino.DigitalGlitch>().intensity = DesiredIntensity;
        yield return new WaitForSeconds(Duration);
        audioSource.Stop();
        Camera.main.GetComponent<Kino.DigitalGlitch>().intensity = 0f;
        // Clearing the handle at the end tells enableGlitch and OnDisable that no glitch routine
        // is left to stop.
        glitchRoutineObj = null;
    }

    private void OnDisable()
    {
        if (glitchRoutineObj != null)
        {
            StopCoroutine(glitchRoutineObj);
        }
        audioSource.Stop();
        // Camera.main is null when no active camera is tagged MainCamera, so the intensity is
        // reset only when one exists.
        if (Camera.main != null)
        {
            Camera.main.GetComponent<Kino.DigitalGlitch>().intensity = 0f;
        }
    }
}
