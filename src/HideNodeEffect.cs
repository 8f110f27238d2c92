/*
 * Hides an actor on arrival and unhides it on leaving. Awake marks the node as safe.
 */
using UnityEngine;
using Evdarel;

public class HideNodeEffect : NodeEffect
{
    public override void Awake()
    {
        base.Awake();
        GetComponent<NodeView>().IsSafeNode = true;
    }

    public override string GetName
    {
        get
        {
            return "HideNodeEffect";
        }
    }

    /// <summary>
    /// Replaces all base checks, so any actor type is hidden. Only OnlyTriggerOnce, after a first
    /// use, stops it.
    /// </summary>
    public override void DoEffect(IActor actor, bool linearTrigger = false)
    {
        if (triggered && OnlyTriggerOnce)
            return;

        triggered = true;
        actor.Hide();
    }

    /// <summary>
    /// Ignores triggered, so every leave unhides the actor.
    /// </summary>
    public override void UndoEffect(IActor actor)
    {
        if (actor != null)
        {
            actor.Unhide();
        }
        else
        {
            Debug.LogWarning("Actor to unhide is NULL!");
        }
    }
}
