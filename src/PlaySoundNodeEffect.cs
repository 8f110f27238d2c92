/*
 * Plays the Sound clip through the AudioSource on the same object when the node effect fires.
 * Undoing the effect does nothing.
 */
using UnityEngine;
using Utils.Helpers;

[RequireComponent(typeof(AudioSource))]
public class PlaySoundNodeEffect : NodeEffect
{
    AudioSource source;
    public AudioClip Sound;
    public bool Loop;
    public bool RandomPitch;

    public override string GetName
    {
        get
        {
            return "PlaySoundNodeEffect";
        }
    }

    public override void Awake()
    {
        // Loop is copied to the source once, at Awake, and autoplay is turned off so the clip only
        // sounds when the effect fires.
        source = GetComponent<AudioSource>();
        source.loop = Loop;
        source.playOnAwake = false;
        base.Awake();
    }

    public override void ReallyDoEffect(Evdarel.IActor actor)
    {
        Debug.Log("play sound");
        source.pitch = 0;
        AudioHelper.RandomizePitch(source, -.2f, .2f);
        // The clip is assigned on every play.
        source.clip = Sound;
        source.Play();
    }

    public override void ReallyUndoEffect(Evdarel.IActor actor)
    {
        
    }
}
