/*
 * On each game state change, the first child is shown when the state is in ActivationStates and
 * hidden otherwise. States in IgnoreStates leave it as it is, and states in BlockStates always
 * hide it.
 */
using System.Collections.Generic;
using Evdarel;
using UnityEngine;
using System.Linq;

public class CameraChangeByGameState : MonoBehaviour {
    public List<GameController.State> ActivationStates;
    public List<GameController.State> IgnoreStates;
    public List<GameController.State> BlockStates;



    private void Start()
    {
        GameController.OnGameStateChanged += onGameStateChanged;
    }

    private void OnDestroy()
    {
        GameController.OnGameStateChanged -= onGameStateChanged;
    }


    private void onGameStateChanged(GameController.State e)
    {
        // Ignore is checked before Block, and Block before Activation, so a state in several lists
        // follows the earliest check.
        if (IgnoreStates.Contains(e))
            return;

        if (BlockStates.Contains(e))
        {
            transform.GetChild(0).gameObject.SetActive(false);
            return;
        }

        if (ActivationStates.Contains(e))
            transform.GetChild(0).gameObject.SetActive(true);
        else
            transform.GetChild(0).gameObject.SetActive(false);
    }
}
