/*
 * Sets the game state to newState when an actor enters and, with RevertOnLeave, restores the state
 * seen at entry on leave. DoEffect and UndoEffect are overridden directly, so no ReallyDoEffect or
 * ReallyUndoEffect is involved.
 */
using UnityEngine;
using Evdarel;

/// <summary>
/// Changes the game state and optionally reverts it on leave
/// </summary>
public class ChangeGameStateNodeEffect : NodeEffect
{
    public GameController.State newState;
    private GameController.State stateBefore;

    public bool RevertOnLeave;

    public ChangeGameStateNodeEffect()
        : base()
    {
    }

    public override string GetName
    {
        get { return "ChangeGameStateNodeEffect"; }
    }

    public override void DoEffect(IActor actor, bool linearTrigger = false)
    {
        if (triggered && OnlyTriggerOnce)
            return;

        triggered = true;
        // Captured on each accepted entry, so a revert restores the state from the latest entry.
        stateBefore = GameView.Instance.CurrentState;
        GameView.Instance.SetGameState(gameObject.name, newState);
    }

    public override void UndoEffect(IActor actor)
    {
        if (RevertOnLeave)
        {
            GameView.Instance.SetGameState(gameObject.name, stateBefore);
        }
    }
}
