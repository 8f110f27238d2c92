// Stand-in for Unity's physics: box and sphere colliders as shapes at their transforms, raycasts and
// overlap queries with layer masks, and trigger/collision enter/exit computed each fixed step.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		public Bounds bounds { get { Vector3 e = WorldExtents(); return new Bounds(WorldCenter(), e * 2f); } }
		internal abstract Vector3 WorldCenter();
		internal abstract Vector3 WorldExtents();
		/// <summary>Distance along the ray to the shape's surface, or -1.</summary>
		internal abstract float Intersect(Ray ray);
		internal abstract bool Overlaps(Vector3 point, float radius);
		internal bool Live { get { return enabled && !m_Destroyed && gameObject.activeInHierarchy && gameObject.InScene; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Vector3 WorldCenter() { return transform.TransformPoint(center); }
		internal override Vector3 WorldExtents()
		{
			Vector3 h = Vector3.Scale(size, transform.lossyScale) * 0.5f;
			Quaternion r = transform.rotation;
			Vector3 ax = r * new Vector3(h.x, 0, 0), ay = r * new Vector3(0, h.y, 0), az = r * new Vector3(0, 0, h.z);
			return new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x), Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y), Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
		}
		Vector3 HalfSize { get { Vector3 s = Vector3.Scale(size, transform.lossyScale) * 0.5f; return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); } }
		internal override float Intersect(Ray ray)
		{
			Quaternion inv = Quaternion.Inverse(transform.rotation);
			Vector3 o = inv * (ray.origin - WorldCenter()), d = inv * ray.direction, h = HalfSize;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1e-8f) { if (o[i] < -h[i] || o[i] > h[i]) return -1f; continue; }
				float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
				if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
				tmin = Mathf.Max(tmin, t1); tmax = Mathf.Min(tmax, t2);
				if (tmin > tmax) return -1f;
			}
			// A ray whose origin is inside the box returns 0 here, while Unity's raycasts do not
			// detect a collider their origin is inside.
			if (tmax < 0f) return -1f;
			return tmin >= 0f ? tmin : 0f;
		}
		internal override bool Overlaps(Vector3 point, float radius)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (point - WorldCenter()), h = HalfSize;
			Vector3 c = new Vector3(Mathf.Clamp(p.x, -h.x, h.x), Mathf.Clamp(p.y, -h.y, h.y), Mathf.Clamp(p.z, -h.z, h.z));
			return (p - c).sqrMagnitude <= radius * radius;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
		internal override Vector3 WorldCenter() { return transform.TransformPoint(center); }
		internal override Vector3 WorldExtents() { float r = WorldRadius; return new Vector3(r, r, r); }
		internal override float Intersect(Ray ray)
		{
			Vector3 oc = ray.origin - WorldCenter();
			float r = WorldRadius, b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - r * r;
			// An origin inside the sphere gives a hit at distance 0 here; Unity's raycasts skip
			// such a collider.
			if (c <= 0f) return 0f;
			float disc = b * b - c;
			if (disc < 0f) return -1f;
			float t = -b - Mathf.Sqrt(disc);
			return t >= 0f ? t : -1f;
		}
		internal override bool Overlaps(Vector3 point, float radius) { float r = WorldRadius + radius; return (point - WorldCenter()).sqrMagnitude <= r * r; }
	}

	public class Rigidbody : Component
	{
		/// <summary>
		/// These values are only stored: nothing here moves the body, whereas Unity applies
		/// velocity, gravity and drag every fixed step.
		/// </summary>
		public Vector3 velocity, angularVelocity;
		public bool isKinematic, useGravity = true;
		public float drag;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public void MovePosition(Vector3 p) { transform.position = p; }
	}

	public struct RaycastHit
	{
		internal Collider m_Collider;
		public Collider collider { get { return m_Collider; } }
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
		public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
	}

	public class Collision
	{
		internal Collider m_Collider;
		public Collider collider { get { return m_Collider; } }
		public GameObject gameObject { get { return m_Collider.gameObject; } }
		public Transform transform { get { return m_Collider.transform; } }
		public Rigidbody rigidbody { get { return m_Collider.attachedRigidbody; } }
	}

	public static class Physics
	{
		internal static readonly List<Collider> colliders = new List<Collider>();
		static readonly HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();
		public const int DefaultRaycastLayers = ~(1 << 2);
		public const int AllLayers = -1;
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
		public static bool queriesHitTriggers { get; set; } = true;

		static bool Accept(Collider c, int mask, QueryTriggerInteraction q)
		{
			if (!c.Live || (mask & (1 << c.gameObject.layer)) == 0) return false;
			if (c.isTrigger && (q == QueryTriggerInteraction.Ignore || q == QueryTriggerInteraction.UseGlobal && !queriesHitTriggers)) return false;
			return true;
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{
			var ray = new Ray(origin, direction);
			var hits = new List<RaycastHit>();
			foreach (Collider c in colliders.ToArray())
			{
				if (!Accept(c, layerMask, q)) continue;
				float t = c.Intersect(ray);
				if (t < 0f || t > maxDistance) continue;
				Vector3 p = ray.GetPoint(t);
				// The normal points from the collider's center to the hit point, so a box hit does
				// not get the face normal that Unity reports.
				hits.Add(new RaycastHit { m_Collider = c, distance = t, point = p, normal = (p - c.WorldCenter()).normalized });
			}
			// Hits come sorted nearest first; Unity's RaycastAll gives no guaranteed order.
			return hits.OrderBy(h => h.distance).ToArray();
		}
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return RaycastAll(ray.origin, ray.direction, maxDistance, layerMask); }

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit[] hits = RaycastAll(origin, direction, maxDistance, layerMask, q);
			hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
			return hits.Length > 0;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return Raycast(origin, direction, out RaycastHit _, maxDistance, layerMask); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask); }
		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return Raycast(ray.origin, ray.direction, out RaycastHit _, maxDistance, layerMask); }
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers) { return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask); }
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers) { return Linecast(start, end, out RaycastHit _, layerMask); }

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{
			return colliders.Where(c => Accept(c, layerMask, q) && c.Overlaps(position, radius)).ToArray();
		}

		static bool Touching(Collider a, Collider b)
		{
			Bounds ba = a.bounds, bb = b.bounds;
			if (!ba.Intersects(bb)) return false;
			if (a is SphereCollider sa) return b.Overlaps(sa.WorldCenter(), sa.WorldRadius);
			if (b is SphereCollider sb) return a.Overlaps(sb.WorldCenter(), sb.WorldRadius);
			// Two boxes count as touching when their world axis-aligned bounds meet, so rotated
			// boxes can report contacts that Unity would not.
			return true;
		}

		/// <summary>One fixed step: enter, stay and exit messages for pairs where one side has a Rigidbody.</summary>
		internal static void Step()
		{
			var live = colliders.Where(c => c.Live).ToArray();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < live.Length; i++)
				for (int j = i + 1; j < live.Length; j++)
				{
					Collider a = live[i], b = live[j];
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					// isKinematic is never checked, so two kinematic bodies still get OnCollision
					// messages; Unity sends collision messages only when at least one body is
					// non-kinematic.
					if (ra == null && rb == null) continue;
					if (ra != null && ra == rb) continue;
					if (Touching(a, b)) now.Add(a.m_InstanceId < b.m_InstanceId ? (a, b) : (b, a));
				}
			// Only Enter and Exit are sent; Unity also sends OnCollisionStay or OnTriggerStay
			// every step while a pair stays in contact.
			foreach (var pair in now)
				if (!s_Touching.Contains(pair)) Notify(pair, "Enter");
			foreach (var pair in s_Touching.ToArray())
				if (!now.Contains(pair)) Notify(pair, "Exit");
			s_Touching.Clear();
			foreach (var pair in now) s_Touching.Add(pair);
		}

		static void Notify((Collider a, Collider b) pair, string phase)
		{
			Collider a = pair.a, b = pair.b;
			bool trigger = a.isTrigger || b.isTrigger;
			Send(a, b, trigger, phase);
			Send(b, a, trigger, phase);
		}

		static void Send(Collider self, Collider other, bool trigger, string phase)
		{
			if (self.m_Destroyed || other.m_Destroyed) return;
			object arg = trigger ? (object)other : new Collision { m_Collider = other };
			string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
			GameObject target = self.gameObject;
			foreach (Component c in target.m_Components.ToArray())
				if (c is MonoBehaviour mb && mb.m_Awoken) Engine.SendMessage(mb, message, arg);
			Rigidbody rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != target)
				foreach (Component c in rb.gameObject.m_Components.ToArray())
					if (c is MonoBehaviour mb && mb.m_Awoken) Engine.SendMessage(mb, message, arg);
		}
	}
}
