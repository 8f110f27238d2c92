using UnityEngine;

namespace Utils.Helpers
{
	public static class VectorHelper
	{
		/// <summary>
		/// Converts spherical coordinates (angles in radians) to a Cartesian point; elevation is
		/// measured up from the horizontal plane, polar around the y axis.
		/// </summary>
		public static void SphericalToCartesian(float radius, float polar, float elevation, out Vector3 outCart)
		{
			float a = radius * Mathf.Cos(elevation);
			outCart.x = a * Mathf.Cos(polar);
			outCart.y = radius * Mathf.Sin(elevation);
			outCart.z = a * Mathf.Sin(polar);
		}
	}
}
