// Not a Unity API: the host's side of the engine stand-in. The start program registers the build settings and
// Resources, loads the first scene, feeds input and runs frames through it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Host
	{
		/// <summary>A scene of the build settings, with the code that builds its objects.</summary>
		public static void RegisterScene(int buildIndex, string name, Action build) { SceneManager.Register(buildIndex, name, build); }

		/// <summary>An asset under a Resources path; a GameObject becomes a prefab (out of every scene, never woken).</summary>
		public static T RegisterResource<T>(string path, T asset) where T : Object
		{
			if (asset is GameObject go) MakePrefab(go);
			Resources.registered[path] = asset;
			return asset;
		}

		/// <summary>Takes a root object out of its scene: it becomes an asset that Instantiate copies.</summary>
		public static GameObject MakePrefab(GameObject go)
		{
			go.transform.SetParent(null);
			go.MoveToScene(null);
			return go;
		}

		/// <summary>Runs the code with the engine's messages held back; what it builds wakes together afterwards.</summary>
		public static void Build(Action build)
		{
			using (Engine.Suspend()) build();
		}

		/// <summary>A ScriptableObject as an asset file gives it: serialized fields filled, then set by the caller.</summary>
		public static T Asset<T>(string name, Action<T> set = null) where T : ScriptableObject
		{
			T asset = ScriptableObject.CreateInstance<T>();
			asset.name = name;
			Object.FillSerializedDefaults(asset);
			set?.Invoke(asset);
			return asset;
		}

		public static void LoadFirstScene(int buildIndex) { SceneManager.LoadNow(buildIndex); }

		/// <summary>Raised when the game asks to load a scene by build index, before the build settings are checked.</summary>
		public static event Action<int> SceneRequested;
		internal static void RaiseSceneRequested(int buildIndex) { SceneRequested?.Invoke(buildIndex); }

		public static bool QuitRequested { get { return Application.quitRequested; } }

		/// <summary>The player's end: OnApplicationQuit, then every object of the loaded scenes is destroyed (OnDisable, OnDestroy).</summary>
		public static void Quit()
		{
			foreach (MonoBehaviour mb in Engine.behaviours.ToArray())
				if (mb.m_Awoken && !mb.m_Destroyed) Engine.SendMessage(mb, "OnApplicationQuit");
			foreach (GameObject go in Roots().ToArray()) Engine.DestroyNow(go);
		}

		static readonly List<KeyCode> s_Release = new List<KeyCode>();

		/// <summary>One frame, with the input set for it; per-frame input (key down/up, touch phases) is cleared after.</summary>
		public static void Frame()
		{
			Engine.Frame();
			Input.s_KeysDown.Clear();
			Input.s_KeysUp.Clear();
			foreach (KeyCode k in s_Release) { Input.s_Keys.Remove(k); Input.s_KeysUp.Add(k); }
			s_Release.Clear();
			for (int i = 0; i < 3; i++) { Input.s_MouseDown[i] = false; Input.s_MouseUp[i] = false; }
		}

		public static void Run(float seconds)
		{
			int frames = Mathf.CeilToInt(seconds / Time.FrameStep - 1e-3f);
			for (int i = 0; i < frames && !QuitRequested; i++) Frame();
		}

		/// <summary>A key held for the next frame: down in it, up in the one after.</summary>
		public static void PressKey(KeyCode key)
		{
			Input.s_Keys.Add(key);
			Input.s_KeysDown.Add(key);
			s_Release.Add(key);
		}

		public static void SetTouches(params Touch[] touches)
		{
			Input.s_Touches = touches;
			if (Input.simulateMouseWithTouches && touches.Length > 0)
				SetMouse(touches[0].position, touches[0].phase != TouchPhase.Ended && touches[0].phase != TouchPhase.Canceled);
			else if (Input.simulateMouseWithTouches)
				SetMouse(Input.s_MousePosition, false);
		}

		public static void SetMouse(Vector3 position, bool button0)
		{
			Input.s_MousePosition = position;
			if (button0 && !Input.s_Mouse[0]) Input.s_MouseDown[0] = true;
			if (!button0 && Input.s_Mouse[0]) Input.s_MouseUp[0] = true;
			Input.s_Mouse[0] = button0;
		}

		public static void SetGyro(Quaternion attitude) { Input.gyro.attitude = attitude; }

		/// <summary>Every loaded scene's root objects, the DontDestroyOnLoad scene included.</summary>
		public static IEnumerable<GameObject> Roots() { return SceneManager.AllLoaded().SelectMany(s => s.roots.ToArray()); }
	}
}
