// Stand-in for UnityEngine.SceneManagement: build settings registered by the host, scenes built in code,
// single and additive loads, async loads that hold at 0.9 until activation is allowed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	/// <summary>
	/// Scenes are built by running the callback registered for them. LoadScene and LoadSceneAsync
	/// only queue a request, which ProcessPending carries out on a later frame. A Single load
	/// unloads every loaded scene first, then raises activeSceneChanged and sceneLoaded.
	/// </summary>
	public enum LoadSceneMode { Single, Additive }

	internal sealed class SceneData
	{
		static int s_NextHandle;
		public readonly int handle = ++s_NextHandle;
		public string name, path;
		public int buildIndex = -1;
		public bool isLoaded;
		public readonly List<GameObject> roots = new List<GameObject>();
	}

	public struct Scene : IEquatable<Scene>
	{
		readonly SceneData m_Data;
		internal Scene(SceneData data) { m_Data = data; }
		internal SceneData Data { get { return m_Data; } }
		public int handle { get { return m_Data != null ? m_Data.handle : 0; } }
		public string name { get { return m_Data?.name; } }
		public string path { get { return m_Data?.path; } }
		public int buildIndex { get { return m_Data != null ? m_Data.buildIndex : -1; } }
		public bool isLoaded { get { return m_Data != null && m_Data.isLoaded; } }
		public int rootCount { get { return m_Data != null ? m_Data.roots.Count : 0; } }
		public GameObject[] GetRootGameObjects() { return m_Data != null ? m_Data.roots.ToArray() : new GameObject[0]; }
		public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
		public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
		public bool Equals(Scene other) { return handle == other.handle; }
		public override bool Equals(object o) { return o is Scene s && Equals(s); }
		public override int GetHashCode() { return handle; }
	}

	public static class SceneUtility
	{
		/// <summary>The path of the build settings' scene at that index, or an empty string.</summary>
		public static string GetScenePathByBuildIndex(int buildIndex)
		{
			SceneManager.BuildEntry e = SceneManager.buildSettings.FirstOrDefault(b => b.index == buildIndex);
			return e == null ? "" : "Assets/Scenes/" + e.name + ".unity";
		}
	}

	public static class SceneManager
	{
		internal sealed class BuildEntry { public int index; public string name; public Action build; }
		internal static readonly List<BuildEntry> buildSettings = new List<BuildEntry>();
		static readonly List<SceneData> loaded = new List<SceneData>();
		static SceneData active;
		static SceneData dontDestroy;
		static readonly List<(BuildEntry entry, LoadSceneMode mode, AsyncOperation op)> pending = new List<(BuildEntry, LoadSceneMode, AsyncOperation)>();

		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;
		public static event Action<Scene, Scene> activeSceneChanged;

		internal static SceneData ActiveSceneData { get { return active; } }

		internal static SceneData DontDestroyScene
		{
			get
			{
				if (dontDestroy == null) dontDestroy = new SceneData { name = "DontDestroyOnLoad", isLoaded = true };
				return dontDestroy;
			}
		}

		internal static IEnumerable<SceneData> AllLoaded()
		{
			foreach (SceneData s in loaded.ToArray()) yield return s;
			if (dontDestroy != null) yield return dontDestroy;
		}

		/// <summary>Not Unity API: the host registers each scene of the build settings with the code that builds it.</summary>
		internal static void Register(int index, string name, Action build)
		{
			buildSettings.RemoveAll(b => b.index == index);
			buildSettings.Add(new BuildEntry { index = index, name = name, build = build });
		}

		public static int sceneCount { get { return loaded.Count; } }
		public static Scene GetActiveScene() { return new Scene(active); }
		public static Scene GetSceneAt(int index) { return new Scene(loaded[index]); }

		public static Scene GetSceneByName(string name)
		{
			return new Scene(loaded.FirstOrDefault(s => s.name == name));
		}

		/// <summary>A loaded scene of that index; a scene not loaded (or still loading) gives an invalid scene, as in Unity.</summary>
		public static Scene GetSceneByBuildIndex(int buildIndex)
		{
			return new Scene(loaded.FirstOrDefault(x => x.buildIndex == buildIndex));
		}

		static BuildEntry Entry(int index)
		{
			BuildEntry e = buildSettings.FirstOrDefault(b => b.index == index);
			if (e == null) throw new ArgumentException("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings");
			return e;
		}

		static BuildEntry Entry(string name)
		{
			BuildEntry e = buildSettings.FirstOrDefault(b => b.name == name || name.EndsWith("/" + b.name) || name == "Assets/Scenes/" + b.name + ".unity");
			if (e == null) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
			return e;
		}

		static BuildEntry Requested(int index) { Host.RaiseSceneRequested(index); return Entry(index); }

		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { pending.Add((Requested(sceneBuildIndex), mode, null)); }
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { pending.Add((Entry(sceneName), mode, null)); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { return QueueAsync(Requested(sceneBuildIndex), mode); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { return QueueAsync(Entry(sceneName), mode); }

		static AsyncOperation QueueAsync(BuildEntry e, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			pending.Add((e, mode, op));
			return op;
		}

		/// <summary>
		/// Unloads at once and returns an operation that is already complete, where Unity unloads
		/// over later frames.
		/// </summary>
		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			var op = new AsyncOperation();
			if (scene.Data != null && loaded.Contains(scene.Data)) Unload(scene.Data);
			op.Complete();
			return op;
		}
		public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { return UnloadSceneAsync(new Scene(loaded.FirstOrDefault(s => s.buildIndex == sceneBuildIndex))); }
		public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }

		/// <summary>Runs at the start of each frame: direct loads complete, async loads advance.</summary>
		internal static void ProcessPending()
		{
			foreach (var p in pending.ToArray())
			{
				if (p.op != null)
				{
					// Progress grows by a fixed 0.1 a frame, capped at 0.9, rather than following
					// real loading as in Unity.
					if (p.op.progress < 0.9f)
					{
						p.op.progress = Mathf.Min(0.9f, p.op.progress + 0.1f);
						continue;
					}
					if (!p.op.allowSceneActivation) continue;
				}
				pending.Remove(p);
				Load(p.entry, p.mode);
				p.op?.Complete();
			}
		}

		static void Unload(SceneData s)
		{
			foreach (GameObject go in s.roots.ToArray()) Engine.DestroyNow(go);
			s.isLoaded = false;
			loaded.Remove(s);
			if (active == s) active = loaded.FirstOrDefault();
			sceneUnloaded?.Invoke(new Scene(s));
		}

		/// <summary>Not Unity API: loads a scene at once (the host's first load, and each pending load).</summary>
		internal static Scene Load(BuildEntry e, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
				foreach (SceneData s in loaded.ToArray()) Unload(s);
			var data = new SceneData { name = e.name, path = "Assets/Scenes/" + e.name + ".unity", buildIndex = e.index, isLoaded = true };
			loaded.Add(data);
			SceneData previous = active;
			active = data;
			using (Engine.Suspend())
			{
				e.build?.Invoke();
			}
			if (mode == LoadSceneMode.Additive && previous != null) active = previous;
			else
			{
				Time.LevelLoaded();
				activeSceneChanged?.Invoke(new Scene(previous), new Scene(data));
			}
			if (sceneLoaded != null)
				foreach (Action<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
				{
					try { handler(new Scene(data), mode); }
					catch (Exception ex) { Debug.LogException(ex); }
				}
			return new Scene(data);
		}

		internal static void LoadNow(int index) { Load(Entry(index), LoadSceneMode.Single); }
	}
}
