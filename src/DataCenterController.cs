/*
 * Drives the emission glow, sounds, particles and camera switches of a set of data-center meshes.
 * Pulse runs one glow flash timed to the pulse clip. ShutDown runs NumberOfPulses flashes, then
 * plays the shutdown sound, starts the start particles and runs a long fade to OffColor. Explode
 * plays only the shutdown effects and switches cameras once the particles have run. Each coroutine
 * is kept in a field, so a new call stops the previous run of the same kind; the two kinds use
 * separate handles, so both can run at once and write _EmissionColor.
 */
using UnityEngine;
using System.Collections;

public class DataCenterController : MonoBehaviour {

    /// <summary>
    /// Emission color of the first material of the first renderer, read in Awake; every pulse
    /// multiplies it by 7 to get the peak color.
    /// </summary>
    private Color origColor;


    public MeshRenderer[] MainDataCenters;
    public AnimationCurve PulseEasing;

    public ParticleSystem[] StartParticles;
    public ParticleSystem[] EndParticles;

    public AudioClip PulseSound;
    public AudioClip ShutDownSound;
    private AudioSource source;

    public int NumberOfPulses = 3;
    /// <summary>
    /// Overwritten with PulseSound.length each time a pulse routine starts, so a flash lasts as
    /// long as the clip: half of it rising and half falling.
    /// </summary>
    public float PulseDuration = 0.5f;
    public Color OffColor;

    public GameObject CameraOnShutDownStart;
    public GameObject CameraOnShutDownFinished;

    /// <summary>
    /// Handles of the running coroutines, kept so that Pulse and ShutDown can stop the previous run
    /// before starting another.
    /// </summary>
    private IEnumerator singlePulse;
    private IEnumerator pulseRoutineObject;

    void Awake()
    {
        origColor = MainDataCenters[0].materials[0].GetColor("_EmissionColor");
        source = GetComponent<AudioSource>();
    }

    void Start()
    {
        
    }


    public void ShutDown()
    {
        if (pulseRoutineObject != null) StopCoroutine(pulseRoutineObject);
        pulseRoutineObject = pulseLinesRoutine();
        // The routine calls source.Play() for each flash, so the clip has to be set here first.
        source.clip = PulseSound;
        StartCoroutine(pulseRoutineObject);
    }

    public void Explode()
    {
        source.PlayOneShot(ShutDownSound);
        // Ends up holding the duration of the last system in StartParticles, and the camera switch
        // waits twice that long. A last duration of 3 s switches after 6 s; an empty array
        // switches without delay.
        var parStop = 0f;
        foreach (var ps in StartParticles)
        {
            parStop = ps.duration;
            ps.Play();
        }

        Invoke("resetCam",parStop*2);
        
    }

    private void resetCam()
    {
        CameraOnShutDownFinished.SetActive(true);
        CameraOnShutDownStart.SetActive(false);
    }


    public void Pulse(bool changeCam = false)
    {
        if (changeCam) CameraOnShutDownStart.SetActive(true);
        if(singlePulse!=null)StopCoroutine(singlePulse);
        singlePulse = PulseRoutine();
        StartCoroutine(singlePulse);
    }

    IEnumerator PulseRoutine()
    {
        var emissionMats = new Material[MainDataCenters.Length];

        for (int i = 0; i < MainDataCenters.Length; i++)
        {
            emissionMats[i] = MainDataCenters[i].materials[0];
        }

        var overshootColor = origColor * 7f;
        PulseDuration = PulseSound.length;
        source.clip = PulseSound;

        source.Play();

            for (float t = 0f; t < PulseDuration / 2; t += Time.deltaTime)
            {
                // InverseLerp maps t into 0..1 for the easing curve. With a 1 s clip each half
                // runs 0.5 s, and t of 0.25 gives 0.5.
                var triggerValue = Mathf.InverseLerp(0f, PulseDuration / 2f, t);
                var easeValue = PulseEasing.Evaluate(triggerValue);
                var newCol = Color.Lerp(origColor, overshootColor, easeValue);
                for (int i = 0; i < MainDataCenters.Length; i++)
                {
                    emissionMats[i].SetColor("_EmissionColor", newCol);
                }
                yield return null;
            }

        for (int i = 0; i < MainDataCenters.Length; i++)
        {
            emissionMats[i].SetColor("_EmissionColor", origColor);
        }

        for (float t = 0f; t < PulseDuration / 2; t += Time.deltaTime)
            {
                var triggerValue = Mathf.InverseLerp(0f, PulseDuration / 2f, t);
                var easeValue = PulseEasing.Evaluate(triggerValue);
                var newCol = Color.Lerp(overshootColor, OffColor, easeValue);
            for (int i = 0; i < MainDataCenters.Length; i++)
            {
                emissionMats[i].SetColor("_EmissionColor", newCol);
            }
            yield return null;
            }

        for (int i = 0; i < MainDataCenters.Length; i++)
        {
            emissionMats[i].SetColor("_EmissionColor", OffColor);
        }

        // Cleared so that a later Pulse does not try to stop a coroutine that has already
        // finished.
        singlePulse = null;
    }

    IEnumerator pulseLinesRoutine()
    {
        var emissionMats = new Material[MainDataCenters.Length];

        for (int i = 0; i < MainDataCenters.Length; i++)
        {
            emissionMats[i] = MainDataCenters[i].materials[0];
        }

        var overshootColor = origColor * 7f;
        PulseDuration = PulseSound.length;

        // Each flash plays the clip once, eases from OffColor up to the peak over half the clip's
        // length, then eases from the peak toward OffColor over the other half.
        for (int i = 0; i < NumberOfPulses; i++)
        {
            source.Play();
            for (float t = 0f; t < PulseDuration / 2; t += Time.deltaTime)
            {
                var triggerValue = Mathf.InverseLerp(0f, PulseDuration / 2f, t);
                var easeValue = PulseEasing.Evaluate(triggerValue);
                var newCol = Color.Lerp(OffColor, overshootColor, easeValue);
                for (int j = 0; j < MainDataCenters.Length; j++)
                {
                    emissionMats[j].SetColor("_EmissionColor", newCol);
                }
                yield return null;
            }

            for (int j = 0; j < MainDataCenters.Length; j++)
            {
                emissionMats[j].SetColor("_EmissionColor", origColor);
            }

            for (float t = 0f; t < PulseDuration / 2; t += Time.deltaTime)
            {
                var triggerValue = Mathf.InverseLerp(0f, PulseDuration / 2f, t);
                var easeValue = PulseEasing.Evaluate(triggerValue);
                var newCol = Color.Lerp(overshootColor, OffColor, easeValue);
                for (int j = 0; j < MainDataCenters.Length; j++)
                {
                    emissionMats[j].SetColor("_EmissionColor", newCol);
                }
                yield return null;
            }

            for (int j = 0; j < MainDataCenters.Length; j++)
            {
                emissionMats[j].SetColor("_EmissionColor", origColor);
            }
        }



        source.PlayOneShot(ShutDownSound);
        var partDuration = 0f;
        foreach (var ps in StartParticles)
        {
            partDuration = ps.duration;
            ps.Play();
        }

        // Starts at -1.5, and InverseLerp clamps values below 0, so the color holds at the curve's
        // start value for 1.5 s before the fade. A 2 s particle duration makes this whole step
        // last 3.5 s.
        for (float t = -1.5f; t < partDuration; t += Time.deltaTime)
        {
            var triggerValue = Mathf.InverseLerp(0f, partDuration, t);
            var easeValue = PulseEasing.Evaluate(triggerValue);
            var newCol = Color.Lerp(overshootColor, OffColor, easeValue);
            for (int i = 0; i < MainDataCenters.Length; i++)
            {
                emissionMats[i].SetColor("_EmissionColor", newCol);
            }

            yield return null;
        }



        for (int i = 0; i < MainDataCenters.Length; i++)
        {
            emissionMats[i].SetColor("_EmissionColor", OffColor);
        }
    }

}
