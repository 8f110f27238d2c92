/*
 * Range variant of the detector mesh coloring: sentinels use SwayColor, cameras use
 * PossibleSwayColor, and every other owner, drones included, gets blue.
 */
using UnityEngine;
using Evdarel;

public class DetectorRangeMesh : DetectorMesh {

    public override void SetColors(IActor actor, Material mat)
    {
        Color col = Color.blue;
        if (owner is SentinelView) col = (owner as SentinelView).runtimeModel.SwayColor;
        else if (owner is CameraView) col = (owner as CameraView).runtimeModel.PossibleSwayColor;
        var col2 = col;
        col2.a = 0.1f;
        MR.material.SetColor("_Color", col);
    }

}
