// The game's assets as the project holds them (models, mixer, text table), created in code with blank
// placeholder art, and the Resources that the code loads by name.
using System.Collections.Generic;
using System.IO;
using Evdarel;
using UnityEngine;
using UnityEngine.Audio;

static partial class Content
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

		Host.RegisterResource("Localization", new TextAsset(LocalizationTable()) { name = "Localization" });

		CreateAbilityModels();
		CreateMenus();
		CreateSaves();
		CreateLevels();
		CreateEnemies();
		CreateAbilities();
		CreateStories();
		CreateOutro();
		CreateCheats();
		CreateServices();
		CreateEffects();
	}

	// Each area of the game adds its own assets, Resources and extra commands.
	static partial void CreateMenus();
	static partial void CreateSaves();
	static partial void CreateLevels();
	static partial void CreateEnemies();
	static partial void CreateAbilities();
	static partial void CreateStories();
	static partial void CreateOutro();
	static partial void CreateCheats();
	static partial void CreateServices();
	static partial void CreateEffects();

	/// <summary>The text table, one CSV per area of the game (Key,Character,English,German), joined under one header.</summary>
	static string LocalizationTable()
	{
		var table = new System.Text.StringBuilder();
		string dir = Path.Combine(System.AppContext.BaseDirectory, "Localization");
		string[] files = Directory.GetFiles(dir, "*.csv");
		System.Array.Sort(files, System.StringComparer.Ordinal);
		foreach (string file in files)
		{
			string text = File.ReadAllText(file).TrimEnd('\r', '\n');
			int headerEnd = text.IndexOf('\n');
			table.Append(table.Length == 0 ? text : headerEnd < 0 ? "" : text.Substring(headerEnd));
			table.Append('\n');
		}
		return table.ToString();
	}
}
