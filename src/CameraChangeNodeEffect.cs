/*
 * Switches the active camera through CameraManager when an actor enters, stores the camera's name
 * in LevelProgress, and can revert to the original camera on leave. Entries outside the game and
 * story screens are deferred and applied once the state becomes the game screen. When the camera
 * system initializes and the saved checkpoint's last camera matches this one, the camera is
 * restored for the player, so a reloaded level resumes with the same view.
 */
using UnityEngine;
using System;
using Evdarel;
using Evdarel.CameraManagement;

/// <summary>
/// Changes the active camera and optionally reverts to the original one on leave
/// </summary>
public class CameraChangeNodeEffect : NodeEffect
{
    public GameObject NewCamera;

    public bool RevertToOriginalCam;

    private bool triggeredOutsideGame;


    public CameraChangeNodeEffect()
        : base()
    {

    }

    public override string GetName
    {
        get { return "CameraChangeNodeEffect"; }
    }

    public override void GameStart()
    {
        base.GameStart();
    }

    private void ChangeMe()
    {
        CameraManager.Instance.ChangeTo(NewCamera, true);
    }


    public override void Awake()
    {

            if (NewCamera == null)
            {
                Debug.LogWarning(gameObject.name + " has CameraChangerNodeEffect but no VirtualCamera defined.");
            }

        GameController.OnGameStateChanged += onGameStateChanged;
        CameraManager.OnCameraInitalized += OnCameraInitalized;

        base.Awake();
    }

    public void OnDestroy()
    {
        GameController.OnGameStateChanged -= onGameStateChanged;
        CameraManager.OnCameraInitalized -= OnCameraInitalized;
    }

    private void OnCameraInitalized()
    {
        if (NewCamera == null)
            return;

        // Restores only when progress exists, the last checkpoint name contains "Node", and the
        // stored camera name equals this camera's GameObject name.
        if (NewCamera != null && LevelProgress.CurrentProgress != null && LevelProgress.CurrentProgress.LastCheckPoint.Contains("Node") && LevelProgress.CurrentProgress.LastCamera == NewCamera.name)
        {
            GameView.Instance.Player.SetLastCamera(NewCamera);
            ChangeMe();
        }
    }

    private void onGameStateChanged(GameController.State e)
    {
        // A deferred switch calls ChangeTo directly and does not store the camera name, unlike a
        // normal entry.
        if (e == GameController.State.GAME_SCREEN && triggeredOutsideGame)
        {
            triggeredOutsideGame = false;
            CameraManager.Instance.ChangeTo(NewCamera, false);
        }
    }

    public override void ReallyDoEffect(IActor actor)
    {

        // STORY_SCREEN is accepted here, but only a change to GAME_SCREEN replays a deferred
        // switch.
        if(GameView.Instance.CurrentState != GameController.State.GAME_SCREEN && GameView.Instance.CurrentState != GameController.State.STORY_SCREEN)
        {
            triggeredOutsideGame = true;
            return;
        }

        if (NewCamera == null) {
            return;
        }

        // This stored name is what OnCameraInitalized later compares against.
        LevelProgress.CurrentProgress.SetLastCamera(NewCamera.gameObject.name);
        CameraManager.Instance.ChangeTo(NewCamera, false);
    }

    public override void ReallyUndoEffect(IActor actor)
    {
        if (RevertToOriginalCam)
        {
            CameraManager.Instance.RevertToOriginal();
        }
    }
}
