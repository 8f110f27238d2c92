/*
 * Shows a text announcement after a delay when an actor enters the node, by default only the
 * player. An entry outside the game and level-start screens sets a flag instead. The flag is
 * replayed for the player once the state becomes the game screen, through the OnGameStateChanged
 * subscription added in Awake and removed in OnDestroy. Only one pending announcement coroutine is
 * kept: a new entry restarts it and leaving the node cancels it.
 */
using Evdarel;
using UnityEngine;

/// <summary>
/// Makes the Actor say something
/// </summary>
public class AnnouncerNodeEffect : NodeEffect
{
    public string AnnouncementText;

    public bool OnlyAffectPlayer = true;

    public float Duration = 3f;

    public float Delay = 1f;

    /// <summary>
    /// Handle of the pending coroutine, kept so it can be stopped; it is cleared once the
    /// announcement is shown.
    /// </summary>
    private System.Collections.IEnumerator announceRoutine;
    private bool triggeredOutsideGame;

    public AnnouncerNodeEffect()
        : base()
    {
    }
    public override string GetName
    {
        get { return "AnnouncerNodeEffect"; }
    }

    public override void ReallyDoEffect(IActor actor)
    {
        // Deferral happens before the OnlyAffectPlayer check, and the later replay always targets
        // the player, whoever made the first entry.
        if (GameView.Instance.CurrentState != GameController.State.GAME_SCREEN && GameView.Instance.CurrentState != GameController.State.LEVELSTART_SCREEN)
        {
            triggeredOutsideGame = true;
            return;
        }
        if (OnlyAffectPlayer)
        {
            if (actor is PlayerView)
            {
                DoEffect();
            }
        }
        else
        {
            DoEffect();
        }
    }

    public void OnDestroy()
    {
        GameController.OnGameStateChanged -= onGameStateChanged;
    }
    public override void Awake()
    {
        GameController.OnGameStateChanged += onGameStateChanged;
        base.Awake();
    }

    private void onGameStateChanged(GameController.State e)
    {
        if (e == GameController.State.GAME_SCREEN && triggeredOutsideGame)
        {
            triggeredOutsideGame = false;
            ReallyDoEffect(GameView.Instance.Player);
        }
    }

    private void DoEffect()
    {
        // Stopping the previous routine means rapid re-entries show a single announcement, timed
        // from the latest entry.
        if (announceRoutine != null)
            StopCoroutine(announceRoutine);

        announceRoutine = DoEffectRoutine(Delay);
        StartCoroutine(announceRoutine);
    }

    private System.Collections.IEnumerator DoEffectRoutine(float delay)
    {
        yield return new WaitForSeconds(Delay);
        InGameAnnouncer.Instance.ShowAnnouncement(AnnouncementText);

        // Clearing the handle tells DoEffect and ReallyUndoEffect that nothing is pending.
        announceRoutine = null;
    }

    public override void ReallyUndoEffect(IActor actor)
    {
        if (announceRoutine != null)
        {
            StopCoroutine(announceRoutine);
            announceRoutine = null;
        }
    }
}
