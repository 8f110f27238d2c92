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
        // The game-state object name is passed as the source of the change; the Dialogue field is
        // not used here.
        GameView.Instance.SetGameState(gameObject.name, GameController.State.DIALOGUE_SCREEN);
    }

    public override void ReallyUndoEffect(IActor actor)
    {
        if (HideOnNodeLeave)
        { }
    }

}
