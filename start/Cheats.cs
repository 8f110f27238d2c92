// The developer tools' inputs and prints: a two-finger pinch, a drag on a free camera stick, and what the cheat pad
// blinks.
using System;
using System.Globalization;
using System.Linq;
using Cinemachine;
using Evdarel.CameraManagement;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

static partial class Content
{
	static partial void CreateCheats()
	{
		Program.Extra["pinch"] = cmd => Pinch(cmd[1] == "out", cmd.Length > 2 ? Program.Number(cmd[2]) : 0.5f);
		Program.Extra["stick"] = cmd => Stick(cmd[1], new Vector2(Program.Number(cmd[2]), Program.Number(cmd[3])), cmd.Length > 4 ? Program.Number(cmd[4]) : 1f);
		Frames.OnFrame += WatchPad;
	}

	/// <summary>Two fingers either side of the screen's centre moving apart (out) or together (in) over S seconds;
	/// then prints the live virtual camera's field of view and the zoom indication.</summary>
	static void Pinch(bool apart, float seconds)
	{
		float from = apart ? 100f : 200f, to = apart ? 200f : 100f;
		int steps = Mathf.Max(2, Mathf.CeilToInt(seconds / Time.FrameStep));
		for (int i = 0; i <= steps + 1; i++)
		{
			float d = Mathf.Lerp(from, to, Mathf.Clamp01((float)i / steps)), last = Mathf.Lerp(from, to, Mathf.Clamp01((i - 1f) / steps));
			TouchPhase phase = i == 0 ? TouchPhase.Began : i > steps ? TouchPhase.Ended : TouchPhase.Moved;
			Host.SetTouches(Finger(0, -d, i == 0 ? 0f : last - d, phase), Finger(1, d, i == 0 ? 0f : d - last, phase));
			Frames.Step(1);
		}
		Host.SetTouches();
		Frames.Step(1);
		GameObject live = CameraManager.Instance.CurrentCamera;
		GameObject indication = GameObject.Find("Canvas_ZoomIndication");
		Console.WriteLine("pinch: field of view " + live.GetComponentInChildren<CinemachineVirtualCamera>().m_Lens.FieldOfView.ToString("0.0", CultureInfo.InvariantCulture)
			+ ", zoom indication " + (indication.transform.GetChild(0).gameObject.activeSelf ? "shown at " + indication.GetComponentInChildren<UnityEngine.UI.Slider>(true).value.ToString("0.00", CultureInfo.InvariantCulture) : "hidden"));
	}

	static Touch Finger(int id, float x, float dx, TouchPhase phase)
	{
		return new Touch { fingerId = id, position = Program.Center + new Vector2(x, 0f), deltaPosition = new Vector2(dx, 0f), phase = phase, tapCount = 1 };
	}

	/// <summary>Presses the active stick named NAME, drags it by (DX, DY) and holds it there for S seconds, as the
	/// EventSystem calls its handlers; then prints where the main camera is and faces.</summary>
	static void Stick(string name, Vector2 by, float seconds)
	{
		VirtualMiniStick stick = Object.FindObjectsOfType<VirtualMiniStick>().FirstOrDefault(s => s.name == name);
		if (stick == null) { Console.WriteLine("error: no active stick named '" + name + "'"); return; }
		Vector2 at = stick.transform.position;
		stick.OnPointerDown(new PointerEventData { position = at, pressPosition = at });
		Frames.Step(1);
		int frames = Mathf.CeilToInt(seconds / Time.FrameStep - 1e-3f);
		for (int i = 0; i < frames; i++)
		{
			stick.OnDrag(new PointerEventData { position = at + by, pressPosition = at });
			Frames.Step(1);
		}
		stick.OnPointerUp(new PointerEventData { position = at + by, pressPosition = at });
		Frames.Step(1);
		Transform cam = Camera.main.transform;
		Console.WriteLine("stick " + name + ": camera at " + cam.position + " turned " + cam.eulerAngles);
	}


	/// <summary>Prints each cell of the cheat pad as it lights up and the cheat's name when the pad shows it.</summary>
	static void WatchPad()
	{
		BlinkController pad = DebugManager.Instance != null ? DebugManager.Instance.CheatVisualController : null;
		if (pad == null) return;
		foreach (DisplayMapping cell in pad.mapping)
			Frames.Watch(cell, cell.Visual.color.a >= 1f ? "lit" : null, () => "pad: " + cell.mapping);
		Frames.Watch(pad.TextDisplay, pad.TextDisplay.enabled ? "shown" : null, () => "pad shows: " + pad.TextDisplay.text);
	}
}
