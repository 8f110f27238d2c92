// The end of the game's assets: the end-game terminal's model and its end story; and the host's prints of what the
// last level shows (the end story, the objects the end enables, the billboards' near animation, the data centre's
// lights and sparks).
using System;
using System.Collections.Generic;
using System.Linq;
using Evdarel;
using UnityEngine;

static partial class Content
{
	public static TerminalModel EndTerminalModel;
	/// <summary>The end-game terminal's story (text key STORY_END).</summary>
	public static StoryView EndStory;

	static partial void CreateOutro()
	{
		EndStory = Host.Asset<StoryView>("Story_End");
		GameObject particles = Build.Prefab("TerminalActivation", t =>
			Build.Go("Sparks", t).Add<ParticleSystem>(p => { p.settings.playOnAwake = false; p.settings.loop = false; }));
		EndTerminalModel = Host.Asset<TerminalModel>("TerminalModel_End", m =>
		{
			m.CanBeUsed = true;
			m.EffectCanvas = PlayerModel.EffectCanvas;
			m.FadeEasing = m.BuildMoveEasing = Build.Linear();
			m.VizLineMat = Build.Mat("TerminalLine");
			m.TerminalActivateSound = Build.Silent("TerminalActivate", 0.5f);
			m.ActivationParticleSystem = particles;
		});

		TerminalView.OnEndGameStory += (story, stash) => Console.WriteLine("end story: " + story.name);
		Frames.OnFrame += WatchOutro;
	}

	/// <summary>What the last level shows, each printed as it changes.</summary>
	public static readonly List<GameObject> EndObjects = new List<GameObject>();
	public static readonly List<Animator> BillboardAnimators = new List<Animator>();
	public static DataCenterController DataCenter;
	public static readonly Color DataCenterGlow = new Color(0.2f, 0.6f, 1f, 1f);

	static void WatchOutro()
	{
		foreach (GameObject go in EndObjects.Where(g => g != null)) Frames.Watch(go, go.activeSelf ? "enabled: " + go.name : null);
		foreach (Animator a in BillboardAnimators.Where(a => a != null)) Frames.Watch(a, a.CurrentState != null ? "billboard animation: " + a.CurrentState : null);
		if (DataCenter == null) return;
		Color c = DataCenter.MainDataCenters[0].materials[0].GetColor("_EmissionColor");
		Frames.Watch(DataCenter, c == DataCenter.OffColor ? "data centre lights: off" : c.b > DataCenterGlow.b ? "data centre lights: pulse" : null);
		Frames.Watch(DataCenter.StartParticles, DataCenter.StartParticles[0].isPlaying ? "data centre: sparks" : null);
	}
}
