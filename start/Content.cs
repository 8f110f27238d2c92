// The game's assets as the project holds them (models, mixer, text table), created in code with blank
// placeholder art, and the Resources that the code loads by name.
using System.Collections.Generic;
using System.IO;
using Evdarel;
using UnityEngine;
using UnityEngine.Audio;

static class Content
{
	public static GameModel GameModel;
	public static AudioMixer Mixer;
	public static List<LevelModel> Levels = new List<LevelModel>();

	public static void Create()
	{
		GameModel = Host.Asset<GameModel>("GameModel_Main", m =>
		{
			m.VeryInitalState = GameController.State.MAINMENU_SCREEN;
			m.InitalLevelState = GameController.State.LEVELSTART_SCREEN;
		});

		Mixer = new AudioMixer { name = "MainMixer" };
		foreach (string group in new[] { "SFX", "Ambient", "UI", "Vocals", "Music", "Meta_Dev" }) Mixer.AddGroup(group);

		string csv = File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Localization.csv"));
		Host.RegisterResource("Localization", new TextAsset(csv) { name = "Localization" });
	}
}
