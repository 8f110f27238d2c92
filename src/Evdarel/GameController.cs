namespace Evdarel
{
	using UnityEngine.EventSystems;
	using UnityEngine;
	using UnityEngine.SceneManagement;

	/// <summary>
	/// GameController, handles the game states.
	/// </summary>
	[RequireComponent(typeof(GameView))]
	public class GameController : BaseController<GameModel>
	{
		//quite similar to a state machine
		public enum State
		{
			//important - not to mix States of Canvas and GameView together. numbers are aligned on depending Animator
			NONE = 0,
			/// <summary>
			/// Values count up from NONE = 0 and are matched by Animator parameters, so new states
			/// go at the end only.
			/// </summary>
			SPLASH_SCREEN,
			MAINMENU_SCREEN,
			GAME_SCREEN,
			GAMEOVER_SCREEN,
			ABILITY_SCREEN,
			GAMEWON_SCREEN,			// This is the level-won game over screen. 
			LEVELSTART_SCREEN,
			STORY_SCREEN,
			OPTIONS_SCREEN,
			CREDITS_SCREEN,
			PAUSE_SCREEN,
			DIALOGUE_SCREEN,
			SNEAKPEEK_STATE,
			TRAINNG_SCREEN,
			REGISTER_SCREEN,
			DIE_SCREEN,
			RIDDLE_SCREEM,
			SECRET_SCREEN,
			LEVEL_SELECT_SCREEN,
			STORY_SCREEN_CHOICE,
			TUTORIAL_SCREEN,
			LEVEL_DETAIL_SCREEN,
			CONFIRM_MAINMENU,
			CONFIRM_CHECKPOINT,
			NEWGAME_CONFIRM,
			LOADED_CONFIRM,
			LOADING,
			SAVESLOTS,
			ALLDISCOVERED,
			ALLSECRETS,
			LEVEL_OUTRO_SCREEN,
			MAINMENU_SECRETS_OVERVIEW,
			ENDCREDITS_SCREEN,
			PICKUPINFO_SCREEN,
			PLAYERGUIDANCE_MODAL,
			GAMEKEY_WON_SCREEN,
			CHEAT_MENU,
			PLAYERGUIDANCE_MODAL_DEACTIVATE,
			FLASH_BACK,
		}

		[ReadOnly] public State CurrentState;
		[ReadOnly] public State LastState;
		public State LastLastState;

		/// <summary>
		/// Fires only on an actual change, after the history is updated.
		/// </summary>
		public static event System.Action<State> OnGameStateChanged;
		/// <summary>
		/// Fires on every request, even a repeat of the current state.
		/// </summary>
		public static System.Action<State> OnBeforeGameStateChange;

		private bool inPauseMode;

		//delegates to menu, hud etc. 

		public bool Paused
		{
			get { return inPauseMode; }
			set
			{
				inPauseMode = value;
			}
		}

		// keep for adding "Setup"-calls...
		public override void Setup(GameModel originalModel, GameModel runtimeModel)
		{
			base.Setup(originalModel, runtimeModel);
		}

		public void PauseGame()
		{
			Utils.Behaviours.Pausable.PauseAll();
			inPauseMode = true;
		}

		public void ResumeGame()
		{
			inPauseMode = false;
			Utils.Behaviours.Pausable.ResumeAll();
		}

		/// <summary>
		/// This is the method to call to set a specific GameState to the game.
		/// </summary>
		/// <param name="newState"></param>
		public void SetGameState(State newState)
		{
			var reloadScene = false;

			switch (newState)
			{
				case State.LEVELSTART_SCREEN:
				case State.LEVEL_OUTRO_SCREEN:
				case State.ENDCREDITS_SCREEN:
					// Level intro, outro and end credits keep the screen awake; all other states
					// restore the system timeout.
					Screen.sleepTimeout = 0;
					Screen.sleepTimeout = SleepTimeout.NeverSleep;
					break;
				default:
					Screen.sleepTimeout = SleepTimeout.SystemSetting;
					break;
			}

			if (State.MAINMENU_SCREEN == newState || State.REGISTER_SCREEN == newState)
			{
				var scene = SceneManager.GetActiveScene();
				if (scene.name != "00_START")
				{
					reloadScene = true;
					// Menu and register screens outside the start scene go through a scene load,
					// which applies the state itself, so ChangeState is skipped here.
					LevelLoader.Instance.Load(8, newState, -1f);
				}
				else
				{
					ResumeGame();
				}
			}
			else if (State.ABILITY_SCREEN == newState ||
				State.OPTIONS_SCREEN == newState ||
				State.PAUSE_SCREEN == newState ||
				State.SECRET_SCREEN == newState ||
				State.STORY_SCREEN_CHOICE == newState ||
				State.TUTORIAL_SCREEN == newState ||
				State.PICKUPINFO_SCREEN == newState)
			{
				// These overlay screens pause gameplay; every other state resumes it, so the pause
				// state always follows the last requested state.
				PauseGame();
				// then we do not have to hide the HUD-UI in unity since it just gets covered by the Secret Screen.
			}
			else
			{
				ResumeGame();
			}

			if (!reloadScene)
			{
				ChangeState(newState);
			}
		}


		/// <summary>
		/// Changes to a specific state, but does not handle the temporary level-load that needs to happen for an intermediate screen.
		/// </summary>
		public void ChangeState(State newState)
		{
			// fire before-do-anything event
			if (OnBeforeGameStateChange != null) OnBeforeGameStateChange(newState);

			// LastLastState and LastState shift only on a real change, so repeated requests keep
			// the history intact.
			if (CurrentState != newState)
			{
				LastLastState = LastState;
				LastState = CurrentState;

				// fire gamestate changed event
				if (OnGameStateChanged != null) OnGameStateChanged(newState);
			}

			// Assigned after the event, so handlers still read the previous CurrentState.
			CurrentState = newState;
		}
	}
}
