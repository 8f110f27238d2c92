/*
 * Sets the actor's speed on entry. With AutoProceed, it also sends the actor on to the first
 * forward connection, or to the first back connection if the forward one leads back to where the
 * actor came from. The two easing coroutines blend the speed frame by frame using TransitionEasing
 * and finish at NewSpeed or at the actor's original speed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using Evdarel;

/// <summary>
/// Changes the actor speed and optionally lets it proceed to the next node.
/// </summary>
public class ChangeSpeedNodeEffect : NodeEffect
{

    public AnimationCurve TransitionEasing;

    public bool AutoProceed;

    /// <summary>
    /// Transition time between the two speeds
    /// </summary>
    [Range(0, 1)]
    public float TransitionDuration = .5f;

    public float NewSpeed = 5;


    /// <summary>
    /// The last blended speed written by the easing coroutines.
    /// </summary>
    private float settingSpeed;

    public ChangeSpeedNodeEffect()
        : base()
    {
    }

    public override string GetName
    {
        get { return "ChangeSpeedNodeEffect"; }
    }




    public override void ReallyDoEffect(IActor actor)
    {
        actor.SetSpeed(NewSpeed);

        if (AutoProceed)
        {
           // First() needs at least one forward connection, and one back connection when the
           // fallback is taken. E.g. if the forward target is A and the actor arrived from A, the
           // back connection's target is chosen instead.
           INode gotoNode= myNode.ForwardConnections.First().targetNode;
            if(gotoNode == actor.LastNode)
            {
                gotoNode = myNode.BackConnections.First().targetNode;
            }

            if (gotoNode != null)
                {
                    actor.GoTo(gotoNode);
                }
        }
    }

    public override void ReallyUndoEffect(IActor actor)
    {
    }

    private System.Collections.IEnumerator speedUp(IActor actor, float duration)
    {
        for (float t = 0; t < duration; t += Time.deltaTime)
        {
            // Maps elapsed time to 0..1, e.g. t = 0.25 with a duration of 0.5 gives 0.5, which the
            // curve then reshapes.
            float normalizedTime = Mathf.InverseLerp(0, duration, t);
            float tween = TransitionEasing.Evaluate(normalizedTime);

            // Lerps from the current speed each frame, so the starting point moves as the speed
            // changes and the approach compounds toward NewSpeed.
            settingSpeed = Mathf.Lerp(actor.CurrentSpeed, NewSpeed, tween);
            actor.SetSpeed(settingSpeed);
            yield return null;
        }
        // Sets NewSpeed exactly, because the loop exits before t reaches the duration.
        actor.SetSpeed(NewSpeed);
    }

    private System.Collections.IEnumerator speedDown(IActor actor, float duration)
    {
        for (float t = 0; t < duration; t += Time.deltaTime)
        {
            float normalizedTime = Mathf.InverseLerp(0, duration, t);
            float tween = TransitionEasing.Evaluate(normalizedTime);

            settingSpeed = Mathf.Lerp(actor.CurrentSpeed, actor.OriginalSpeed, tween);
            actor.SetSpeed(settingSpeed);
            yield return null;
        }

        // ResetSpeed runs after the original speed has been set explicitly.
        actor.SetSpeed(actor.OriginalSpeed);
        actor.ResetSpeed();

    }
}
