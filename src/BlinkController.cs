/*
 * Plays back a cheat's input sequence as visual and audio feedback. Each action in the sequence
 * lights its mapped Image in BlinkColor and beeps at that action's pitch, one action after
 * another. Afterwards the sequence label is shown and its clip plays for two seconds. Blink owns
 * the outer sequence coroutine and singleBlink owns the per-action one. Each keeps its running
 * IEnumerator, so a new call can stop the previous run and clear the visuals it left half-faded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Evdarel;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Links one controller action to the Image that lights for it and to the pitch of its beep.
/// </summary>
[Serializable]
public class DisplayMapping
{
    public Evdarel.Interfaces.SequenceCheat.ControllerActions mapping;
    public Image Visual;
    public float Pitch = 1f;
}

public class BlinkController : MonoBehaviour
{
    public List<DisplayMapping> mapping;
    
    public float BlinkDuration;
    public AnimationCurve BlinkEasing;
    public float WaitTime;
    
    private Image lastImage;
    public Color BlinkColor;

    public Text TextDisplay;

    public AudioClip beepSound;
    private AudioSource audioSource;
    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        DebugManager.Instance.RegisterCheatVisualizer(this);
    }

    private IEnumerator blinkRoutineObject = null;
    private IEnumerator singleBlinkRoutineObject = null;
    public void Blink(Evdarel.Interfaces.SequenceCheat sequence)
    {
        // A running sequence is cut off, and every image is made transparent so none stays partly
        // lit.
        if (blinkRoutineObject != null)
        {
            StopCoroutine(blinkRoutineObject);
            hideAll();
        }

        blinkRoutineObject = blinkRoutine(sequence);
        StartCoroutine(blinkRoutineObject);
    }

    private void hideAll()
    {
        foreach (var m in mapping)
        {
            var col = BlinkColor;
            col.a = 0f;
            m.Visual.color = col;
        }
        
    }

    IEnumerator blinkRoutine(Evdarel.Interfaces.SequenceCheat sequence)
    {
        foreach (var action in sequence.ActionSequence)
        {
            singleBlink(action);
            // Waiting the full BlinkDuration plus WaitTime keeps blinks from overlapping; e.g. 0.4
            // s blinks with a 0.1 s WaitTime step to the next action every 0.5 s.
            yield return new WaitForSeconds(BlinkDuration+ WaitTime);
        }
        
        showCheat(sequence.Lable);
        // Volume and pitch are reset here because each beep leaves them at 0.6 and at the last
        // action's pitch.
        audioSource.volume = 1f;
        audioSource.pitch = 1f;
        audioSource.PlayOneShot(sequence.Clip);
        yield return new WaitForSeconds(2f);
        hideCheat();
        blinkRoutineObject = null;
    }

    private void showCheat(string name)
    {
        TextDisplay.text = name;
        TextDisplay.enabled = true;
    }

    private void hideCheat()
    {
        TextDisplay.enabled = false;
    }

    private Image GetImage(Evdarel.Interfaces.SequenceCheat.ControllerActions actions)
    {
        
        // Every action in a sequence needs an entry here. With no match, Find returns null and
        // reading Visual throws NullReferenceException; with several matches, the first one wins.
        return mapping.Find((m) => { return m.mapping.Equals(actions); }).Visual;
    }
    private float GetPitch(Evdarel.Interfaces.SequenceCheat.ControllerActions actions)
    {
        return mapping.Find((m) => { return m.mapping.Equals(actions); }).Pitch;
    }
    private void singleBlink(Evdarel.Interfaces.SequenceCheat.ControllerActions actions)
    {
        if (singleBlinkRoutineObject != null)
        {
            // Only one action blinks at a time, so the interrupted image is forced fully
            // transparent.
            StopCoroutine(singleBlinkRoutineObject);
            var c = BlinkColor;
            c.a = 0f;
            lastImage.color = c;
        }
        


        singleBlinkRoutineObject = singleBlinkRoutine(actions);
        StartCoroutine(singleBlinkRoutineObject);
    }

    private IEnumerator singleBlinkRoutine(Evdarel.Interfaces.SequenceCheat.ControllerActions actions)
    {

        var off = BlinkColor;
        off.a = 0f;
        var on = BlinkColor;


        var pitch = GetPitch(actions);

        lastImage = GetImage(actions);

        float l = 0f;
        float e = 0f;
        for (float f=0f; f< BlinkDuration/2f; f+= Time.deltaTime)
        {
            l = Mathf.InverseLerp(0f, BlinkDuration/2f, f);

            e = BlinkEasing.Evaluate(l);

            lastImage.color = Color.Lerp(off, on, e);
            yield return null;
        }

        // The beep plays at the peak, between the fade-in half and the fade-out half.
        audioSource.pitch = pitch;
        audioSource.volume = 0.6f;
        audioSource.PlayOneShot(beepSound);

        lastImage.color = on;

        for (float f = 0f; f < BlinkDuration/2f; f += Time.deltaTime)
        {
            l = Mathf.InverseLerp(0f, BlinkDuration/2f, f);

            e = BlinkEasing.Evaluate(l);

            lastImage.color = Color.Lerp(on, off, e);
            yield return null;
        }

        lastImage.color = off;
        singleBlinkRoutineObject = null;
    }
}
