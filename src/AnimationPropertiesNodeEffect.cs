/*
 * Applies a configured set of Animator parameters when an actor enters and, if
 * RevertToOriginalOnLeave is set, restores them on leave. On entry, ReallyDoEffect first snapshots
 * the layer-0 state hash and the current values of the same parameters into oldParameterSet, then
 * applies NewParameterSet. On leave, ReallyUndoEffect applies that snapshot and cross-fades back
 * to the saved state. The snapshot lives in instance fields, not per actor, so a second entry
 * before leaving overwrites it.
 */
using Evdarel;
using UnityEngine;

/// <summary>
/// Sets up properties of the animator for effects
/// </summary>
public class AnimationPropertiesNodeEffect : NodeEffect
{
    public AnimatorParameterSet NewParameterSet;

    /// <summary>
    /// Filled by SaveParameters only when RevertToOriginalOnLeave is set; every value in it is
    /// stored as a float.
    /// </summary>
    private AnimatorParameterSet oldParameterSet;

    public bool RevertToOriginalOnLeave;
     
    /// <summary>
    /// fullPathHash of layer 0's state at entry, used as the CrossFade target on leave.
    /// </summary>
    private int StateBeforeHash;

    public AnimationPropertiesNodeEffect()
        : base()
    {
    }

    public override string GetName
    {
        get { return "AnimationPropertiesNodeEffect"; }
    }
    public override void ReallyDoEffect(IActor actor)
    {
        if (RevertToOriginalOnLeave)
        {
            // Captured before the new parameters are applied, so the snapshot holds the state from
            // before entry.
            StateBeforeHash = actor.MyAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash;
            SaveParameters(actor.MyAnimator);
        }
        ApplyParameters(actor.MyAnimator, NewParameterSet);
    }
    public override void ReallyUndoEffect(IActor actor)
    {
        if (RevertToOriginalOnLeave)
        {
            ApplyParameters(actor.MyAnimator, oldParameterSet);
            // Uses a normalized transition duration of 0.5 on layer 0 and a normalized time offset
            // of 1, which starts the target state at its end.
            actor.MyAnimator.CrossFade(StateBeforeHash, .5f, 0, 1f);
        }
    }

    private void SaveParameters(Animator anim)
    {
        oldParameterSet = new AnimatorParameterSet();

        // Only parameters named in NewParameterSet are captured, so the revert touches just the
        // parameters this effect changes and skips any the Animator lacks.
        foreach (AnimatorParameterPair pair in NewParameterSet.Parameters)
        {
            if (!anim.ContainsParam(pair.ParameterName))
                continue;

            // Each type is stored as a float: ints widen, bools become 1 or 0, and triggers stay
            // at 0.
            float value = 0;
            switch (pair.Type)
            {
                case AnimatorParameterSet.ParameterType.FLOAT:
                    value = anim.GetFloat(pair.ParameterName);
                    break;
                case AnimatorParameterSet.ParameterType.INT:
                    value = anim.GetInteger(pair.ParameterName);
                    break;
                case AnimatorParameterSet.ParameterType.BOOL:
                    value = anim.GetBool(pair.ParameterName) ? 1 : 0;
                    break;
                // Triggers have no readable value; keeping 0 means ApplyParameters will not fire
                // them on revert.
                case AnimatorParameterSet.ParameterType.TRIGGER:
                    break;

            }
            AnimatorParameterPair newPair = new AnimatorParameterPair(pair.ParameterName, pair.Type, value);
            oldParameterSet.Parameters.Add(newPair);
        }
    }

    private void ApplyParameters(Animator anim, AnimatorParameterSet newSet)
    {

        foreach (AnimatorParameterPair pair in newSet.Parameters)
        {
            // Names the Animator does not define are skipped instead of set.
            if (!anim.ContainsParam(pair.ParameterName))
                continue;

            switch (pair.Type)
            {
                case AnimatorParameterSet.ParameterType.FLOAT:
                    anim.SetFloat(pair.ParameterName, pair.Value);
                    break;
                case AnimatorParameterSet.ParameterType.INT:
                    // INT values are rounded, e.g. 2.6 becomes 3 and 2.4 becomes 2.
                    anim.SetInteger(pair.ParameterName, Mathf.RoundToInt(pair.Value));
                    break;
                case AnimatorParameterSet.ParameterType.BOOL:
                    // Any positive value means true; 0 or a negative value means false.
                    bool active = pair.Value > 0;
                    anim.SetBool(pair.ParameterName, active);
                    break;
                case AnimatorParameterSet.ParameterType.TRIGGER:
                    // A trigger fires only when its value is positive.
                    if (pair.Value > 0)
                        anim.SetTrigger(pair.ParameterName);
                    break;
            }
        }
    }
}
