// Stand-in for UnityEngine.GameObject: components, active state, tag, layer, scene membership.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal SceneData m_Scene;
		string m_Tag = "Untagged";
		/// <summary>
		/// Any integer is kept as the layer, while Unity reports an error for a value outside 0 to
		/// 31.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_Transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
			Attach(m_Transform);
			m_Scene = SceneManager.ActiveSceneData;
			m_Scene?.roots.Add(this);
			Engine.Created(this);
			foreach (Type t in components)
				if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public Scene scene { get { return new Scene(transform.root.gameObject.m_Scene); } }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy { get { return m_ActiveSelf && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy); } }
		/// <summary>True for an object that belongs to a loaded scene (not a prefab asset).</summary>
		internal bool InScene { get { return transform.root.gameObject.m_Scene != null; } }

		public string tag
		{
			get { return m_Tag; }
			// Any string is accepted as a tag here, and null or empty becomes Untagged, unlike
			// Unity, which throws for a tag not defined in the tag manager.
			set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		public bool CompareTag(string tag) { return m_Tag == tag; }

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool before = activeInHierarchy;
			m_ActiveSelf = value;
			if (before != activeInHierarchy) Engine.ActiveChanged(this, !before);
		}

		internal void Attach(Component c)
		{
			c.m_GameObject = this;
			m_Components.Add(c);
		}

		internal void MoveToScene(SceneData s)
		{
			if (m_Scene == s) return;
			m_Scene?.roots.Remove(this);
			m_Scene = s;
			if (m_Transform.parent == null) s?.roots.Add(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform))
			{
				var rt = new RectTransform();
				rt.CopyLocal(m_Transform);
				rt.TakeOver(m_Transform);
				m_Components[m_Components.IndexOf(m_Transform)] = rt;
				rt.m_GameObject = this;
				m_Transform = rt;
				return rt;
			}
			var c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			Engine.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string type) { return m_Components.FirstOrDefault(c => !c.m_Destroyed && c.GetType().Name == type); }
		public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
		public T[] GetComponents<T>() { return m_Components.Where(c => !c.m_Destroyed && c is T).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			return Descendants(this, includeInactive).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Descendants(this, includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray(); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); result.AddRange(GetComponentsInChildren<T>(includeInactive)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return Descendants(this, includeInactive).SelectMany(g => g.GetComponents(type)).ToArray(); }

		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			for (Transform t = transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
			return list.ToArray();
		}

		/// <summary>This object and its descendants, depth first; inactive branches are skipped unless asked for.</summary>
		internal static IEnumerable<GameObject> Descendants(GameObject root, bool includeInactive)
		{
			if (!includeInactive && !root.activeInHierarchy) yield break;
			yield return root;
			foreach (Transform child in root.transform.m_Children.ToArray())
				foreach (GameObject g in Descendants(child.gameObject, includeInactive))
					yield return g;
		}

		/// <summary>
		/// The options argument is ignored, so nothing is reported when no component has the
		/// method, whereas Unity logs an error for RequireReceiver.
		/// </summary>
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			foreach (Component c in m_Components.ToArray())
				if (c is MonoBehaviour) Engine.SendMessage(c, methodName, value);
		}
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			foreach (GameObject g in Descendants(this, false).ToArray()) g.SendMessage(methodName, parameter, options);
		}

		public static GameObject Find(string name)
		{
			foreach (SceneData s in SceneManager.AllLoaded())
				foreach (GameObject root in s.roots.ToArray())
				{
					if (!root.activeInHierarchy) continue;
					if (name.Contains("/"))
					{
						string path = name.TrimStart('/');
						int slash = path.IndexOf('/');
						if (root.name == path.Substring(0, slash))
						{
							Transform t = root.transform.Find(path.Substring(slash + 1));
							if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
						}
						continue;
					}
					GameObject found = Descendants(root, false).FirstOrDefault(g => g.name == name);
					if (found != null) return found;
				}
			return null;
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString(), typeof(MeshFilter), typeof(MeshRenderer));
			go.GetComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString() };
			// Only the sphere gets a matching collider here; Unity gives capsules and cylinders a
			// CapsuleCollider and planes and quads a MeshCollider, and also assigns a default
			// material.
			if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
			else go.AddComponent<BoxCollider>();
			return go;
		}
	}
}
