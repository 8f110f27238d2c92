/*
 * Parents the arriving actor to NewRootObject, keeping its world position, and tells it about any
 * movable or rotatable object there. Leaving unparents the actor unless DontUnparent is set.
 */
using Evdarel;
using UnityEngine;

public class ParentToObjectNodeEffect : NodeEffect
{
    public Transform NewRootObject;

    public bool DontUnparent = false;

    public override string GetName
    {
        get
        {
            return "ParentToObjectNodeEffect";
        }
    }

    public override void DoEffect(IActor actor, bool linearTrigger = false)
    {
        // Returns once triggered, whatever OnlyTriggerOnce says. Only UndoEffect clears the flag,
        // so with DontUnparent the effect fires a single time.
        if (triggered)
            return;

        triggered = true;

        actor.MyTransform.SetParent(NewRootObject, true);

        if (NewRootObject.GetComponent<MovableObjectView>() != null)
        {
            actor.SetActorParent(NewRootObject.GetComponent<MovableObjectView>());
        }

        // When both components are present, the rotatable object is passed to SetActorParent
        // second.
        if (NewRootObject.GetComponent<RotatableObjectView>() != null)
        {
            actor.SetActorParent(NewRootObject.GetComponent<RotatableObjectView>());
        }
    }

    public override void UndoEffect(IActor actor)
    {
        if (actor != null && !DontUnparent)
        {
            triggered = false;
            actor.MyTransform.SetParent(null);
            actor.SetActorParent(null);
        }
    }
}
