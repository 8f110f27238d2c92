/*
 * Runs its base class's camera change, then starts AnimatorToActivate, marks the game finished in
 * saved progress and switches to the level outro screen.
 */
using Evdarel;
using UnityEngine;

public class LevelOutroNodeEffect : CameraChangeNodeEffect
{
    public Animator AnimatorToActivate;

    public override void ReallyDoEffect(IActor actor)
    {
        base.ReallyDoEffect(actor);

        AnimatorToActivate.enabled = true;
        PlayerProgress.CurrentProgress.FinishedGame = true;
        PlayerProgress.Save();

        GameView.Instance.SetGameState(this.gameObject.name, GameController.State.LEVEL_OUTRO_SCREEN);
    }
}
