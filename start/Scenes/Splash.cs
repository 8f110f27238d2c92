// Build index 0: the splash screens, shown one after another, and the loader of the start scene.
using System;
using UnityEngine;
using UnityEngine.UI;

static partial class Scenes
{
	static void BuildSplash()
	{
		string[] screens = { "Splash_Studio", "Splash_Publisher", "Splash_Engine" };
		for (int i = 0; i < screens.Length; i++)
		{
			// A fresh copy of i for each pass, because the lambda below runs later and a captured
			// for-loop variable would be shared by all passes (and read as 3).
			int order = i;
			GameObject screen = Build.Go(screens[i]);
			screen.Add<SplashScreen>(s =>
			{
				s.Order = order;
				s.DisplayDuration = 2f;
				// With these three names, order 0 (the studio screen) is the initializer and order
				// 2 is the last.
				s.IsInitalizer = order == 0;
				s.IsLast = order == screens.Length - 1;
			});
			RectTransform content = Build.Ui("Content", screen.transform);
			Build.Image(content, "Logo");
			// Content starts hidden; WatchSplash counts a screen as shown once this child 0 turns
			// active.
			content.gameObject.SetActive(false);
		}

		GameObject loader = Build.Go("SplashScreenLoader");
		RectTransform indication = Build.Ui("LoadingIndication", loader.transform);
		indication.gameObject.SetActive(false);
		// Index 8 is the start scene, as Register maps it.
		loader.Add<SplashScreenLoader>(l => { l.SceneIndexToLoad = 8; l.LoadingIndication = indication.gameObject; });
		Build.Go("DownloadObb").Add<DownloadObbExample>();
		Build.Go("Metrics").Add<Utils.Metrics.Metrics>().gameObject.Add<DontDestroyOnLoad>();
		BuildSplashEffects();
		// Hooks WatchSplash to run on every frame.
		Frames.OnFrame += WatchSplash;
	}

	/// <summary>
	/// Splash screens already printed, so that each is printed just once.
	/// </summary>
	static readonly System.Collections.Generic.HashSet<SplashScreen> shownSplashes = new System.Collections.Generic.HashSet<SplashScreen>();

	/// <summary>Prints each splash screen as it comes on screen.</summary>
	static void WatchSplash()
	{
		if (SplashScreen.Screens == null) return;
		foreach (SplashScreen s in SplashScreen.Screens)
		{
			// Skips null screens, screens already printed, and screens whose content is still
			// hidden.
			if (s == null || shownSplashes.Contains(s) || !s.transform.GetChild(0).gameObject.activeSelf) continue;
			shownSplashes.Add(s);
			Console.WriteLine("splash: " + s.name);
		}
	}
}
