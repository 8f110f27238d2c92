/*
 * Records a checkpoint when the player enters. The node becomes the player's start node and the
 * current camera its last camera, the nodes-since-checkpoint list is cleared, and a sound plays.
 * The first visit also counts toward the level statistics. Unless SetFirst marked this as the
 * level's first checkpoint, the node's name is stored in LevelProgress and saved.
 */
using UnityEngine;
using Evdarel;

/// <summary>
/// Specific node effect which saves the current level progress 
/// </summary>
public class CheckPointNodeEffect : NodeEffect
{
    private bool triggeredOutsideGame;
    private bool checkPointFound = false;
    private bool isFirstInlevel = false;

    public CheckPointNodeEffect()
        : base()
    {
    }

    public void SetFirst()
    {
        isFirstInlevel = true;
    }

    public override void Awake()
    {
        base.Awake();
        // Forced after base.Awake, so a checkpoint fires on every entry and not just the first.
        OnlyTriggerOnce = false;
        // A CameraChangeNodeEffect on the same object stores the camera name that a restore checks
        // alongside this checkpoint.
        if (GetComponent<CameraChangeNodeEffect>() == null)
        {
            Debug.LogWarning(gameObject.name + " does not have a CameraChangeNodeEffect. Is needed for propper LevelProgress.");
        }
    }

    private void Update()
    {
    }

    public override string GetName
    {
        get { return "CheckPointNodeEffect"; }
    }
    public override void ReallyDoEffect(IActor actor)
    {
        if (actor is PlayerView)
        {
            PlayerView player = actor as PlayerView;
            player.StartNode = myNode as NodeView;
            player.SetLastCamera(Evdarel.CameraManagement.CameraManager.Instance.CurrentCamera);

            GameView.Instance.Player.NodesSinceLastCheckpoint.Clear();
            // checkPointFound keeps re-entries from counting the same checkpoint twice.
            if (!checkPointFound)
            {
                LevelStatisticsManager.Instance.IncreaseFoundCheckpoints();
            }
            checkPointFound = true;
            Utils.Helpers.AudioObject.Play(SFXManager.SFXUI, SFXManager.Instance.CheckpointReachedSound);
            if (!isFirstInlevel)
            {
                LevelProgress.CurrentProgress.SetLastCheckPoint(myNode.MyTransform.gameObject.name);
                LevelProgress.Save();
            }
        }
    }

    public override void ReallyUndoEffect(IActor actor)
    {
    }

}
