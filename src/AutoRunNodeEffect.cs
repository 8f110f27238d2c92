/*
 * Sends the entering actor to TargetNode with swipe input unpaused. Swiping is paused again once
 * the player reports reaching a node. The handler unsubscribes itself on that first arrival, and
 * the actor is cast to PlayerView throughout.
 */
using UnityEngine;
using Evdarel;

/// <summary>
/// Lets the actor run to the target node
/// </summary>
public class AutoRunNodeEffect : NodeEffect
{
    public NodeView TargetNode;

    private bool triggeredOutsideGame;

    /// <summary>
    /// The actor from the latest entry, which onReached uses to unsubscribe and re-pause.
    /// </summary>
    private IActor act;

    public AutoRunNodeEffect()
        : base()
    {
    }

    public override string GetName
    {
        get { return "AutoRunNodeEffect"; }
    }

    public override void ReallyDoEffect(IActor actor)
    {

        act = actor;

        (act as PlayerView).SetSwipePause(false);
        actor.GoTo(TargetNode);
        (actor as PlayerView).OnNodeReached += onReached;

    }

    public override void ReallyUndoEffect(IActor actor)
    {

    }

    private void onReached(INode node)
    {
        if(act != null)
        {
            (act as PlayerView).OnNodeReached -= onReached;
        }

        (act as PlayerView).SetSwipePause(true);
    }

}
