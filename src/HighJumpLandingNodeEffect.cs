/*
 * Makes ObjectToLetBounce bob vertically whenever the effect fires. BounceIt keeps a single
 * coroutine running. The routine moves the object along a sine wave whose amplitude eases from
 * StartBounceAmplitude to zero over BounceDuration, then puts it back at its rest position.
 */
using UnityEngine;
using System.Collections;
using Evdarel;

public class HighJumpLandingNodeEffect : NodeEffect
{
    public GameObject ObjectToLetBounce;
    public float BounceDuration = 2f;
    public AnimationCurve SinusEasing;

    public float BounceFrequency = 1.0f;
    public float StartBounceAmplitude = 2f;

    public void Start()
    {

    }

    void Update()
    {

    }

    public override string GetName
    {
        get
        {
            return "HighJumpLandingNodeEffect";
        }
    }

    IEnumerator routine;
    /// <summary>
    /// Captured only when no bounce is running, so interrupting a bounce midway does not take the
    /// displaced position as the new rest.
    /// </summary>
    Vector3 restPos;
    public override void ReallyDoEffect(IActor actor)
    {
        BounceIt();
    }

    public override void ReallyUndoEffect(IActor actor)
    {
        
    }

    /// <summary>
    /// Stops any running bounce first so two routines do not move the object at once. The new
    /// bounce keeps the rest position of the one it interrupts.
    /// </summary>
    void BounceIt()
    {
        if (routine != null)
          StopCoroutine(routine);
        else
          restPos = ObjectToLetBounce.transform.position;

        routine = BounceItRoutine();
        StartCoroutine(routine);
    }

    IEnumerator BounceItRoutine()
    {
        var originalPos = restPos;
        var newPos = originalPos;

        float bounce = StartBounceAmplitude;
        var sinY = Mathf.Sin(0) * bounce;
        newPos.y = originalPos.y - sinY;

        for (float t = 0; t < BounceDuration; t += Time.deltaTime)
        {
            var value = Mathf.InverseLerp(0, BounceDuration, t);
            var eased = SinusEasing.Evaluate(value);


            bounce = Mathf.Lerp(StartBounceAmplitude, 0f, eased);

            // The sine takes t in seconds times BounceFrequency as radians, so with frequency 1
            // one cycle lasts about 6.28 seconds. y is the rest height minus the sine, so the
            // first movement is downward.
            sinY = Mathf.Sin(t * BounceFrequency) * bounce;

            newPos.y = originalPos.y - sinY;

            this.ObjectToLetBounce.transform.position = newPos;

            yield return null;
        }

        ObjectToLetBounce.transform.position = originalPos;
        // Cleared so that the next BounceIt reads a fresh rest position.
        routine = null;
    }

}
