/*
 * Turns a release of the Escape key, which Unity reports for the Android back button, into a move
 * back to the previous screen. It reads GameView's current state and requests the matching state
 * with the reason "BackButton". Game and story screens ask to confirm leaving to the main menu,
 * pause, ability and tutorial screens return to the game, and main-menu subpages return to the
 * main menu. States not listed are ignored.
 */
using UnityEngine;
using Evdarel;

public class HardwareBackButtonController : MonoBehaviour {

    // Update is called once per frame
    void Update () {
		if(Input.GetKeyUp(KeyCode.Escape))
        {
            switch (GameView.Instance.CurrentState)
            {
			case GameController.State.GAME_SCREEN:
			case GameController.State.STORY_SCREEN:
			case GameController.State.DIALOGUE_SCREEN:
			case GameController.State.STORY_SCREEN_CHOICE:
				GameView.Instance.SetGameState("BackButton", GameController.State.CONFIRM_MAINMENU);
                break;
		case GameController.State.PAUSE_SCREEN:
                GameView.Instance.SetGameState("BackButton", GameController.State.GAME_SCREEN);
                break;
		case GameController.State.OPTIONS_SCREEN:
			// Options return to the main menu when they were opened from there, and otherwise to
			// the pause screen.
			if (GameView.Instance.LastState == GameController.State.MAINMENU_SCREEN)
			{
				GameView.Instance.SetGameState("BackButton", GameController.State.MAINMENU_SCREEN);
			}
			else
			{
				GameView.Instance.SetGameState("BackButton", GameController.State.PAUSE_SCREEN);
			}
                break;
            case GameController.State.SECRET_SCREEN:
			// Looks two states back: if that was the game screen it returns to the game, otherwise
			// to the secrets overview.
			if (GameView.Instance.LastLastState == GameController.State.GAME_SCREEN)
			{
				GameView.Instance.SetGameState("BackButton", GameController.State.GAME_SCREEN);
			}
			else
			{
				GameView.Instance.SetGameState("BackButton", GameController.State.MAINMENU_SECRETS_OVERVIEW);
			}
			break;
            case GameController.State.ABILITY_SCREEN:
		case GameController.State.TUTORIAL_SCREEN:
			GameView.Instance.SetGameState("BackButton", GameController.State.GAME_SCREEN);
			break;
		case GameController.State.CREDITS_SCREEN:
		case GameController.State.LEVEL_SELECT_SCREEN:
		case GameController.State.MAINMENU_SECRETS_OVERVIEW:
			GameView.Instance.SetGameState("BackButton", GameController.State.MAINMENU_SCREEN);
			break;
			
            }
        }

    }
    
}
