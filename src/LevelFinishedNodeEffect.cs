/*
 * Ends a level when an actor reaches this node. It saves statistics and the level time, fires
 * OnLevelFinished and plays the finish sound. A restartable coroutine then sends the actor to an
 * optional run-out node, waits FadeOutDelay and moves on. Only a player causes the next scene or
 * the main menu to load, but progress for this and the next level is cleared for any actor.
 */
using Evdarel;
using CydaNix.Analytics;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utils.Helpers;

public class LevelFinishedNodeEffect : NodeEffect
{
    public float FadeOutDelay = 3;
    public float FadeOutDuration = 3;

    public bool LoadMainMenu = false;

    private GameController.State nextState;

    /// <summary>
    /// Optional node the actor walks to after finishing. Start hides it and removes it from this
    /// node's connections.
    /// </summary>
    public NodeView RunOutNode;

    private IEnumerator delayRoutine;

    /// <summary>
    /// Fired on every ReallyDoEffect. TriggerLevelEndEvent lets other code fire it the same way.
    /// </summary>
    public static System.Action OnLevelFinished;

    public static void TriggerLevelEndEvent()
    {
        if (LevelFinishedNodeEffect.OnLevelFinished != null)
        {
            LevelFinishedNodeEffect.OnLevelFinished();
        }
    }

    int nextBuildIndex;

    public override void Awake()
    {
        if (RunOutNode != null)
        {
            RunOutNode.NoVisuals = true;
        }

        // The scene after this one in build order; for example, build index 3 gives 4. It is used
        // both for the saved reached level and for the scene to load.
        nextBuildIndex = SceneManager.GetActiveScene().buildIndex + 1;

        base.Awake();
    }

    void Start()
    {
        // Runs after Awake, so myNode, set in base.Awake, is available when the run-out node is
        // disconnected.
        if (RunOutNode != null)
        {
            RunOutNode.FadeOut(0);
            myNode.RemoveConnectedNode(RunOutNode);
        }
    }

    public override string GetName
    {
        get
        {
            return "LevelFinishedNodeEffect";
        }
    }

    public override void ReallyDoEffect(IActor actor)
    {
        LevelStatisticsManager.Instance.SaveToProgress();

        //Trigger Level End if any script registered!
        if (LevelFinishedNodeEffect.OnLevelFinished != null)
        {
            LevelFinishedNodeEffect.OnLevelFinished();
        }

        // LevelInfo is indexed one below the build index, so build index 3 writes LevelInfo[2].
        // The time adds this session's seconds to the stored progress time, for example 40 + 125 =
        // 165.
        int ind = SceneManager.GetActiveScene().buildIndex - 1;

        var pp = PlayerProgress.CurrentProgress;

        pp.LevelInfo[ind].LevelTime = Time.timeSinceLevelLoad + LevelProgress.CurrentProgress.LevelTime;

        PlayerProgress.Save();

        AudioObject.Play(SFXManager.SFXGroup, SFXManager.Instance.LevelFinishedSound);

        // A repeat trigger restarts the delay instead of running two finishing routines.
        if (delayRoutine != null)
        {
            StopCoroutine(delayRoutine);
            delayRoutine = null;
        }

        delayRoutine = reallyDoEffectRoutine(actor, FadeOutDelay);
        StartCoroutine(delayRoutine);
    }


    IEnumerator reallyDoEffectRoutine(IActor actor, float delay)
    {
        GameView.Instance.Player.SetSwipePause(false);

        if (RunOutNode != null)
        {
            actor.GoTo(RunOutNode);
        }
    
        MusicManager.Instance.PlayEndStinger();

        if (FadeOutDelay > 0)
        {
            yield return new WaitForSeconds(FadeOutDelay);
        }

        AnalyticsCommon.GUALogTiming(AnalyticsCommon.EvCategory.Timings, Mathf.RoundToInt(Time.timeSinceLevelLoad), SceneManager.GetActiveScene().name, "LevelTime");

        // Only the player moves the game on. LoadMainMenu is a one-shot switch that is reset after
        // use.
        if (actor is PlayerView)
        {
            PlayerProgress.SaveLevelReached(nextBuildIndex);
            if (!LoadMainMenu)
            {
                LevelLoader.Instance.Load(nextBuildIndex, GameController.State.LEVELSTART_SCREEN, FadeOutDuration);
            }
            else
            {
                GameView.Instance.SetGameState(this.gameObject.name, GameController.State.MAINMENU_SCREEN);
                LoadMainMenu = false;
            }
           
        }

        LevelProgress.Clear();
        LevelProgress.Clear(nextBuildIndex);

   
        delayRoutine = null;

    }

    public override void ReallyUndoEffect(IActor actor)
    {
        
    }

}
