/*
 * Switches the game into the sneak-peek state when the effect fires and back to the game screen
 * when it is undone. Both calls give this object's name as the caller.
 */
using Evdarel;
using UnityEngine;

public class SneakPeekNodeEffect : NodeEffect
{
    // Use this for initialization
    public void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public override string GetName
    {
        get
        {
            return "SneakPeekNodeEffect";
        }
    }

    public override void ReallyDoEffect(IActor actor)
    {
        GameView.Instance.SetGameState(gameObject.name, GameController.State.SNEAKPEEK_STATE);
    }

    public override void ReallyUndoEffect(IActor actor)
    {
        GameView.Instance.SetGameState(gameObject.name, GameController.State.GAME_SCREEN);
    }
}
