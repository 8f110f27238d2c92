// The outside services' part: the Resources "version" and "obb" that the build carries, and the input that the
// Facebook SDK gives when its own view covers the game.
using System;
using System.IO;
using UnityEngine;

static partial class Content
{
	static partial void CreateServices()
	{
		foreach (string name in new[] { "version", "obb" })
			Host.RegisterResource(name, new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", name + ".txt"))) { name = name });

		Program.Extra["facebook"] = cmd =>
		{
			Facebook.Unity.FB.ShowUnity(cmd[1] == "show");
			Console.WriteLine("time scale: " + Time.timeScale);
		};
	}
}
