// Stand-in for the Unify community wiki's Interpolate script (Catmull-Rom part), written from the Catmull-Rom spline formula.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Interpolate
{
	/// <summary>The Catmull-Rom curve through the transforms' current positions.</summary>
	public static IEnumerable<Vector3> NewCatmullRom(Transform[] nodes, int slices, bool loop)
	{
		return NewCatmullRom(nodes.Select(t => t.position).ToArray(), slices, loop);
	}

	/// <summary>
	/// The Catmull-Rom curve through the points: the first point, then for each span between two
	/// points `slices` points (at least one) ending on the next point, so every control point is
	/// on the curve. With loop, one more span closes the curve back to the first point.
	/// </summary>
	public static IEnumerable<Vector3> NewCatmullRom(Vector3[] points, int slices, bool loop)
	{
		int n = points.Length;
		if (n == 0) yield break;
		yield return points[0];
		if (slices < 1) slices = 1;
		int spans = loop && n > 1 ? n : n - 1;
		for (int i = 0; i < spans; i++)
		{
			Vector3 p1 = points[i], p2 = points[(i + 1) % n];
			Vector3 p0 = i > 0 ? points[i - 1] : loop ? points[n - 1] : p1;
			Vector3 p3 = i + 2 < n || loop ? points[(i + 2) % n] : p2;
			for (int s = 1; s <= slices; s++)
			{
				if (s == slices) { yield return p2; continue; }
				float t = (float)s / slices, t2 = t * t, t3 = t2 * t;
				yield return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
			}
		}
	}
}
