namespace Evdarel
{

	using UnityEngine;
	using System.Collections;
	using Evdarel.CameraManagement;
	using System.Linq;

	using System.Collections.Generic;

	public class GameView : BaseView<GameModel, GameController>
	{
		/// <summary>
		/// Only the first instance is kept, but later ones still subscribe to scene events in
		/// Awake.
		/// </summary>
		public static GameView Instance = null;

		// action to Load Game
		public static System.Action OnLoadGame;

		// fade in/out story
		public static System.Action<AbilityModel, bool> OnAbilityCollect;

		// toggle the pause-state
		public static System.Action<bool> OnTogglePause;
		public static System.Action<bool> OnCheatMenuChanged;

		private bool cheatMenuEnabled = false;

		public void ToggleCheatMenu()
		{
			cheatMenuEnabled = !cheatMenuEnabled;
			OnCheatMenuChanged?.Invoke(cheatMenuEnabled);
		}

		private bool gameStarted;
		public bool GameStarted
		{
			get
			{
				return gameStarted;
			}
		}

		private Camera mainCamera;
		public Camera MainCamera
		{
			get
			{
				return mainCamera;
			}
		}

		public GameController.State CurrentState
		{
			get { return Controller.CurrentState; }
		}
		public GameController.State LastState
		{
			get { return Controller.LastState; }
		}
		public GameController.State LastLastState
		{
			get { return Controller.LastLastState; }
		}

		private PlayerView player;

		public PlayerView Player
		{
			get
			{
				return player;
			}
		}

		private bool pauseGameOnDialogue;

		private PlayerProgress progress;

		public PlayerProgress Progress
		{
			get
			{
				return progress;
			}
		}

		public bool Paused
		{
			get
			{
				return Controller.Paused;
			}
		}


		public void RegisterPlayer(PlayerView p)
		{
			player = p;
		}

		public void UnregisterPlayer(PlayerView p)
		{
			player = null;
		}

		/// <summary>
		/// This function is called when the script instance is being loaded.
		/// </summary>
		public override void Awake()
		{
			// A second GameView does not replace the first; static calls through Instance keep
			// going to the first one.
			if (Instance == null)
			{
				Instance = this;
			}

			mainCamera = Camera.main;
			// Progress must exist before base.Awake and Load, since load listeners may read it.
			progress = new PlayerProgress();

			base.Awake();
			Load();

			var isCanvasScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Contains("Canvas");

			//Load Canvasscene
			if (!canvasLoaded && !isCanvasScene)
			{
				// The canvas scene is loaded additively only once per app run; the static flag
				// outlives scene changes.
				UnityEngine.SceneManagement.SceneManager.LoadScene("CanvasScene", UnityEngine.SceneManagement.LoadSceneMode.Additive);
				canvasLoaded = true;
			}


			// Unsubscribed in OnDestroy, so handlers are not left pointing at a destroyed view.
			UnityEngine.SceneManagement.SceneManager.sceneLoaded += onSceneLoaded;
			LevelProgress.OnProgressLoaded += onProgressLoaded;
			InitializeFBSDK();
		}

		private void InitializeFBSDK()
		{
			if (!Facebook.Unity.FB.IsInitialized)
			{
				// Initialize the Facebook SDK
				Facebook.Unity.FB.Init(InitCallback, OnHideUnity, null);
			}
			else
			{
				Facebook.Unity.FB.ActivateApp();
			}
		}


		private void InitCallback()
		{
			if (Facebook.Unity.FB.IsInitialized)
			{
				// Signal an app activation App Event
				Facebook.Unity.FB.ActivateApp();
			}
			else
			{
				Debug.Log("Failed to Initialize the Facebook SDK");
			}
		}

		private void OnHideUnity(bool isGameShown)
		{
			if (!isGameShown)
			{
				// Pause the game - we will need to hide
				Time.timeScale = 0;
			}
			else
			{
				// Resume the game - we're getting focus again
				Time.timeScale = 1;
			}
		}

		private void onProgressLoaded()
		{
			// A checkpoint name containing "Node" resumes straight into play; any other value goes
			// through the level start screen.
			if (LevelProgress.CurrentProgress.LastCheckPoint.Contains("Node"))
			{
				Instance.SetGameState(name, GameController.State.GAME_SCREEN);
			}
			else
			{
				// if the last lastpoint is not a checkpoint, we start at a LEVELSTART_SCREEN
				Instance.SetGameState(name, GameController.State.LEVELSTART_SCREEN);
			}
		}

		private void OnDestroy()
		{
			UnityEngine.SceneManagement.SceneManager.sceneLoaded -= onSceneLoaded;
			LevelProgress.OnProgressLoaded -= onProgressLoaded;
		}

		public static System.Action OnFadeToBlack;
		public static System.Action OnFadeToGame;

		public void FadeToBlack()
		{
			OnFadeToBlack?.Invoke();
		}

		public void FadeToGame()
		{
			OnFadeToGame?.Invoke();
		}

		private void OnApplicationPause(bool pauseStatus)
		{
			var data = new List<string>();
			data.Add(Time.timeSinceLevelLoad.ToString());
		}


		private static bool canvasLoaded = false;  //To prevent multi-loading of one scene
		private void onSceneLoaded(UnityEngine.SceneManagement.Scene theScene, UnityEngine.SceneManagement.LoadSceneMode loadMode)
		{
			mainCamera = Camera.main;

			// Checks the active scene, not the one just loaded, so the additive canvas load is
			// judged by whichever scene is active.
			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "00_START")
			{
				// Actually, SetGameState needs to be called, did not work well otherwise. 
				Instance.SetGameState("OnLoad", runtimeModel.VeryInitalState);
			}
			else if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Contains("Canvas"))
			{
				Instance.SetGameState("OnLoad", GameController.State.LOADING);
			}
			else
			{
				Instance.SetGameState("OnLoad", runtimeModel.InitalLevelState);
			}
		}

		//we need a reset method, that grabs all resetable things (eg, itemsview) and resets them
		public void Reset(GameController.State newState, float delay, bool hardreset = false)
		{
			StartCoroutine(ResetRoutineWithState(delay, hardreset, newState));
		}

		public override void ResetMe(bool hardReset = false)
		{
			StartCoroutine(ResetRoutine(0.0f, hardReset));
		}

		IEnumerator ResetRoutineWithState(float delay, bool hardReset, GameController.State newState)
		{
			// Waits in scaled time, so a paused timeScale delays the reset.
			yield return new WaitForSeconds(delay);

			// collect all views
			MonoListener[] AllViews = UnityEngine.GameObject.FindObjectsOfType<MonoListener>();
			List<MonoListener> all = System.Linq.Enumerable.ToList(AllViews);

			// remove yourself from list
			all.Remove(this);

			// reset all views
			foreach (MonoListener m in all)
			{
				m.ResetMe(hardReset);
			}

			gameStarted = false;


			// Player and its StartNode must be registered, or this throws partway through the
			// reset.
			var checkPointCam = Player.StartNode.GetComponent<CameraChangeNodeEffect>();
			if (checkPointCam != null)
			{
				Debug.Log("Found a checkpoint cam.");
				// The true argument is passed on to CameraManager.ChangeTo with the checkpoint's
				// camera.
				CameraManager.Instance.ChangeTo(checkPointCam.NewCamera, true);
			}
			else
			{
				Debug.Log("Using last V-cam.");
				CameraManager.Instance.ChangeTo(Player.LastVirtualCam, true);
			}


			if (hardReset)
			{
				// if the last lastpoint is not a checkpoint, we start at a LEVEL_START_SCREEN - not needed if reseting only to checkpoint
				Instance.SetGameState(this.gameObject.name, GameController.State.LEVELSTART_SCREEN);
			}
			else
			{
				// just set the state and handle stuff a bit
				Instance.SetGameState(this.gameObject.name, newState);
				if (newState == GameController.State.GAME_SCREEN)
				{
					// Passing true forces GAME_SCREEN even without a checkpoint.
					MainGameStart(true);
				}
				else
				{
					Debug.Log("Was no gamestate");
				}
			}
		}

		IEnumerator ResetRoutine(float delay, bool hardReset = false)
		{
			yield return new WaitForSeconds(delay);
			// collect all views
			MonoListener[] AllViews = UnityEngine.GameObject.FindObjectsOfType<MonoListener>();
			List<MonoListener> all = System.Linq.Enumerable.ToList(AllViews);

			// remove yourself from list
			all.Remove(this);

			// reset all views
			foreach (MonoListener m in all)
			{
				m.ResetMe(hardReset);
			}

			gameStarted = false;
			if (hardReset)
			{
				Debug.Log("WUT?");
				// if the last lastpoint is not a checkpoint, we start at a LEVEL_START_SCREEN - not needed if reseting only to checkpoint
				Instance.SetGameState(this.gameObject.name, GameController.State.LEVELSTART_SCREEN);
			}
		}

		void Start()
		{
			CydaNix.Analytics.AnalyticsCommon.StartSession();
		}

		/// <summary>
		/// Start the main gameplay  from within the dedicated game-screen.
		/// </summary>
		public void MainGameStart(bool overrideSkip = false)
		{
			// Collected before the state change, so views created by that change do not get
			// GameStart.
			MonoListener[] views = GameObject.FindObjectsOfType<MonoListener>();

			if (LevelProgress.CurrentProgress.LastCheckPoint.Contains("Node") || overrideSkip)
			{
				Instance.SetGameState(this.gameObject.name, GameController.State.GAME_SCREEN);
			}
			else
			{
				// if the last lastpoint is not a checkpoint, we start at a LEVELSTART_SCREEN
				Instance.SetGameState(this.gameObject.name, GameController.State.LEVELSTART_SCREEN);

			}

			foreach (MonoListener m in views)
			{
				m.GameStart();
			}
			FadeToGame();
			// Set last, after every view has run GameStart.
			gameStarted = true;
		}

		public override void GameStart()
		{
			//nothing to do here, since handled in MainGameStart
		}

		private void Load()
		{
			// Load game here.
			if (OnLoadGame != null)
				OnLoadGame();
		}

		/// <summary>
		/// Set the Gamestate to a new one with a delay per Coroutine
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="newState">New state.</param>
		/// <param name="delay">Delay.</param>
		public void SetGameState(string name, GameController.State newState, float delay)
		{
			StartCoroutine(SetGameStateRoutine(name, newState, delay));
		}

		IEnumerator SetGameStateRoutine(string name, GameController.State newState, float delay)
		{
			yield return new WaitForSeconds(delay);
			SetGameState(name, newState);
		}

		/// <summary>
		/// Set the Gamestate to a new one.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="newState">New state.</param>
		public void SetGameState(string name, GameController.State newState)
		{

			// NONE is ignored, so it can act as an unset value in models.
			if (newState == GameController.State.NONE)
				return;

			var wasPausedBefore = this.Paused;

			Controller.SetGameState(newState);
			// Listeners hear only real pause flips, not every state change.
			if (wasPausedBefore != Paused && OnTogglePause != null)
			{
				OnTogglePause(Paused);
			}
		}

		/// <summary>
		/// Collects the ability.
		/// </summary>
		/// <param name="am">Ability model.</param>
		/// <param name="showScreen">If set to <c>true</c> show screen.</param>
		public void CollectAbility(AbilityModel am, bool showScreen = false)
		{
			// Saved before listeners run, so they see the ability already stored.
			PlayerProgress.SaveAbility(am);

			if (OnAbilityCollect != null)
				OnAbilityCollect(am, showScreen);

			if (showScreen)
			{
				SetGameState(this.gameObject.name, GameController.State.PICKUPINFO_SCREEN);
			}
		}
	}
}
