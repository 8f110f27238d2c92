/*
 * Base class for node effects. Awake caches the node and attaches an optional visual. DoEffect and
 * UndoEffect filter by actor and condition before calling the overridable ReallyDoEffect and
 * ReallyUndoEffect. The triggered and HasBeenLinearTriggered flags track what has already fired.
 */
using System.Collections.Generic;
using Evdarel;
using UnityEngine;
using Utils.Helpers;

public class NodeEffect : MonoListener
{
    protected INode myNode;
    public bool OnlyTriggerOnce = false;
    /// <summary>
    /// Set on every successful DoEffect. With OnlyTriggerOnce, it blocks later calls until a hard
    /// ResetMe or ResetTriggered clears it.
    /// </summary>
    protected bool triggered = false;

    private GameObject visualPrefab;
    private GameObject visualEffect;

    public List<NodeView> OnlyIfCommingFrom;
    public AudioClip SoundOnReach;
    public AudioClip SoundOnLeave;

    [Range(0, 1)]
    public float LinearTriggerPos = 0;
    /// <summary>
    /// Once set by a call with linearTrigger true, both DoEffect and UndoEffect return at once
    /// until Untrigger clears it.
    /// </summary>
    public bool HasBeenLinearTriggered;

    public bool NeedsArrivalToEnable = true;

    public virtual string GetName
    {
        get
        {
            return "No Effect";
        }
    }

    public virtual void ResetTriggered()
    {
        Debug.Log("Can now be triggered again");
        this.triggered = false;
    }

    public virtual void Awake()
    {
        myNode = GetComponent<INode>();

        // Looks for a Resources prefab named after GetName plus _Visual, for example
        // HideNodeEffect_Visual. If none is found, the node gets no visual.
        visualPrefab = Resources.Load(GetName + "_Visual", typeof(GameObject)) as GameObject;

        if (visualPrefab != null)
        {
            visualEffect = Instantiate(visualPrefab, transform.position, Quaternion.identity);

            visualEffect.transform.SetParent(transform);
            // Reset to the local origin and unit scale after parenting, so the visual sits on the
            // node whatever the parent's transform is.
            visualEffect.transform.localPosition = Vector3.zero;
            visualEffect.transform.localScale = Vector3.one;
        }
    }

    public override void ResetMe(bool hardreset = false)
    {
        if (hardreset)
        {
            triggered = false;
        }
        base.ResetMe(hardreset);
    }

    public void Untrigger()
    {
        this.HasBeenLinearTriggered = false;
    }

    public virtual void DoEffect(IActor actor, bool linearTrigger = false)
    {
        if (HasBeenLinearTriggered)
            return;

        bool pass = false;
        // Only players, movable objects and rotatable objects pass. Other actors are ignored
        // without setting triggered.
        if (actor is PlayerView || actor is MovableObjectView || actor is RotatableObjectView)
            pass = true;
        if (!pass)
            return;

        if (triggered && OnlyTriggerOnce)
            return;

        if (!this.enabled)
            return;

        // With a list, the effect fires only when the actor's previous node is in it, and
        // SoundOnReach plays only in this branch. An empty list accepts any direction and sets
        // triggered after the effect has run.
        if (OnlyIfCommingFrom.Count > 0)
        {
            if (OnlyIfCommingFrom.Contains(actor.LastNode as NodeView))
            {
                triggered = true;
                ReallyDoEffect(actor);
                HasBeenLinearTriggered = linearTrigger;

                if (SoundOnReach != null)
                    AudioObject.Play(SFXManager.SFXUI, SoundOnReach);
            }
        }
        else
        {
            ReallyDoEffect(actor);
            triggered = true;
            HasBeenLinearTriggered = linearTrigger;
        }
    }

    public virtual void UndoEffect(IActor actor)
    {
        if (HasBeenLinearTriggered)
            return;

        bool pass = false;
        if (actor is PlayerView || actor is MovableObjectView || actor is RotatableObjectView)
            pass = true;
        if (!pass)
            return;

        // Ignores triggered and OnlyTriggerOnce, so a once-only effect is still undone on every
        // qualifying leave.
        if (!this.enabled)
            return;

        // Undoes only what DoEffect did: LastNode is still the node the actor came from.
        if (OnlyIfCommingFrom.Count > 0 && !OnlyIfCommingFrom.Contains(actor.LastNode as NodeView))
            return;

        if (SoundOnLeave != null)
            AudioObject.Play(SFXManager.SFXUI, SoundOnLeave);

        ReallyUndoEffect(actor);
    }

    public virtual void ReallyDoEffect(IActor actor)
    {
    }

    public virtual void ReallyUndoEffect(IActor actor)
    {
    }
    private void OnEnable()
    {
    }
    private void OnDisable()
    {
    }
}
