// Stand-in for UnityEngine.ParticleSystem: play state and the module values set on it; no particles are simulated.
namespace UnityEngine
{
	public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
	public enum ParticleSystemSimulationSpace { Local, World, Custom }

	public struct ParticleSystemMinMaxCurve
	{
		public float constant;
		public ParticleSystemMinMaxCurve(float constant) { this.constant = constant; }
		public static implicit operator ParticleSystemMinMaxCurve(float constant) { return new ParticleSystemMinMaxCurve(constant); }
	}

	public struct ParticleSystemMinMaxGradient
	{
		public Color color;
		public ParticleSystemMinMaxGradient(Color color) { this.color = color; }
		public static implicit operator ParticleSystemMinMaxGradient(Color color) { return new ParticleSystemMinMaxGradient(color); }
	}

	public class ParticleSystem : Component, ITicked
	{
		public class Settings
		{
			public ParticleSystemMinMaxGradient startColor = Color.white;
			public ParticleSystemMinMaxCurve startSize = 1f, startSpeed = 5f, startLifetime = 5f, simulationSpeed = 1f;
			public float duration = 5f;
			public bool loop = true, playOnAwake = true;
			public int maxParticles = 1000;
			public ParticleSystemSimulationSpace simulationSpace;
		}
		public class Emission
		{
			public bool enabled = true;
			public ParticleSystemMinMaxCurve rateOverTime = 10f;
		}
		public struct MainModule
		{
			internal Settings s;
			public ParticleSystemMinMaxGradient startColor { get { return s.startColor; } set { s.startColor = value; } }
			public ParticleSystemMinMaxCurve startSize { get { return s.startSize; } set { s.startSize = value; } }
			public ParticleSystemMinMaxCurve startSpeed { get { return s.startSpeed; } set { s.startSpeed = value; } }
			public ParticleSystemMinMaxCurve startLifetime { get { return s.startLifetime; } set { s.startLifetime = value; } }
			public float simulationSpeed { get { return s.simulationSpeed.constant; } set { s.simulationSpeed = value; } }
			public float duration { get { return s.duration; } set { s.duration = value; } }
			public bool loop { get { return s.loop; } set { s.loop = value; } }
			public bool playOnAwake { get { return s.playOnAwake; } set { s.playOnAwake = value; } }
			public int maxParticles { get { return s.maxParticles; } set { s.maxParticles = value; } }
			public ParticleSystemSimulationSpace simulationSpace { get { return s.simulationSpace; } set { s.simulationSpace = value; } }
		}
		public struct EmissionModule
		{
			internal Emission e;
			public bool enabled { get { return e.enabled; } set { e.enabled = value; } }
			public ParticleSystemMinMaxCurve rateOverTime { get { return e.rateOverTime; } set { e.rateOverTime = value; } }
		}

		public Settings settings = new Settings();
		public Emission emissionSettings = new Emission();
		bool m_Playing, m_Paused, m_Started;
		float m_Time;

		public MainModule main { get { return new MainModule { s = settings }; } }
		public EmissionModule emission { get { return new EmissionModule { e = emissionSettings }; } }
		public bool isPlaying { get { AutoPlay(); return m_Playing && !m_Paused; } }
		public bool isPaused { get { return m_Paused; } }
		public float time { get { return m_Time; } set { m_Time = value; } }
		[System.Obsolete] public float duration { get { return settings.duration; } }

		void AutoPlay()
		{
			if (m_Started) return;
			m_Started = true;
			if (settings.playOnAwake) m_Playing = true;
		}

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			m_Started = true; m_Playing = true; m_Paused = false;
			if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) p.Play(false);
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
		{
			m_Started = true; m_Playing = false; m_Time = 0f;
			if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) p.Stop(false);
		}
		/// <summary>
		/// withChildren is ignored and only this system pauses; Unity also pauses child systems
		/// when it is true.
		/// </summary>
		public void Pause(bool withChildren = true) { m_Paused = true; }
		public void Clear(bool withChildren = true) { }
		/// <summary>
		/// Only the time is set here; Unity's Simulate fast-forwards the system, then leaves it
		/// paused, and honours withChildren and restart.
		/// </summary>
		public void Simulate(float t, bool withChildren = true, bool restart = true) { m_Time = t; }

		void ITicked.Tick()
		{
			AutoPlay();
			if (!m_Playing || m_Paused || !gameObject.activeInHierarchy) return;
			m_Time += Time.deltaTime * settings.simulationSpeed.constant;
			if (!settings.loop && m_Time >= settings.duration + settings.startLifetime.constant) m_Playing = false;
		}
	}

}
