/*
 * Starts the actor's Jump animation on arrival, and clears it on the player when the player next
 * reaches a node.
 */
using System.Collections;
using UnityEngine;
using Evdarel;

public class JumpNodeEffect : NodeEffect
{
    public void Start()
    {

    }

    void Update()
    {

    }

    public override string GetName
    {
        get
        {
            return "JumpNodeEffect";
        }
    }

    public override void ReallyDoEffect(IActor actor)
    {
        actor.MyAnimator.SetBool("Jump", true);
        // The handler is added on every trigger and removes itself after its first call.
        GameView.Instance.Player.OnNodeReached += onNodeReached;
    }

    public override void ReallyUndoEffect(IActor actor)
    {

    }

    private void onNodeReached(INode node)
    {
        //Only works if node is base type - nobody will mess up jump nodes, right ...
        setFalseImmediately(GameView.Instance.Player);

        GameView.Instance.Player.OnNodeReached -= onNodeReached;
    }


    private void setFalse(IActor a)
    {
        StartCoroutine(setFalseRoutine(a));
    }

    private void setFalseImmediately(IActor a)
    {
        a.MyAnimator.SetBool("Jump", false);
    }

    /// <summary>
    /// Clears Jump after half a second, but only if the animator exists and has a Jump parameter.
    /// </summary>
    IEnumerator setFalseRoutine(IActor a)
    {
        yield return new WaitForSeconds(.5f);

        if (a.MyAnimator != null && ClassExtensions.ContainsParam(a.MyAnimator, "Jump"))
        {
            a.MyAnimator.SetBool("Jump", false);
        }
        yield break;
    }
}
