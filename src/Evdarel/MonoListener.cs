using UnityEngine;

namespace Evdarel
{
	/// <summary>
	/// Base class for all kind of listeners in MVC context an.
	/// </summary>
	public class MonoListener : MonoBehaviour
	{
		/// <summary>
		/// Hooks called by GameView's reset and start loops on every MonoListener in the scene.
		/// </summary>
		public virtual void ResetMe(bool hardReset = false) { }

		public virtual void GameStart() { }

	}
}
