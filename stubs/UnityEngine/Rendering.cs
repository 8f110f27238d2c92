// Stand-in for Unity's rendering objects: renderers, materials (named properties), meshes, sprites, textures,
// lines, text meshes, lights, particles and cameras keep the values set on them. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
	/// <summary>
	/// Keeps rendering state as plain fields. Materials key their properties by name, and
	/// Shader.PropertyToID hands out ids that count up from 0 in the order names are first seen.
	/// Renderers copy their shared materials once, on the first read of materials or material.
	/// </summary>
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
	public enum ReflectionProbeUsage { Off, BlendProbes, BlendProbesAndSkybox, Simple }
	public enum LightProbeUsage { Off, BlendProbes, UseProxyVolume = 2, CustomProvided = 4 }
}

namespace UnityEngine
{
	public enum MotionVectorGenerationMode { Camera, Object, ForceNoMotion }

	public class Shader : Object
	{
		static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
		internal static readonly List<string> s_Names = new List<string>();
		/// <summary>
		/// Every call gives a new shader and never null, unlike Unity, which returns null for a
		/// shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
		public static int PropertyToID(string name)
		{
			if (!s_Ids.TryGetValue(name, out int id)) { id = s_Names.Count; s_Ids[name] = id; s_Names.Add(name); }
			return id;
		}
	}

	/// <summary>Properties by name; a property exists once set (or when the host declares it).</summary>
	public class Material : Object
	{
		internal Dictionary<string, object> m_Props = new Dictionary<string, object>();
		public Shader shader;
		public int renderQueue = -1;

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader; name = source.name; renderQueue = source.renderQueue;
			m_Props = new Dictionary<string, object>(source.m_Props);
		}
		public Material() { }

		static string N(int id) { return Shader.s_Names[id]; }
		public bool HasProperty(string name) { return m_Props.ContainsKey(name); }
		public bool HasProperty(int id) { return HasProperty(N(id)); }
		/// <summary>Not Unity API: the host declares a property that the shader has, with its default.</summary>
		public Material With(string property, object value) { m_Props[property] = value; return this; }

		T Get<T>(string n, T fallback) { return m_Props.TryGetValue(n, out object v) && v is T t ? t : fallback; }
		public void SetFloat(string n, float v) { m_Props[n] = v; }
		public void SetFloat(int id, float v) { SetFloat(N(id), v); }
		public float GetFloat(string n) { return Get(n, 0f); }
		public float GetFloat(int id) { return GetFloat(N(id)); }
		public void SetInt(string n, int v) { m_Props[n] = (float)v; }
		public int GetInt(string n) { return (int)GetFloat(n); }
		public void SetColor(string n, Color v) { m_Props[n] = v; }
		public void SetColor(int id, Color v) { SetColor(N(id), v); }
		public Color GetColor(string n) { return m_Props.TryGetValue(n, out object v) ? v is Color c ? c : v is Vector4 w ? (Color)w : Color.clear : Color.clear; }
		public Color GetColor(int id) { return GetColor(N(id)); }
		public void SetVector(string n, Vector4 v) { m_Props[n] = v; }
		public void SetVector(int id, Vector4 v) { SetVector(N(id), v); }
		public Vector4 GetVector(string n) { return m_Props.TryGetValue(n, out object v) ? v is Vector4 w ? w : v is Color c ? (Vector4)c : Vector4.zero : Vector4.zero; }
		public Vector4 GetVector(int id) { return GetVector(N(id)); }
		public void SetTexture(string n, Texture t) { m_Props[n] = t; }
		public Texture GetTexture(string n) { return Get<Texture>(n, null); }
		public void SetTextureOffset(string n, Vector2 offset) { m_Props[n + "_ST.offset"] = offset; }
		public Vector2 GetTextureOffset(string n) { return Get(n + "_ST.offset", Vector2.zero); }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
	}

	public class Texture : Object
	{
		public int width { get; set; } = 1;
		public int height { get; set; } = 1;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		/// <summary>
		/// Empty here; Unity's Apply uploads the pixels to the GPU.
		/// </summary>
		public void Apply() { }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; set; }
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		/// <summary>
		/// Centred on the origin with the rect's size, ignoring the pivot and pixels per unit that
		/// Unity uses to size and place sprite bounds.
		/// </summary>
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width, rect.height, 0f)); } }
		public Vector2 pivot { get; set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect, pivot = pivot }; }
	}

	public class Mesh : Object
	{
		/// <summary>
		/// These are plain array fields handed out as they are, where Unity's mesh properties copy
		/// on get and set.
		/// </summary>
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];
		public Bounds bounds;
		public int vertexCount { get { return vertices.Length; } }
		public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
		public void SetTriangles(int[] t, int submesh) { triangles = t; }
		public void SetTriangles(List<int> t, int submesh) { triangles = t.ToArray(); }
		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = new Bounds(); return; }
			var b = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 v in vertices) b.Encapsulate(v);
			bounds = b;
		}
		public void RecalculateNormals()
		{
			var n = new Vector3[vertices.Length];
			for (int i = 0; i + 2 < triangles.Length; i += 3)
			{
				Vector3 a = vertices[triangles[i]], b = vertices[triangles[i + 1]], c = vertices[triangles[i + 2]];
				Vector3 f = Vector3.Cross(b - a, c - a);
				n[triangles[i]] += f; n[triangles[i + 1]] += f; n[triangles[i + 2]] += f;
			}
			normals = n.Select(v => v.normalized).ToArray();
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh
		{
			get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; }
			set { sharedMesh = value; }
		}
	}

	public class Renderer : Component
	{
		internal Material[] m_Shared = new Material[0];
		bool m_Instanced;
		public bool enabled = true;
		public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
		public bool receiveShadows = true;
		public ReflectionProbeUsage reflectionProbeUsage = ReflectionProbeUsage.BlendProbes;
		public LightProbeUsage lightProbeUsage = LightProbeUsage.BlendProbes;
		public MotionVectorGenerationMode motionVectorGenerationMode;
		/// <summary>
		/// Enabled and active is enough here; Unity's isVisible asks whether any camera sees the
		/// renderer.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		/// <summary>
		/// A box at the transform's position sized by its lossy scale, not the mesh's world bounds
		/// as in Unity.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }

		public Material sharedMaterial
		{
			get { return m_Shared.Length > 0 ? m_Shared[0] : null; }
			set { if (m_Shared.Length == 0) m_Shared = new Material[1]; m_Shared[0] = value; }
		}
		public Material[] sharedMaterials { get { return (Material[])m_Shared.Clone(); } set { m_Shared = (Material[])value.Clone(); m_Instanced = false; } }
		/// <summary>The renderer's own copies, made on first access as Unity does.</summary>
		public Material[] materials
		{
			get
			{
				if (!m_Instanced)
				{
					m_Shared = m_Shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
					m_Instanced = true;
				}
				return (Material[])m_Shared.Clone();
			}
			set { m_Shared = (Material[])value.Clone(); m_Instanced = true; }
		}
		public Material material
		{
			get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
			set { sharedMaterial = value; m_Instanced = true; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public Vector2 size = Vector2.one;
	}

	public class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[0];
		public bool loop;
		public float startWidth = 1f, endWidth = 1f, widthMultiplier = 1f;
		public Color startColor = Color.white, endColor = Color.white;
		public Gradient colorGradient = new Gradient();
		public int positionCount
		{
			get { return m_Positions.Length; }
			set { Array.Resize(ref m_Positions, Math.Max(0, value)); }
		}
		[Obsolete] public void SetVertexCount(int count) { positionCount = count; }
		public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
		public Vector3 GetPosition(int index) { return m_Positions[index]; }
		public void SetPositions(Vector3[] positions) { if (positions.Length > m_Positions.Length) positionCount = positions.Length; Array.Copy(positions, m_Positions, positions.Length); }
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class Font : Object { }

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public int fontSize;
		public TextAnchor anchor;
		public Font font;
	}

	public enum LightType { Spot, Directional, Point, Area }

	public class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public Color color = Color.white;
		public float intensity = 1f, range = 10f;
	}

}
