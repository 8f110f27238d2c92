/*
 * An asset of game-wide settings: the state entered first, the state set on each level start, and
 * the timings for story text.
 */
using UnityEngine;

namespace Evdarel
{
	[CreateAssetMenu(fileName = "GameModel_", menuName = "Model/Global/Game Model", order = 1)]
	public class GameModel : BaseModel
	{
		[Tooltip("The first GameState that should be loaded.")]
		public GameController.State VeryInitalState;

		[Tooltip("The game-state that should be set upon level-load/-start")]
		public GameController.State InitalLevelState;


		[Header("Story Parameters")]
		[Tooltip("The amount of time in seconds, the typewriter waits between characters.")]
		public float TypewriterSpeed = 0.02f;
		[Tooltip("The minimum amount of time in seconds a story-message should be displayed.")]
		public float MinimumDisplayDuration = 5.0f;
		[Tooltip("The amount of time in seconds per character, a message shouzld be displayed.")]
		public float DisplayTimePerCharater = 0.2f;

	}
}
