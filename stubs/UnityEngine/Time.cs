// Stand-in for UnityEngine.Time: a fixed step of 1/60 s per frame, scaled by timeScale.
namespace UnityEngine
{
	public static class Time
	{
		public const float FrameStep = 1f / 60f;
		static float s_TimeScale = 1f;
		public static float time { get; private set; }
		static float s_DeltaTime;
		/// <summary>Inside FixedUpdate (and what the physics step runs) it is fixedDeltaTime, as in Unity.</summary>
		public static float deltaTime { get { return InFixedStep ? fixedDeltaTime : s_DeltaTime; } }
		internal static bool InFixedStep;
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime { get; internal set; }
		public static int frameCount { get; private set; }
		public static float timeSinceLevelLoad { get { return time - s_LevelLoadTime; } }
		static float s_LevelLoadTime;
		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = Mathf.Max(0f, value); }
		}

		internal static void Advance()
		{
			frameCount++;
			unscaledDeltaTime = FrameStep;
			unscaledTime += FrameStep;
			s_DeltaTime = FrameStep * s_TimeScale;
			time += s_DeltaTime;
		}

		internal static void LevelLoaded() { s_LevelLoadTime = time; }
	}
}
