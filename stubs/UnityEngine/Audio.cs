// Stand-in for Unity's audio: clips with a length, sources that play for that length and then stop,
// and mixers with exposed float parameters. No sound is made.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		internal readonly Dictionary<string, float> m_Params = new Dictionary<string, float>();
		internal readonly List<AudioMixerGroup> m_Groups = new List<AudioMixerGroup>();
		public AudioMixerGroup outputAudioMixerGroup;
		/// <summary>
		/// Any name is stored and true is always returned; Unity's SetFloat returns false and
		/// changes nothing for a name that is not an exposed parameter of the mixer.
		/// </summary>
		public bool SetFloat(string name, float value) { m_Params[name] = value; return true; }
		public bool GetFloat(string name, out float value) { return m_Params.TryGetValue(name, out value); }
		/// <summary>Not Unity API: the host adds the mixer's groups.</summary>
		public AudioMixerGroup AddGroup(string name) { var g = new AudioMixerGroup { name = name, audioMixer = this }; m_Groups.Add(g); return g; }
		public AudioMixerGroup[] FindMatchingGroups(string subPath) { return m_Groups.Where(g => g.name.Contains(subPath)).ToArray(); }
	}

	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer { get; internal set; }
	}

}

namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioClip : Object
	{
		public float length { get; set; }
		public int frequency { get; set; } = 44100;
		public int channels { get; set; } = 1;
		/// <summary>A silent clip of the given length, as the host's placeholder art.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency, channels = channels, frequency = frequency };
		}
	}

	public class AudioSource : Behaviour, ITicked
	{
		public AudioClip clip;
		public AudioMixerGroup outputAudioMixerGroup;
		public float volume = 1f, pitch = 1f, spatialBlend, dopplerLevel = 1f, spread, minDistance = 1f, maxDistance = 500f;
		public bool loop, playOnAwake = true, ignoreListenerPause;
		public int priority = 128;
		public AudioRolloffMode rolloffMode;
		bool m_Playing, m_Paused;
		float m_Time, m_Delay;
		readonly List<float> m_OneShots = new List<float>();

		public bool isPlaying { get { return (m_Playing || m_OneShots.Count > 0) && !m_Paused; } }
		public float time { get { return m_Time; } set { m_Time = Mathf.Max(0f, value); } }

		internal override void EngineEnabled(bool on)
		{
			if (on && playOnAwake && clip != null && !m_Playing) Play();
			if (!on) { m_Playing = false; m_OneShots.Clear(); }
		}

		public void Play() { Play(0UL); }
		public void Play(ulong delay)
		{
			if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
			m_Playing = clip != null; m_Paused = false; m_Time = 0f; m_Delay = delay / 44100f;
		}
		public void PlayDelayed(float delay) { Play(); m_Delay = delay; }
		public void PlayOneShot(AudioClip c, float volumeScale = 1f)
		{
			if (c == null || !isActiveAndEnabled) return;
			m_OneShots.Add(c.length);
		}
		public void Stop() { m_Playing = false; m_Paused = false; m_Time = 0f; m_OneShots.Clear(); }
		public void Pause() { m_Paused = true; }
		public void UnPause() { m_Paused = false; }

		void ITicked.Tick()
		{
			if (m_Paused || (AudioListener.pause && !ignoreListenerPause)) return;
			float dt = Time.unscaledDeltaTime;
			for (int i = m_OneShots.Count - 1; i >= 0; i--) { m_OneShots[i] -= dt; if (m_OneShots[i] <= 0f) m_OneShots.RemoveAt(i); }
			if (!m_Playing) return;
			if (m_Delay > 0f) { m_Delay -= dt; return; }
			if (clip == null) { m_Playing = false; return; }
			// Pitch is taken as its absolute value, so a negative pitch advances time like a
			// positive one; in Unity a negative pitch plays the clip backwards.
			m_Time += dt * Mathf.Abs(pitch);
			if (m_Time >= clip.length)
			{
				if (loop) m_Time = clip.length > 0f ? m_Time % clip.length : 0f;
				else { m_Playing = false; m_Time = 0f; }
			}
		}
	}
}
