/*
 * Each frame, turns the actor's change in local position into animator floats: the squared
 * horizontal speed becomes PlanarVelocity and a scaled vertical term becomes VerticalVelocity. It
 * can also scale playback speed. Start caches the animator from an IActor in the children, and
 * Update does nothing if none was found.
 */
using Evdarel;
using UnityEngine;

public class AnimatorParameterMapper : MonoBehaviour
{
    public float Multiplier = 100f;
    private IActor actor;
    private Animator myAnimator;

    public bool MapAnimationSpeed;
    private bool hasAnimator;

    private Vector3 planar;
    private float vertical;
    private Vector3 vel, lastPos;

    void Start()
    {
        actor = GetComponentInChildren<Evdarel.IActor>();
        myAnimator = actor.MyAnimator;
        if (myAnimator != null)
            hasAnimator = true;
    }


    // Update is called once per frame
    void Update()
    {
        if (!hasAnimator)
            return;
        // lastPos minus the current position points against the motion. With Multiplier 100, a
        // rise of 0.001 per frame gives vel.y -0.1 and vertical 1. On the first frame lastPos is
        // still zero, so the delta is the whole local position.
        vel = (lastPos - actor.MyTransform.localPosition) * Multiplier;
        planar = vel;
        planar.y = 0;
        vertical = vel.y * -Multiplier / 10f;
        if (myAnimator.ContainsParam("PlanarVelocity"))
            myAnimator.SetFloat("PlanarVelocity", planar.sqrMagnitude);
        if (myAnimator.ContainsParam("VerticalVelocity"))
            myAnimator.SetFloat("VerticalVelocity", vertical);
        if (MapAnimationSpeed &&
            (planar.sqrMagnitude > 0.1f || vertical > 0.1f))
        {
            MapAnimationClipSpeed(planar.sqrMagnitude + vertical);
        }
        else
            myAnimator.speed = 1f;
        lastPos = actor.MyTransform.localPosition;
    }

    void MapAnimationClipSpeed(float speed)
    {
        // The combined speed from 0 to 5 maps to a playback speed from 0 to 1, clamped at both
        // ends; for example, 2.5 gives 0.5.
        var t = Mathf.InverseLerp(0, 5, speed);
        myAnimator.speed = t;
    }
}
