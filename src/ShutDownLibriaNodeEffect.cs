/*
 * Sends the linked DataCenterController either a pulse or an explosion when the effect fires.
 * PulseOnly chooses which one, and ChangeCam is passed only to the pulse. Undoing the effect does
 * nothing.
 */
using Evdarel;
using UnityEngine;

public class ShutDownLibriaNodeEffect : NodeEffect
{
    public bool PulseOnly;
    public DataCenterController DataCenter;
    public bool ChangeCam;
    public override string GetName
    {
        get
        {
            return "ShutDownLibriaNodeEffect";
        }
    }

    public override void ReallyDoEffect(IActor actor)
    {
        Debug.Log("Do something");
        if(PulseOnly)
        {
            Debug.Log("Pulse");
            DataCenter.Pulse(ChangeCam);
        }else
        {
            Debug.Log("Explode");
            DataCenter.Explode();
        }
       
    }

    public override void ReallyUndoEffect(IActor actor)
    {
        
    }
}
