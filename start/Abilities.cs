// The abilities' and pickups' assets: the abilities level 1 holds, the collectable, secret, terminal, platform,
// bridge and crate models, the player's warp and camouflage parts, and the Resources prefabs the code loads by name
// (world markers, grappling hook, ability collectable container, ability effect canvas, warp entrance); and the
// host's prints of what the player sees of them (collected, marked, ability selected, range, flashes, sounds,
// platforms and crates reached) with the touch and look commands.
using System;
using System.Collections.Generic;
using System.Linq;
using Evdarel;
using UnityEngine;
using UnityEngine.UI;
using Utils.Helpers;
using Type = Evdarel.AbilityModel.AbilityTypeEnum;

static partial class Content
{
	public static CollectableModel TerminalAccessPickup, KeycardPickup;
	/// <summary>Level 1's secret pickups, one for each word of its secret text (SecreteTextPosition 0 to 2).</summary>
	public static CollectableModel[] SecretPickups;
	/// <summary>Level 1's secret text (LevelModel.Secrets[0]).</summary>
	public static SecretTextModel Level1Secret;
	public static TerminalModel TerminalForward, TerminalBackwards, TerminalLoop;
	public static MovableObjectModel LiftModel;
	public static RotatableObjectModel BridgeModel;
	public static PushableModel CrateModel;
	/// <summary>The sounds the host prints when the game plays them (ability, terminal, warp and crate sounds).</summary>
	static readonly HashSet<AudioClip> Sounds = new HashSet<AudioClip>();

	static partial void CreateAbilities()
	{
		Levels[0].AbilitiesInThisLevel.AddRange(Abilities.Values);
		Level1Secret = Host.Asset<SecretTextModel>("Secret_Level_1", s =>
		{
			s.SecretTitle = "SECRET_1_TITLE";
			s.SecretText = "SECRET_1_TEXT";
			s.SecretWords = new[] { "SECRET_1_WORD_0", "SECRET_1_WORD_1", "SECRET_1_WORD_2" };
		});
		Levels[0].Secrets.Add(Level1Secret);
		TerminalAccessPickup = AbilityPickup("Collectable_TerminalAccess", Type.TERMINAL_ACCESS);
		KeycardPickup = AbilityPickup("Collectable_Keycard", Type.KEYCARD);
		SecretPickups = new[] { "Collectable_Secret_1", "Collectable_Secret_1_Word1", "Collectable_Secret_1_Word2" }.Select((name, word) => Host.Asset<CollectableModel>(name, c =>
		{
			c.CollectableType = CollectableModel.CollectableTypeEnum.SECRET_INFO;
			c.SecreteText = Level1Secret;
			c.SecreteTextPosition = word;
			c.CollectJumpEasing = Build.Linear();
		})).ToArray();

		AudioClip activate = Sound("Terminal_Activate");
		GameObject particles = Build.Prefab("TerminalPFX", p => Build.Go("Particles", p).Add<ParticleSystem>());
		TerminalModel Terminal(TerminalModel.DirectionEnum direction) => Actor<TerminalModel>("TerminalModel_" + direction, t =>
		{
			t.Direction = direction;
			t.CanBeUsed = true;
			t.TerminalActivateSound = activate;
			t.ActivationParticleSystem = particles;
			t.VizLineMat = Build.Mat("TerminalLine");
			t.VizLineColor = Color.cyan;
			t.BuildMoveEasing = Build.Linear();
		});
		TerminalForward = Terminal(TerminalModel.DirectionEnum.FORWARD);
		TerminalBackwards = Terminal(TerminalModel.DirectionEnum.BACKWARDS);
		TerminalLoop = Terminal(TerminalModel.DirectionEnum.LOOP);
		LiftModel = Actor<MovableObjectModel>("MovableObjectModel_Lift", m =>
		{
			m.MaxDistanceForDynamicConnection = 4.5f;
			m.DynamicNodeLayerMask = 1 << Scenes.NodeLayer;
			m.FadableSound = Sound("LiftMove", 2f);
		});
		BridgeModel = Actor<RotatableObjectModel>("RotatableObjectModel_Bridge", m =>
		{
			m.NodeMoveSpeed = 1f;
			m.MaxDistanceForDynamicConnection = 4.5f;
			m.DynamicNodeLayerMask = 1 << Scenes.NodeLayer;
			m.AlmostTriggerLinearPosition = 0.8f;
		});
		CrateModel = Actor<PushableModel>("PushableModel_Crate", m =>
		{
			m.NodeMoveSpeed = 6f;
			m.RotateIntoDirection = false;
			m.FadableSound = Sound("CrateMove", 1f);
			m.MoveFail = Sound("Crate_MoveFail");
		});

		PlayerModel.ReplacementHologram = Build.Prefab("Hologram", h => h.gameObject.Add<MeshRenderer>(r => r.material = Build.Mat("Hologram")));
		PlayerModel.UndergroundOffset = new Vector3(0f, -2f, 0f);
		PlayerModel.TransitionToUndergroundDuration = 1f;
		PlayerModel.EnterQTransport = Sound("Warp_Enter");
		PlayerModel.ActiveQTransport = Build.Silent("Warp_Active", 1f);
		PlayerModel.ExitQTransport = Sound("Warp_Exit");
		foreach (AbilityModel a in Abilities.Values) Sounds.UnionWith(new[] { a.ActivateAbilityFail, a.ActivateAbilitySuccesfull, a.EndAbility });

		Host.RegisterResource("UIWorldMarker", Marker("UIWorldMarker"));
		Host.RegisterResource("UIWorldMarkerGrapplingNodes", Marker("UIWorldMarkerGrapplingNodes"));
		Host.RegisterResource("AbilityEffectCanvas", PlayerModel.EffectCanvas);
		Host.RegisterResource("GrapplingHook", Build.Prefab("GrapplingHook", h => h.gameObject.Add<GrapplingHook>()));
		Host.RegisterResource("AbilityCollectableContainer", Build.Prefab("AbilityCollectableContainer", c =>
		{
			Build.Go("Base", c).Add<MeshRenderer>(r => r.material = Build.Mat("CollectableBase"));
			foreach (string icon in new[] { "IconFront", "IconBack" }) Build.Go(icon, c).Add<SpriteRenderer>(s => s.sprite = Build.BlankSprite);
		}));
		var warp = new RuntimeAnimatorController { name = "TransportEntrance" }.AddState("Closed");
		warp.AddParameter("isOpen", AnimatorControllerParameterType.Bool);
		Host.RegisterResource("Actor_Transport_Entrance", Build.Prefab("Actor_Transport_Entrance", t => t.gameObject.Add<Animator>(a => a.runtimeAnimatorController = warp)));

		Frames.OnFrame += WatchAbilities;
		Program.Extra["touch"] = Touch;
		Program.Extra["look"] = Look;
	}

	/// <summary>A pickup that gives the ability.</summary>
	static CollectableModel AbilityPickup(string name, Type ability)
	{
		return Host.Asset<CollectableModel>(name, c =>
		{
			c.CollectableType = CollectableModel.CollectableTypeEnum.ABILITY;
			c.AbilityToCollect = Abilities[ability];
			c.CollectJumpEasing = Build.Linear();
		});
	}

	static AudioClip Sound(string name, float length = 0.3f)
	{
		AudioClip clip = Build.Silent(name, length);
		Sounds.Add(clip);
		return clip;
	}

	/// <summary>A world marker: the sprite that ShowMarker tints, and the image that fills as it appears.</summary>
	static GameObject Marker(string name)
	{
		return Build.Prefab(name, m =>
		{
			Build.Go("MarkerSprite", m).Add<SpriteRenderer>(s => s.sprite = Build.BlankSprite);
			m.gameObject.Add<UIWorldMarker>(w => w.MyImage = Build.Image(Build.Ui("MarkerFill", m), "MarkerFillImage"));
		});
	}

	/// <summary>An actor model that only a terminal or the player moves: not hackable, not distractable.</summary>
	static T Actor<T>(string name, Action<T> set) where T : ActorModel
	{
		return Host.Asset<T>(name, m =>
		{
			m.NodeMoveSpeed = 4f;
			m.NodeMoveEasing = m.FadeEasing = Build.Linear();
			m.CanBeHacked = m.CanBeDistracted = false;
			m.EffectCanvas = PlayerModel.EffectCanvas;
			m.SFXFadeDuration = 0.3f;
			set(m);
		});
	}

	// ---- what the player sees

	static readonly HashSet<IActor> marked = new HashSet<IActor>();
	static readonly HashSet<AudioObject> heard = new HashSet<AudioObject>();
	static readonly Dictionary<Image, float> flashing = new Dictionary<Image, float>();
	static AbilityModel shownAbility;
	static readonly HashSet<string> shownFlags = new HashSet<string>();
	static bool rangeShown, hookFlying;
	static readonly HashSet<LineRenderer> lines = new HashSet<LineRenderer>();

	/// <summary>Prints each change of the world markers, the selected ability, the range sphere, the player's ability
	/// state (running, camouflaged, underground), the grappling hook, the terminals' lines to what they drive, the wheel's error flashes and the sounds of
	/// abilities, terminals, warps and crates.</summary>
	static void WatchAbilities()
	{
		foreach (AudioObject sound in UnityEngine.Object.FindObjectsOfType<AudioObject>())
			if (heard.Add(sound) && Sounds.Contains(sound.Source.clip)) Console.WriteLine("sound: " + sound.Source.clip.name);
		heard.RemoveWhere(s => s == null);
		foreach (AbilityProgressChecker c in Scenes.UI != null ? Scenes.UI.AllAbilityContainers : new List<AbilityProgressChecker>())
		{
			Image image = c.GetComponent<Image>();
			if (image.color != Color.red) continue;
			if (!flashing.TryGetValue(image, out float last) || Time.time - last > 0.2f) Console.WriteLine("flash: " + c.name);
			flashing[image] = Time.time;
		}
		PlayerView player = GameView.Instance != null ? GameView.Instance.Player : null;
		if (player == null || ActorManager.Instance == null) return;

		marked.RemoveWhere(a => !ActorManager.Instance.Actors.Contains(a));
		foreach (IActor actor in ActorManager.Instance.Actors.Where(a => a != null && a.IsMarked && !marked.Contains(a)).ToList())
		{
			marked.Add(actor);
			Console.WriteLine("marked: " + actor.MyTransform.name);
		}
		foreach (IActor actor in marked.Where(a => !a.IsMarked).ToList())
		{
			marked.Remove(actor);
			Console.WriteLine("unmarked: " + actor.MyTransform.name);
		}
		if (player.SelectedAbility != shownAbility)
		{
			shownAbility = player.SelectedAbility;
			Console.WriteLine(shownAbility != null ? "ability selected: " + shownAbility.AbilityName : "ability unselected");
		}
		Transform viz = player.transform.Cast<Transform>().FirstOrDefault(t => t.GetComponent<RangeDetector>() != null);
		if (viz != null && viz.gameObject.activeSelf != rangeShown)
		{
			rangeShown = viz.gameObject.activeSelf;
			Console.WriteLine("range " + (rangeShown ? "shown" : "hidden"));
		}
		var flags = new[] { ("running", player.IsRunning), ("camouflaged", player.IsCamouflaged), ("underground", !player.transform.GetChild(0).gameObject.activeSelf) };
		foreach (var (flag, on) in flags)
			if (on != shownFlags.Contains(flag))
			{
				if (on) shownFlags.Add(flag); else shownFlags.Remove(flag);
				Console.WriteLine("player: " + (on ? "" : "no longer ") + flag);
			}
		foreach (LineRenderer line in UnityEngine.Object.FindObjectsOfType<LineRenderer>().Where(l => l.name == "TerminalLineViz"))
			if (lines.Add(line)) Console.WriteLine("terminal line: " + line.transform.parent.name);
		lines.RemoveWhere(l => l == null);
		bool hook = UnityEngine.Object.FindObjectOfType<GrapplingHook>() != null;
		if (hook != hookFlying)
		{
			hookFlying = hook;
			Console.WriteLine(hook ? "hook: flying" : "hook: gone");
		}
	}

	/// <summary>touch NAME: a tap where the active object NAME (its collider's centre) is on the screen.</summary>
	static void Touch(string[] cmd)
	{
		GameObject go = GameObject.Find(cmd[1]);
		if (go == null) { Console.WriteLine("error: no active object named '" + cmd[1] + "'"); return; }
		Collider c = go.GetComponent<Collider>();
		Vector3 p = Camera.main.WorldToScreenPoint(c != null ? c.bounds.center : go.transform.position);
		if (p.z <= 0f || Program.OnScreen(p) != (Vector2)p) { Console.WriteLine("error: '" + cmd[1] + "' is off the screen, at " + p); return; }
		Touches.Tap(new Vector2(p.x, p.y));
	}

	/// <summary>look NAME: where the object NAME is, which way it faces and the glow colours of its materials.</summary>
	static void Look(string[] cmd)
	{
		GameObject go = GameObject.Find(cmd[1]);
		if (go == null) { Console.WriteLine("error: no active object named '" + cmd[1] + "'"); return; }
		var glows = go.GetComponentsInChildren<Renderer>().SelectMany(r => r.sharedMaterials).Where(m => m != null && m.HasProperty("_EmissionColor"))
			.Select(m => m.name + " " + m.GetColor("_EmissionColor"));
		Console.WriteLine(go.name + " at " + go.transform.position + ", facing " + Mathf.RoundToInt(go.transform.eulerAngles.y) + (glows.Any() ? ", glow: " + string.Join(", ", glows) : ""));
	}
}
