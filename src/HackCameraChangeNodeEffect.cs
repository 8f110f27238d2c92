/*
 * Node effect for the hack ability that switches to NewCamera while the effect is on. On undo it
 * restores the original camera either at once or after UndoDelay seconds through a coroutine,
 * unless DontRevertCamera is set.
 */
using UnityEngine;
using System.Collections;
using Evdarel;
using Evdarel.CameraManagement;

public class HackCameraChangeNodeEffect : AbilityNodeEffect
{
    public GameObject NewCamera;

    public bool DontRevertCamera;

    public override string GetName { get { return "HackCameraChangeNodeEffect"; } }

    public float UndoDelay = 3f;

	override public void GameStart ()
    {
        if (NewCamera == null)
        {
			Debug.LogWarning(gameObject.name + " has TerminalCameraChangeNodeEffect but no VirtualCamera defined.");
        }
        // The inspector trigger list is replaced with HACK alone.
        TriggerOnAbility.Clear();
        TriggerOnAbility.Add(Evdarel.AbilityModel.AbilityTypeEnum.HACK);
        base.GameStart();
    }

    public override void ReallyDoEffect(IActor actor)
    {
        // A revert still pending from an earlier undo must not switch back while this is active.
        StopAllCoroutines();
        CameraManager.Instance.ChangeTo(NewCamera);
    }

    public override void ReallyUndoEffect(IActor actor, bool byPassEverything = false)
    {
        // A zero or negative delay reverts at once; the default of 3 waits three seconds.
        if (UndoDelay <= 0)
        {
            if (!DontRevertCamera)
            {
                CameraManager.Instance.RevertToOriginal();
            }
        }
        else
        {
            // byPassEverything is not read here, so DontRevertCamera always blocks the revert.
            if (!DontRevertCamera)
            {
                StartCoroutine(delayedUndo(UndoDelay));
            }
        }
    }

    private IEnumerator delayedUndo(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Checked again after the wait, so setting the flag during the delay still prevents the
        // revert.
        if (!DontRevertCamera)
        {
            CameraManager.Instance.RevertToOriginal();
        }
    }
}
