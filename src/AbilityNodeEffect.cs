/*
 * Base node effect that fires when an actor arrives with a listed ability selected. GameStart
 * caches the node's INode and, if a Resources prefab named GetName plus "_Visual" exists, spawns
 * it centred on this object. DoEffect checks the once-only flag, the enabled state and the actor's
 * selected ability, then marks the effect triggered and on, and calls the ReallyDoEffect hook.
 * UndoEffect and CheckNodeEffect lead to ReallyUndoEffect, which subclasses override.
 */
using UnityEngine;
using System.Collections.Generic;
using Evdarel;

public class AbilityNodeEffect : MonoListener
{
    protected INode myNode;

    public bool OnlyTriggerOnce;

    /// <summary>
    /// Set by the first successful DoEffect and cleared only by a hard reset, so a soft reset keeps
    /// an OnlyTriggerOnce effect spent.
    /// </summary>
    protected bool triggered;

    private GameObject visualPrefab;
    private GameObject visualEffect;

    public List<AbilityModel.AbilityTypeEnum> TriggerOnAbility;

    /// <summary>
    /// True between DoEffect and UndoEffect; CheckNodeEffect does nothing while it is false.
    /// </summary>
    private bool isOn;

    public virtual string GetName { get { return "No Effect"; } }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    override public void GameStart()
    {
        myNode = GetComponent<INode>();
        // The base name gives the path "No Effect_Visual"; subclasses get their own path by
        // overriding GetName.
        visualPrefab = (GameObject) Resources.Load(GetName + "_Visual", typeof(GameObject));
        if (visualPrefab != null)
        {
            visualEffect = Instantiate(visualPrefab, transform.position, Quaternion.identity);
            visualEffect.transform.SetParent(transform, true);
            visualEffect.transform.localPosition = Vector3.zero;
            visualEffect.transform.localScale = Vector3.one;
        }
        base.GameStart();
    }

    override public void ResetMe(bool hardreset = false)
    {
        if (hardreset)
        {
            triggered = false;
        }
        base.ResetMe(hardreset);
    }

    public void CheckNodeEffect(IActor actor)
    {
        if (!isOn) return;

        PlayerView pv = (PlayerView)actor;
        // Undoes with byPassEverything set when no ability is selected or the selected one is not
        // in TriggerOnAbility.
        if (pv.SelectedAbility == null || !TriggerOnAbility.Contains(pv.SelectedAbility.MyAbility))
        {
            UndoEffect(actor, true);
        }
    }

    public virtual void DoEffect(IActor actor)
    {
        if (triggered && OnlyTriggerOnce) return;
        if (!this.enabled) return;

        PlayerView pv = (PlayerView)actor;
        if (!TriggerOnAbility.Contains(pv.SelectedAbility.MyAbility))
        {
            return;
        }

        triggered = true;
        isOn = true;
        ReallyDoEffect(actor);
    }

    public virtual void UndoEffect(IActor actor, bool byPassEverything = false)
    {
        if (!this.enabled) return;
        // triggered is not cleared here, so once the effect has fired, every later undo reaches
        // the hook again.
        if (triggered)
        {
            isOn = false;
            ReallyUndoEffect(actor, byPassEverything);
        }

    }

    public virtual void ReallyDoEffect(IActor actor)
    {
    }

    public virtual void ReallyUndoEffect(IActor actor, bool byPassEverything = false)
    {

    }
}
