/*
 * Hands Dialogue to StoryController.OnDialogue whenever an actor enters; the entering actor is not
 * passed on.
 */
using UnityEngine;
using Evdarel;

public class DialogueNodeEffect : NodeEffect
{
    public DialogueView Dialogue;

    public bool HideOnNodeLeave;

    public DialogueNodeEffect()
        : base()
    {
    }
    public override string GetName
    {
        get { return "DialogueNodeEffect"; }
    }

    public override void ReallyDoEffect(IActor actor)
    {
        // The dialogue screen shows the Dialogue and sets DIALOGUE_SCREEN.
        StoryController.OnDialogue(Dialogue);
    }

    public override void ReallyUndoEffect(IActor actor)
    {
        if (HideOnNodeLeave)
        { }
    }

}
