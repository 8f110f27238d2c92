/*
 * Activates TerminalToActivate whenever an actor enters the node. With DontTriggerOnReset, the
 * player's first entry onto its own start node is swallowed and sets resetFlag, so later entries
 * activate the terminal. ResetMe clears the flag to arm the skip again, and leaving the node sets
 * it.
 */
using UnityEngine;
using Evdarel;

/// <summary>
/// Uses any terminal immediately, unless it is the reset start node and should not trigger on reset
/// </summary>
public class AutoTerminalNodeEffect : NodeEffect
{
    public TerminalView TerminalToActivate;

    public bool DontTriggerOnReset;
    private bool resetFlag = false;

    public AutoTerminalNodeEffect()
        : base()
    {
    }

    public override string GetName
    {
        get { return "AutoTerminalNodeEffect"; }
    }


    public override void ReallyDoEffect(IActor actor)
    {
        if(actor is PlayerView)
        {
            PlayerView player = actor as PlayerView;
            // All three conditions must hold: the actor is the player, this node is its StartNode,
            // and the skip is still armed.
            if(player.StartNode == myNode as NodeView && DontTriggerOnReset && !resetFlag)
            {
                resetFlag = true;
                return;
            }
        }
        TerminalToActivate.UseTerminalMe();
    }

    public override void ResetMe(bool hardreset = false)
    {
        resetFlag = false;
        base.ResetMe(hardreset);
    }

    public override void ReallyUndoEffect(IActor actor) {
        resetFlag = true;
    }

   
}
