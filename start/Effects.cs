// The display behaviours' assets: the node marker prefab that the node visualizers place, and the additive flashback
// scene (build index 10); the tilt command that sets the device's gyro attitude; and the host's prints of what the
// effects show (the node markers, the screen fader turning black and back, the flashback starting and ending).
using System;
using System.Linq;
using Evdarel;
using UnityEngine;

static partial class Content
{
	/// <summary>The marker the node visualizers put on the current and next node (its sprite is a child).</summary>
	public static GameObject NodeVizPrefab;

	static partial void CreateEffects()
	{
		NodeVizPrefab = Build.Prefab("NodeViz", v => Scenes.Sprite(v, "NodeVizSprite"));
		Host.RegisterScene(Flashback.BuildIndex, Flashback.Name, Flashback.BuildScene);

		Program.Extra["tilt"] = cmd =>
		{
			Host.SetGyro(Quaternion.Euler(Program.Number(cmd[1]), Program.Number(cmd[2]), Program.Number(cmd[3])));
			Frames.Step(1);
		};
		Frames.OnFrame += WatchEffects;
	}

	static string shownViz = "none";
	static bool shownBlack;
	static bool shownFlashback;

	/// <summary>Prints the nodes carrying a visualizer's marker, the screen fader's black and game ends, and the flashback.</summary>
	static void WatchEffects()
	{
		string viz = string.Join(" ", UnityEngine.Object.FindObjectsOfType<NodeView>()
			.Where(n => n.transform.Cast<Transform>().Any(c => c.name.StartsWith(NodeVizPrefab.name) && c.gameObject.activeSelf)).Select(n => n.name).OrderBy(n => n));
		if (viz.Length == 0) viz = "none";
		if (viz != shownViz) Console.WriteLine("node viz: " + (shownViz = viz));

		ScreenFadeController fader = UnityEngine.Object.FindObjectOfType<ScreenFadeController>();
		if (fader != null && fader.IsBlack != shownBlack) Console.WriteLine("screen fade: " + ((shownBlack = fader.IsBlack) ? "black" : "game"));

		bool flashback = StoryGlitch.Instance != null;
		if (flashback != shownFlashback) Console.WriteLine((shownFlashback = flashback) ? "flashback: started" + (StoryGlitch.Instance.Inverted ? ", inverted" : "") : "flashback: over");
	}
}
