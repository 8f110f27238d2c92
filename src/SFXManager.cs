/*
 * Finds named mixer groups in Awake and stores them in static fields, so other code can route
 * audio without holding this manager. It keeps the first instance as Instance.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

public class SFXManager : MonoBehaviour
{
    public AudioMixer Mixer;
    public static AudioMixerGroup SFXGroup, VocalGroup, MusicGroup, SFXAmbient, SFXUI, Meta;

    public static SFXManager Instance;

    public AudioClip CheckpointReachedSound;
    public AudioClip LevelFinishedSound;
    [Header("SFX Clips")]
    public AudioClip ConfirmPositiv;
    public AudioClip ConfirmNeutral ;
    public AudioClip AbortNegativ;

    private void Awake()
    {
        if(Instance == null)
        {
            Instance = this;
        }
        // Every Awake reassigns the static groups, even when Instance already holds another
        // manager. FirstOrDefault leaves a group null when no name matches.
        SFXGroup = Mixer.FindMatchingGroups("SFX").FirstOrDefault();

        SFXAmbient = Mixer.FindMatchingGroups("Ambient").FirstOrDefault();
        SFXUI = Mixer.FindMatchingGroups("UI").FirstOrDefault();

        VocalGroup = Mixer.FindMatchingGroups("Vocals").FirstOrDefault();
        MusicGroup = Mixer.FindMatchingGroups("Music").FirstOrDefault();
        Meta = Mixer.FindMatchingGroups("Meta_Dev").FirstOrDefault();
    }



}
