/*
 * When the player reaches this node, the game switches to the game-won screen under this object's
 * name. Other actors, and leaving the node, do nothing.
 */
using UnityEngine;
using Evdarel;

public class GameWonNodeEffect : NodeEffect
{
    public override string GetName
    {
        get
        {
            return "GameWonNodeEffect";
        }
    }

    public override void ReallyDoEffect(IActor actor)
    {
        if (actor is PlayerView)
        { 
            GameView.Instance.SetGameState(this.gameObject.name, GameController.State.GAMEWON_SCREEN);
        }
    }

    public override void ReallyUndoEffect(IActor actor)
    {
        
    }

}
