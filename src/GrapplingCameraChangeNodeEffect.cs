/*
 * Node effect for the grappling hook. When triggered, it switches to NewCamera and, for an
 * animated actor, flags the animator and turns the actor toward the first highlighted grappling
 * node. On undo it restores the original camera unless DontRevertCamera is set, and a bypassing
 * undo overrides that flag.
 */
using UnityEngine;
using System.Collections.Generic;
using Evdarel;
using Evdarel.CameraManagement;

public class GrapplingCameraChangeNodeEffect : AbilityNodeEffect
{
    public List<GrapplingNode> GrapplingNodesToHighlight;

    public GameObject NewCamera;

    public bool DontRevertCamera;

    public override string GetName { get { return "GrapplingCameraChangeNodeEffect"; } }

	override public void GameStart ()
    {
        if (NewCamera == null)
        {
            Debug.LogWarning(gameObject.name + " has GrapplingCameraChangeNodeEffect but no VirtualCamera defined.");
        }
        // Whatever trigger list was set in the inspector is replaced with GRAPPLINGHOOK alone
        // before the base start runs.
        TriggerOnAbility.Clear();
        TriggerOnAbility.Add(Evdarel.AbilityModel.AbilityTypeEnum.GRAPPLINGHOOK);
        base.GameStart();
    }

    public override void ReallyDoEffect(IActor actor)
    {
        CameraManager.Instance.ChangeTo(NewCamera);

        if (actor.MyAnimator != null)
        {
            actor.MyAnimator.SetBool("GrapplingReady", true);
            // With an animated actor, the list needs at least one node, because only the first
            // entry is read.
            Vector3 gn_pos = GrapplingNodesToHighlight[0].transform.position;
            // The target height is matched to the actor, so the look rotation only turns around
            // the vertical axis and never pitches.
            gn_pos.y = actor.MyTransform.position.y;
            Vector3 actor_to_gn_dir = gn_pos - actor.MyTransform.position;
            Quaternion rotQ = Quaternion.LookRotation(actor_to_gn_dir, Vector3.up);
            actor.SetManualLookDir(rotQ);
            ((PlayerView)actor).Rotate(3f);
        }
    }

    public override void ReallyUndoEffect(IActor actor, bool byPassEverything = false)
    {
        // byPassEverything, passed by CheckNodeEffect when the ability is deselected, forces the
        // revert even when DontRevertCamera is set.
        if (!DontRevertCamera || byPassEverything)
        {
            CameraManager.Instance.RevertToOriginal();
        }
    }
}
