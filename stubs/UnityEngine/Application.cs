// Stand-in for UnityEngine.Debug, Application, Screen, SystemInfo, PlayerPrefs (a file beside GAME_DATA_DIR),
// Resources (what the host registers), TextAsset, JsonUtility and Gizmos.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Debug
	{
		static void Write(LogType type, object message)
		{
			string text = message?.ToString() ?? "Null";
			Console.Out.WriteLine(type == LogType.Log ? text : type + ": " + text);
			Console.Out.Flush();
			Application.RaiseLog(text, type == LogType.Exception ? Environment.StackTrace : "", type);
		}
		public static void Log(object message) { Write(LogType.Log, message); }
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
		public static void Assert(bool condition, object message = null) { if (!condition) Write(LogType.Assert, message ?? "Assertion failed"); }
		/// <summary>
		/// These four bodies are empty, so no line is drawn; Unity draws these lines in the
		/// editor's Scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		internal static void RaiseLog(string text, string stack, LogType type)
		{
			LogCallback cb = logMessageReceived;
			if (cb == null) return;
			logMessageReceived = null; // a handler that logs does not recurse
			try { cb(text, stack, type); }
			finally { logMessageReceived += cb; }
		}

		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}
		public static string dataPath { get { return Path.Combine(persistentDataPath, "Data"); } }
		/// <summary>
		/// platform, systemLanguage and version have setters here; all three are read-only in
		/// Unity.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		/// <summary>
		/// Always true here; Unity gives false in the editor outside Play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static string version { get; set; } = "1.0";
		/// <summary>
		/// Only logs the address; Unity opens it with the system's default handler, such as a
		/// browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		internal static bool quitRequested;
		/// <summary>
		/// Only sets the flag; Unity closes the running player, and ignores the call in the editor.
		/// </summary>
		public static void Quit() { quitRequested = true; }
	}

	public static class Screen
	{
		/// <summary>
		/// width and height have setters and fixed defaults here; in Unity both are read-only and
		/// report the real window size.
		/// </summary>
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Settable, with a fixed default, here; Unity's deviceModel is read-only and reports the
		/// device.
		/// </summary>
		public static string deviceModel { get; set; } = "StandIn,1";
	}

	/// <summary>Kept in a text file beside persistentDataPath (as in Unity, not inside it), written on every change.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Prefs;
		static string FilePath { get { return Path.TrimEndingDirectorySeparator(Application.persistentDataPath) + ".prefs"; } }

		static Dictionary<string, object> Prefs
		{
			get
			{
				if (s_Prefs != null) return s_Prefs;
				s_Prefs = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						string[] p = line.Split('\t');
						if (p.Length != 3) continue;
						string key = Unescape(p[1]), val = Unescape(p[2]);
						if (p[0] == "i") s_Prefs[key] = int.Parse(val);
						else if (p[0] == "f") s_Prefs[key] = float.Parse(val, System.Globalization.CultureInfo.InvariantCulture);
						else s_Prefs[key] = val;
					}
				return s_Prefs;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char c = s[++i];
					sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				}
				else sb.Append(s[i]);
			}
			return sb.ToString();
		}

		public static void Save()
		{
			var lines = Prefs.Select(kv => (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Escape(kv.Key) + "\t"
				+ Escape(kv.Value is float f ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : kv.Value.ToString()));
			File.WriteAllLines(FilePath, lines);
		}

		/// <summary>Not Unity API: forgets the cached values so the file is read again (a new process does that).</summary>
		internal static void Reload() { s_Prefs = null; }

		public static void SetInt(string key, int value) { Prefs[key] = value; Save(); }
		public static void SetFloat(string key, float value) { Prefs[key] = value; Save(); }
		public static void SetString(string key, string value) { Prefs[key] = value ?? ""; Save(); }
		public static int GetInt(string key, int defaultValue = 0) { return Prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return Prefs.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteAll() { Prefs.Clear(); Save(); }
	}

	public class TextAsset : Object
	{
		readonly string m_Text;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Text = text ?? ""; }
		public string text { get { return m_Text; } }
		public override string ToString() { return m_Text; }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

		public static Object Load(string path) { return registered.TryGetValue(path, out Object o) && o ? o : null; }
		public static Object Load(string path, Type systemTypeInstance) { Object o = Load(path); return o != null && systemTypeInstance.IsInstanceOfType(o) ? o : null; }
		public static T Load<T>(string path) where T : Object { return Load(path) as T; }
		public static T[] LoadAll<T>(string path) where T : Object
		{
			string prefix = path.TrimEnd('/') + "/";
			return registered.Where(kv => (path == "" || kv.Key.StartsWith(prefix) || kv.Key == path) && kv.Value is T).Select(kv => (T)kv.Value).ToArray();
		}
		/// <summary>Live objects of the type, assets and inactive objects included, in an array of that type.</summary>
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			var found = Object.s_All.Where(o => !o.m_Destroyed && type.IsInstanceOfType(o)).ToArray();
			Array typed = Array.CreateInstance(type, found.Length);
			Array.Copy(found, typed, found.Length);
			return (Object[])typed;
		}
		public static T[] FindObjectsOfTypeAll<T>() where T : Object { return (T[])FindObjectsOfTypeAll(typeof(T)); }
	}

	public static class JsonUtility
	{
		/// <summary>
		/// IncludeFields adds public fields to what System.Text.Json already handles, public
		/// properties. So public properties are written and read here, which Unity skips, and
		/// private fields marked SerializeField are not, which Unity includes.
		/// </summary>
		static readonly System.Text.Json.JsonSerializerOptions s_Options = new System.Text.Json.JsonSerializerOptions { IncludeFields = true };

		/// <summary>Public fields of an object; a top-level collection gives "{}" as in Unity.</summary>
		public static string ToJson(object obj, bool prettyPrint = false)
		{
			if (obj == null) return "";
			if (obj is IEnumerable && !(obj is string)) return "{}";
			return System.Text.Json.JsonSerializer.Serialize(obj, obj.GetType(), s_Options);
		}

		/// <summary>Null for an empty text or a collection type (JSON must represent an object type).</summary>
		public static T FromJson<T>(string json)
		{
			if (string.IsNullOrWhiteSpace(json) || typeof(IEnumerable).IsAssignableFrom(typeof(T)) && typeof(T) != typeof(string)) return default(T);
			return System.Text.Json.JsonSerializer.Deserialize<T>(json, s_Options);
		}

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrWhiteSpace(json)) return null;
			return System.Text.Json.JsonSerializer.Deserialize(json, type, s_Options);
		}
	}

	/// <summary>Editor drawing: nothing is drawn here.</summary>
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
	}

}
