using UnityEngine;

namespace Utils.Helpers
{
	/// <summary>
	/// Small variations for audio sources, so repeated sounds do not all sound the same.
	/// </summary>
	public static class AudioHelper
	{
		/// <summary>
		/// Sets the pitch to 1 plus a random offset in [subtract, add].
		/// </summary>
		public static void RandomizePitch(AudioSource source, float subtract = -0.2f, float add = 0.2f)
		{
			source.pitch = 1f + Random.Range(subtract, add);
		}

		/// <summary>
		/// Sets the volume to 1 plus a random offset in [subtract, add], clamped to [0, 1].
		/// </summary>
		public static void RandomizeVolume(AudioSource source, float subtract = -0.2f, float add = 0.2f)
		{
			source.volume = Mathf.Clamp01(1f + Random.Range(subtract, add));
		}
	}
}
