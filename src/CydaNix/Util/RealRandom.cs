using System.Security.Cryptography;

namespace CydaNix.Util
{
	/// <summary>
	/// Random numbers from the system's cryptographic generator, independent of UnityEngine.Random
	/// and its seed.
	/// </summary>
	public static class RealRandom
	{
		/// <summary>
		/// An int in [min, max], both ends included, so a Fisher-Yates shuffle can draw i itself.
		/// </summary>
		public static int Next(int min, int max)
		{
			return max <= min ? min : RandomNumberGenerator.GetInt32(min, max + 1);
		}

		/// <summary>
		/// A float in [min, max).
		/// </summary>
		public static float Next(float min, float max)
		{
			double unit = RandomNumberGenerator.GetInt32(int.MaxValue) / (double)int.MaxValue;
			return (float)(min + unit * (max - min));
		}
	}
}
