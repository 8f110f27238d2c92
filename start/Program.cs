// The start program: the host's part that Unity plays for the game. It registers the build settings and the
// Resources, creates the game's assets, loads build index 0 and runs frames, reading one command a line from
// standard input. It prints each game state change and every Debug.Log line.
using System;
using System.Linq;
using Evdarel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
	public static readonly Vector2 Center = new Vector2(Screen.width / 2f, Screen.height / 2f);

	/// <summary>The point moved onto the screen, as a finger can only touch there.</summary>
	public static Vector2 OnScreen(Vector2 p) { return new Vector2(Mathf.Clamp(p.x, 0f, Screen.width), Mathf.Clamp(p.y, 0f, Screen.height)); }

	static int Main()
	{
		Console.OutputEncoding = System.Text.Encoding.UTF8;
		Content.Create();
		Scenes.Register();
		GameController.OnGameStateChanged += s => Console.WriteLine("state: " + s);
		Host.SceneRequested += i => Console.WriteLine("scene requested: " + i);
		SceneManager.sceneLoaded += (s, mode) => Console.WriteLine("scene loaded: " + s.name + " (" + mode + ")");
		Host.LoadFirstScene(0);

		string line;
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			if (line == "quit") break;
			try
			{
				if (!Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries))) Console.WriteLine("error: unknown command '" + line + "' (wait S, click NAME, swipe left|right|up|down, tap X Y, hold S, key NAME, state, texts, quit)");
			}
			catch (FormatException) { Console.WriteLine("error: bad arguments in '" + line + "'"); }
			catch (IndexOutOfRangeException) { Console.WriteLine("error: missing arguments in '" + line + "'"); }
		}
		Host.Quit();
		return 0;
	}

	/// <summary>Commands that an area of the game adds for an input the basic ones can't give (name, usage, handler).</summary>
	public static readonly System.Collections.Generic.Dictionary<string, Action<string[]>> Extra = new System.Collections.Generic.Dictionary<string, Action<string[]>>();

	public static float Number(string s) { return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture); }

	static bool Run(string[] cmd)
	{
		switch (cmd[0])
		{
			case "wait": Frames.Run(Number(cmd[1])); return true;
			case "click": Click(string.Join(" ", cmd.Skip(1))); return true;
			case "swipe": Swipe(cmd[1]); return true;
			case "tap": Touches.Tap(new Vector2(Number(cmd[1]), Number(cmd[2]))); return true;
			case "hold": Touches.Hold(Center, Number(cmd[1])); return true;
			case "key":
				KeyCode key;
				if (!Enum.TryParse(cmd[1], true, out key)) { Console.WriteLine("error: no key named " + cmd[1]); return true; }
				Host.PressKey(key);
				Frames.Step(2);
				return true;
			case "state": PrintState(); return true;
			case "texts": PrintTexts(); return true;
		}
		if (Extra.TryGetValue(cmd[0], out Action<string[]> extra)) { extra(cmd); return true; }
		return false;
	}

	static void Click(string name)
	{
		Selectable target = UnityEngine.Object.FindObjectsOfType<Selectable>()
			.FirstOrDefault(s => s.name == name && (s is Button || s is Toggle) && s.IsActive() && s.IsInteractable());
		if (target == null)
		{
			Console.WriteLine("error: no active, interactable button named '" + name + "'");
			return;
		}
		((IPointerClickHandler)target).OnPointerClick(new PointerEventData { position = Center });
		Frames.Step(1);
	}

	static void Swipe(string direction)
	{
		Vector2 dir;
		switch (direction)
		{
			case "left": dir = Vector2.left; break;
			case "right": dir = Vector2.right; break;
			case "up": dir = Vector2.up; break;
			case "down": dir = Vector2.down; break;
			default: Console.WriteLine("error: swipe left, right, up or down"); return;
		}
		Touches.Drag(Center, Center + dir * 300f, 0.1f);
	}

	static void PrintState()
	{
		var view = GameView.Instance;
		Console.WriteLine("state: " + (view != null ? view.CurrentState.ToString() : "none") + ", scene: " + SceneManager.GetActiveScene().name + Scenes.PlayerState());
	}

	static void PrintTexts()
	{
		foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
			if (t.enabled && !string.IsNullOrEmpty(t.text)) Console.WriteLine(t.name + ": " + t.text.Replace("\n", "\\n"));
	}
}

/// <summary>Frames run by the host, with its per-frame watches.</summary>
static class Frames
{
	public static event Action OnFrame;

	public static void Step(int frames)
	{
		for (int i = 0; i < frames && !Host.QuitRequested; i++)
		{
			Host.Frame();
			OnFrame?.Invoke();
		}
	}

	public static void Run(float seconds) { Step(Mathf.CeilToInt(seconds / Time.FrameStep - 1e-3f)); }

	static readonly System.Collections.Generic.Dictionary<object, string> watched = new System.Collections.Generic.Dictionary<object, string>();

	/// <summary>Prints the line when what a watched thing shows changes to something (null: nothing to show).</summary>
	public static void Watch(object key, string value, Func<string> line)
	{
		watched.TryGetValue(key, out string old);
		if (old == value) return;
		watched[key] = value;
		if (value != null) Console.WriteLine(line());
	}

	/// <summary>Prints the line when it differs from the watched thing's last one (null: nothing to show).</summary>
	public static void Watch(object key, string line) { Watch(key, line, () => line); }

	/// <summary>A watched thing's value as last seen.</summary>
	public static string Watched(object key) { watched.TryGetValue(key, out string value); return value; }
}

/// <summary>One-finger touches, frame by frame, as the device reports them.</summary>
static class Touches
{
	static void Set(Vector2 p, Vector2 delta, TouchPhase phase) { Host.SetTouches(new Touch { fingerId = 0, position = p, deltaPosition = delta, phase = phase, tapCount = 1 }); }

	public static void Tap(Vector2 p)
	{
		Set(p, Vector2.zero, TouchPhase.Began);
		Frames.Step(1);
		Set(p, Vector2.zero, TouchPhase.Ended);
		Frames.Step(1);
		Host.SetTouches();
		Frames.Step(1);
	}

	public static void Hold(Vector2 p, float seconds)
	{
		Set(p, Vector2.zero, TouchPhase.Began);
		Frames.Step(1);
		Set(p, Vector2.zero, TouchPhase.Stationary);
		Frames.Run(seconds);
		Set(p, Vector2.zero, TouchPhase.Ended);
		Frames.Step(1);
		Host.SetTouches();
		Frames.Step(1);
	}

	public static void Drag(Vector2 from, Vector2 to, float seconds)
	{
		int steps = Mathf.Max(2, Mathf.CeilToInt(seconds / Time.FrameStep));
		Set(from, Vector2.zero, TouchPhase.Began);
		Frames.Step(1);
		Vector2 last = from;
		for (int i = 1; i <= steps; i++)
		{
			Vector2 p = Vector2.Lerp(from, to, (float)i / steps);
			Set(p, p - last, TouchPhase.Moved);
			last = p;
			Frames.Step(1);
		}
		Set(to, Vector2.zero, TouchPhase.Ended);
		Frames.Step(1);
		Host.SetTouches();
		Frames.Step(1);
	}
}
