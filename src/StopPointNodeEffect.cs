using Evdarel;
using UnityEngine;

public class StopPointNodeEffect : NodeEffect
{
    // Use this for initialization
    public void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public override string GetName
    {
        get
        {
            return "StopPointNodeEffect";
        }
    }

    public override void ReallyDoEffect(IActor actor)
    {
        // Stops the actor from running when it reaches this node; undo does nothing, so the actor
        // stays stopped.
        actor.UnRunMe();
    }

    public override void ReallyUndoEffect(IActor actor)
    {
    }
}
