/*
 * Picks a random story when the game reaches the die or game-over screen and passes it to
 * subscribers of the static OnStory event. The triggered flag limits this to one story until
 * GameStart, or a hard ResetMe, clears it.
 */
using System;
using UnityEngine;
using Evdarel;
using Utils.Helpers;

public class UIMethodsGameOver : MonoListener {

    [Header("Game Over Settings")]
    public StoryView[] Stories;
    private bool triggered = false;
    public static Action<StoryView, bool> OnStory;
    public override void ResetMe(bool hardReset = false)
    {
        if (hardReset)
        {
            triggered = false;
        }
        base.ResetMe(hardReset);
    }
    public override void GameStart()
    {
        triggered = false;
        base.GameStart();
    }
    void Awake()
    {
        GameController.OnGameStateChanged += onGameStateChanged;
    }
    private void OnDestroy()
    {
        GameController.OnGameStateChanged -= onGameStateChanged;
    }

    private void onGameStateChanged(GameController.State e)
    {
 

        if (e == GameController.State.DIE_SCREEN || e == GameController.State.GAMEOVER_SCREEN)
        {
            // A repeated die or game-over state, or one following the other, is ignored until the
            // flag is cleared.
            if (triggered)
            {
                Debug.Log("Already triggered");
                return;
            }
            triggered = true;
            ShowRandomStory();
        }
    }

    private void onTransitionOver()
    {
        if (GameView.Instance.CurrentState == GameController.State.DIE_SCREEN || GameView.Instance.CurrentState == GameController.State.GAMEOVER_SCREEN)
        {
            if (triggered)
            {
                Debug.Log("Already triggered");
                return;
            }
            triggered = true;
            ShowRandomStory();
        }
    }

    public void ShowRandomStory()
    {

        // The int overload excludes the upper bound, so r is an index from 0 to Stories.Length - 1
        // when Stories is non-empty.
        int r = UnityEngine.Random.Range(0, Stories.Length);
        if(OnStory != null)
        OnStory(Stories[r], false);

    }
}
