// Stand-in for the Unify community wiki's TubeRenderer script: builds a tube mesh around a line of points, written from its description.
using UnityEngine;

public class TubeRenderer : MonoBehaviour
{
	public Material material;

	/// <summary>
	/// Builds the tube into this object's MeshFilter (points in the object's local space): a ring of
	/// crossSegments vertices (at least 3) around each point, square to the line, and two triangles
	/// between each pair of neighbouring vertices of consecutive rings, facing outward. Vertices
	/// get the colour; the MeshRenderer gets the material.
	/// </summary>
	public void SetPoints(Vector3[] points, float radius, Color col, int crossSegments)
	{
		MeshFilter mf = GetComponent<MeshFilter>();
		if (mf == null) mf = gameObject.AddComponent<MeshFilter>();
		MeshRenderer mr = GetComponent<MeshRenderer>();
		if (mr == null) mr = gameObject.AddComponent<MeshRenderer>();
		if (material != null) mr.sharedMaterial = material;

		int seg = Mathf.Max(3, crossSegments), count = points.Length;
		var vertices = new Vector3[count * seg];
		var normals = new Vector3[count * seg];
		var uv = new Vector2[count * seg];
		var colors = new Color[count * seg];
		var triangles = new int[Mathf.Max(0, count - 1) * seg * 6];
		Vector3 normal = Vector3.zero;
		for (int i = 0; i < count; i++)
		{
			Vector3 tangent = (points[Mathf.Min(i + 1, count - 1)] - points[Mathf.Max(i - 1, 0)]).normalized;
			if (tangent == Vector3.zero) tangent = Vector3.forward;
			// The ring's frame is carried along from the last ring so the tube does not twist.
			if (normal == Vector3.zero) normal = Mathf.Abs(Vector3.Dot(tangent, Vector3.up)) > 0.9f ? Vector3.right : Vector3.up;
			normal = (normal - tangent * Vector3.Dot(normal, tangent)).normalized;
			if (normal == Vector3.zero) normal = Mathf.Abs(Vector3.Dot(tangent, Vector3.up)) > 0.9f ? Vector3.right : Vector3.up;
			Vector3 binormal = Vector3.Cross(tangent, normal);
			for (int k = 0; k < seg; k++)
			{
				float a = 2f * Mathf.PI * k / seg;
				Vector3 dir = Mathf.Cos(a) * normal + Mathf.Sin(a) * binormal;
				int v = i * seg + k;
				vertices[v] = points[i] + dir * radius;
				normals[v] = dir;
				uv[v] = new Vector2((float)k / seg, count > 1 ? (float)i / (count - 1) : 0f);
				colors[v] = col;
				if (i + 1 < count)
				{
					int next = i * seg + (k + 1) % seg, t = (i * seg + k) * 6;
					triangles[t] = v; triangles[t + 1] = next; triangles[t + 2] = v + seg;
					triangles[t + 3] = next; triangles[t + 4] = next + seg; triangles[t + 5] = v + seg;
				}
			}
		}
		Mesh mesh = mf.mesh;
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.uv = uv;
		mesh.colors = colors;
		mesh.triangles = triangles;
		mesh.RecalculateBounds();
	}
}
