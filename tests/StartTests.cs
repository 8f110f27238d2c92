/*
 * Checks the start sequence in two ways. In process, a hosted test scene builds three splash
 * screens and a loader, and frames are stepped until the loader brings in the next scene. Out of
 * process, the built start program is fed commands, and its output must show the splash names, the
 * scene loads, the menu state and the error reports in order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
	[Fact]
	public void SplashScreensRunInOrderAndHandOverToTheLoadedScene()
	{
		// These statics outlive a scene. Clearing them first keeps another test's screens, index
		// or loader instance out of this run.
		SplashScreen.Screens = null;
		SplashScreen.currentIndex = 0;
		SplashScreenLoader.Instance = null;
		var shown = new List<string>();
		bool loaded = false;
		Host.RegisterScene(41, "TestSplash", () =>
		{
			// The screens are made from order 2 down to 0, so the expected Screen0, Screen1,
			// Screen2 below has to come from Order and not from creation order.
			for (int i = 2; i >= 0; i--)
			{
				int order = i;
				var screen = new GameObject("Screen" + order);
				var s = screen.AddComponent<SplashScreen>();
				s.Order = order; s.DisplayDuration = 1f; s.IsInitalizer = order == 0; s.IsLast = order == 2;
				new GameObject("Content").transform.SetParent(screen.transform);
				// Child 0 stands for a screen's content and starts hidden. The loop below counts a
				// screen as shown the first frame that child becomes active.
				screen.transform.GetChild(0).gameObject.SetActive(false);
			}
			var loader = new GameObject("Loader").AddComponent<SplashScreenLoader>();
			loader.SceneIndexToLoad = 42;
			loader.LoadingIndication = new GameObject("Indication");
		});
		Host.RegisterScene(42, "TestMenu", () => loaded = true);
		Host.LoadFirstScene(41);
		// At most 240 frames (60 × 4); the loop stops early once scene 42's setup has set loaded.
		for (int frame = 0; frame < 60 * 4 && !loaded; frame++)
		{
			Host.Frame();
			foreach (SplashScreen s in SplashScreen.Screens)
				if (s != null && s.transform.GetChild(0).gameObject.activeSelf && !shown.Contains(s.name)) shown.Add(s.name);
		}
		Assert.Equal(new[] { "Screen0", "Screen1", "Screen2" }, shown);
		Assert.True(loaded);
		Assert.Equal("TestMenu", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void TheGameStartsThroughItsSplashScreensToTheMainMenu()
	{
		string output = StartProgram.Run("wait 15; state; texts");
		StartProgram.InOrder(output, "splash: Splash_Studio", "splash: Splash_Publisher", "splash: Splash_Engine",
			"scene loaded: 00_START", "scene loaded: CanvasScene", "state: MAINMENU_SCREEN, scene: 00_START", "Title: Main Menu", "NewGameButtonLabel: New Game");
	}

	[Fact]
	public void AnUnknownCommandOrButtonIsReportedAndTheGameGoesOn()
	{
		string output = StartProgram.FromMenu("click NoSuchButton; fly away; state");
		StartProgram.InOrder(output, "error: no active, interactable button named 'NoSuchButton'", "error: unknown command 'fly away'", "state: MAINMENU_SCREEN");
	}
}
