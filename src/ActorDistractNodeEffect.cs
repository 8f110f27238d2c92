/*
 * Distracts a non-player actor that enters this node. The DoEffect override turns away the player,
 * repeat entries when OnlyTriggerOnce is set, disabled components and unlisted previous nodes.
 * ReallyDoEffect then checks the actor's layer and the game state before calling Distract. Leaving
 * the node does nothing here.
 */
using UnityEngine;
using System;
using Evdarel;

/// <summary>
/// Makes a linked actor look at a specific position and stop moving for a while
/// </summary>
public class ActorDistractNodeEffect : NodeEffect
{
    [Tooltip("A Transform which indicates the position the actor will look at when entering this node.")]
    public Transform DistractPosition;

    /// <summary>
    /// Passed unchanged to IActor.Distract, together with DistractPosition.
    /// </summary>
    public float DistractDuration;

    /// <summary>
    /// Only actors whose GameObject layer is in this mask are distracted.
    /// </summary>
    public LayerMask EffectMask;

    public ActorDistractNodeEffect() : base()
    { 
    }

    public override string GetName
    {
        get { return "ActorDistractNodeEffect"; }
    }

    public override void DoEffect(IActor actor, bool linearTrigger = false)
    {
        // The player is turned away before any state changes, so a player visit never sets
        // triggered.
        if(actor is PlayerView)
        {
            return;
        }



        if (triggered && OnlyTriggerOnce)
            return;

        if (!enabled)
            return;

        // A non-empty OnlyIfCommingFrom list limits the effect to actors whose LastNode is in it;
        // an empty list accepts any approach.
        if (OnlyIfCommingFrom.Count > 0)
        {
            if (OnlyIfCommingFrom.Contains(actor.LastNode as NodeView))
            {
                triggered = true;
                ReallyDoEffect(actor);
            }
        }
        else
        {
            triggered = true;
            ReallyDoEffect(actor);
        }

    }


    public override void ReallyDoEffect(IActor actor)
    {
        // Builds the layer's bit and ANDs it with the mask, e.g. layer 8 gives 1 << 8 = 256; a
        // result of zero means the layer is not selected. By this point triggered has already been
        // set, even when this check rejects the actor.
        if (((1 << actor.MyTransform.gameObject.layer) & EffectMask) == 0)
            return;

        if (!actor.CanBeDistracted || GameView.Instance.CurrentState != GameController.State.GAME_SCREEN)
            return;

        actor.Distract(DistractPosition, DistractDuration);
    }



    public override void ReallyUndoEffect(IActor actor)
    {
    }
}
