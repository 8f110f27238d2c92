// The build settings: each scene's index, name and the code that builds its objects.
using UnityEngine;

static partial class Scenes
{
	public static void Register()
	{
		Host.RegisterScene(0, "00_SPLASH", BuildSplash);
		Host.RegisterScene(8, "00_START", BuildStart);
		Host.RegisterScene(9, "CanvasScene", BuildCanvas);
		RegisterLevels();
	}

	/// <summary>The levels (build indices 1-6) and the additive flashback scene (10).</summary>
	static partial void RegisterLevels();
}
