/*
 * Node effect for terminal access that switches to NewCamera while the effect is on. On undo it
 * restores the original camera at once or after UndoDelay seconds, unless DontRevertCamera is set.
 * ReallyDoEffect does not stop coroutines, so a delayed revert started by an earlier undo still
 * fires after the effect is retriggered.
 */
using UnityEngine;
using System.Collections;
using Evdarel;
using Evdarel.CameraManagement;

public class TerminalCameraChangeNodeEffect : AbilityNodeEffect
{
    public GameObject NewCamera;

    public bool DontRevertCamera;

    public override string GetName { get { return "TerminalCameraChangeNodeEffect"; } }

    public float UndoDelay = 3f;

    override public void GameStart()
    {
        if (NewCamera == null)
        {
            Debug.LogWarning(gameObject.name + " has TerminalCameraChangeNodeEffect but no VirtualCamera defined.");
        }
        TriggerOnAbility.Clear();
        // The inspector trigger list is replaced with TERMINAL_ACCESS alone.
        TriggerOnAbility.Add(Evdarel.AbilityModel.AbilityTypeEnum.TERMINAL_ACCESS);
        base.GameStart();
    }

    public override void ReallyDoEffect(IActor actor)
    {
        CameraManager.Instance.ChangeTo(NewCamera);
    }

    public override void ReallyUndoEffect(IActor actor, bool byPassEverything = false)
    {
        // A zero or negative delay reverts immediately; byPassEverything is not consulted.
        if (UndoDelay <= 0)
        {
            if (!DontRevertCamera)
            {
                CameraManager.Instance.RevertToOriginal();
            }
        }
        else
        {
            if (!DontRevertCamera)
            {
                StartCoroutine(delayedUndo(UndoDelay));
            }
        }
    }

    private IEnumerator delayedUndo(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Rechecked after the wait so that a flag set during the delay still keeps the new camera.
        if (!DontRevertCamera)
        {
            CameraManager.Instance.RevertToOriginal();
        }
    }
}
