// Stand-in for UnityEngine.Object and ScriptableObject: identity, null after Destroy, Instantiate by field copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;
		internal static readonly List<Object> s_All = new List<Object>();
		internal bool m_Destroyed;
		internal readonly int m_InstanceId = ++s_NextId;
		string m_Name = "";

		public Object() { s_All.Add(this); }

		internal virtual string NameInternal { get { return m_Name; } set { m_Name = value ?? ""; } }
		public string name { get { return NameInternal; } set { NameInternal = value; } }
		public override int GetHashCode() { return m_InstanceId; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
		public override string ToString() { return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")"; }

		internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
		public static implicit operator bool(Object exists) { return !IsNull(exists); }
		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }

		/// <summary>Destroyed at the end of the frame, or after t seconds.</summary>
		public static void Destroy(Object obj, float t = 0f)
		{
			if (IsNull(obj)) return;
			Engine.ScheduleDestroy(obj, t);
		}

		/// <summary>
		/// allowDestroyingAssets is ignored, and any live object is destroyed at once; Unity
		/// refuses to destroy an asset unless this flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
		{
			if (IsNull(obj)) return;
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (IsNull(go)) return;
			go.transform.root.gameObject.MoveToScene(SceneManagement.SceneManager.DontDestroyScene);
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return Engine.FindActive(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return Engine.FindActive(typeof(T)).Cast<T>().ToArray(); }
		/// <summary>An array of the asked type, as the engine returns it (so `as T[]` works).</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			Object[] found = Engine.FindActive(type).ToArray();
			Array typed = Array.CreateInstance(type, found.Length);
			Array.Copy(found, typed, found.Length);
			return (Object[])typed;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, worldPositionStays, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, true, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, true, position, rotation); }
		public static Object Instantiate(Object original) { return Clone(original, null, false, null, null); }
		public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, true, position, rotation); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, true, position, rotation); }

		static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				var map = new Dictionary<object, object>();
				Object copy = (Object)CloneOf(original.GetType());
				map[original] = copy;
				CopyFields(original, copy, map, original.GetType().Assembly == typeof(Object).Assembly);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var mapping = new Dictionary<object, object>();
			GameObject clone;
			using (Engine.Suspend())
			{
				clone = CloneTree(srcGo, mapping);
				foreach (var pair in mapping.ToList())
					if (pair.Key is Component c && !(c is Transform))
						CopyFields(c, pair.Value, mapping, c.GetType().Assembly == typeof(Object).Assembly);
				foreach (var pair in mapping.ToList())
					if (pair.Key is Transform t) ((Transform)pair.Value).CopyLocal(t);
				clone.name = srcGo.name + "(Clone)";
				if (position.HasValue) clone.transform.position = position.Value;
				if (rotation.HasValue) clone.transform.rotation = rotation.Value;
				if (parent != null) clone.transform.SetParent(parent, worldPositionStays);
			}
			return original is GameObject ? clone : (Object)mapping[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			go.tag = src.tag;
			go.layer = src.layer;
			go.SetActive(src.activeSelf);
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform) continue;
				Component nc = go.AddComponent(c.GetType());
				map[c] = nc;
			}
			for (int i = 0; i < src.transform.childCount; i++)
			{
				GameObject child = CloneTree(src.transform.GetChild(i).gameObject, map);
				child.transform.SetParent(go.transform, false);
			}
			return go;
		}

		internal static object CloneOf(Type t)
		{
			if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}

		static readonly Type[] s_EngineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject) };

		/// <summary>Copies the serialized fields (public or [SerializeField]; all fields for engine types) with references remapped.</summary>
		internal static void CopyFields(object src, object dst, Dictionary<object, object> map, bool allFields)
		{
			for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				if (Array.IndexOf(s_EngineBases, t) >= 0) continue;
				bool engine = allFields || t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly && !engine) continue;
					if (!engine && !Serialized(f)) continue;
					if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !engine) continue;
					f.SetValue(dst, Remap(f.GetValue(src), map, engine));
				}
			}
		}

		/// <summary>
		/// What loading a scene or asset gives: Unity's serializer leaves no serialized string, list, array,
		/// event or [Serializable] class field null. Applied to what the host builds and to Instantiate's copies.
		/// </summary>
		internal static void FillSerializedDefaults(object o, int depth = 0)
		{
			if (o == null || depth > 7) return;
			for (Type t = o.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				if (Array.IndexOf(s_EngineBases, t) >= 0 || t.Assembly == typeof(Object).Assembly) continue;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || !Serialized(f)) continue;
					object v = f.GetValue(o);
					if (v == null) { v = DefaultFor(f.FieldType, depth); if (v != null) f.SetValue(o, v); }
					else if (f.FieldType.IsValueType && Nested(f.FieldType)) { FillSerializedDefaults(v, depth + 1); f.SetValue(o, v); }
					else if (Nested(f.FieldType)) FillSerializedDefaults(v, depth + 1);
					else if (v is IList list && !(v is Array && f.FieldType.GetElementType().IsValueType))
					{
						Type e = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments()[0];
						if (!Nested(e) && e != typeof(string)) continue;
						for (int i = 0; i < list.Count; i++)
						{
							if (list[i] == null) list[i] = DefaultFor(e, depth);
							else if (!e.IsValueType) FillSerializedDefaults(list[i], depth + 1);
						}
					}
				}
			}
		}

		/// <summary>A [Serializable] class or struct of the game's own, whose fields the serializer writes.</summary>
		static bool Nested(Type t)
		{
			return !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !t.IsArray && !t.IsAbstract && !t.IsInterface
				&& !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && t.Assembly != typeof(Object).Assembly && t.IsDefined(typeof(SerializableAttribute), false);
		}

		static object DefaultFor(Type t, int depth)
		{
			if (t == typeof(string)) return "";
			if (t == typeof(AnimationCurve) || t == typeof(Gradient)) return Activator.CreateInstance(t);
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			if (typeof(Events.UnityEventBase).IsAssignableFrom(t) && !t.IsAbstract) return Activator.CreateInstance(t);
			if (Nested(t) && !t.IsValueType) { object n = CloneOf(t); FillSerializedDefaults(n, depth + 1); return n; }
			return null;
		}

		static bool Serialized(FieldInfo f)
		{
			if (f.IsDefined(typeof(NonSerializedAttribute))) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) return false;
			Type t = f.FieldType;
			if (t.IsArray) t = t.GetElementType();
			else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) t = t.GetGenericArguments()[0];
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsValueType
				|| t.IsDefined(typeof(SerializableAttribute), false) || typeof(Events.UnityEventBase).IsAssignableFrom(t);
		}

		static object Remap(object v, Dictionary<object, object> map, bool engine)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string) return v;
			if (t.IsValueType) { if (Nested(t)) { object copy = v; CopyFields(v, copy, map, engine); return copy; } return v; }
			if (v is Delegate d) return RemapDelegate(d, map);
			// An object reached twice, including through a cycle, maps to one copy here, so shared
			// references survive the clone; Unity's serializer without [SerializeReference] writes
			// each such field by value, giving the clone separate instances and no cycles.
			if (map.TryGetValue(v, out object done)) return done;
			if (v is Array a)
			{
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = na;
				for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map, engine), i);
				return na;
			}
			if (v is IList list && t.IsGenericType)
			{
				IList nl = (IList)Activator.CreateInstance(t);
				map[v] = nl;
				foreach (object e in list) nl.Add(Remap(e, map, engine));
				return nl;
			}
			if (v is Events.UnityEventBase ev) return ev.CloneWith(x => RemapDelegate(x, map));
			if (!engine && !t.IsDefined(typeof(SerializableAttribute), false)) return null;
			object n = CloneOf(t);
			map[v] = n;
			CopyFields(v, n, map, engine);
			return n;
		}

		internal static Delegate RemapDelegate(Delegate d, Dictionary<object, object> map)
		{
			if (d == null) return null;
			Delegate result = null;
			foreach (Delegate part in d.GetInvocationList())
			{
				Delegate p = part;
				if (part.Target != null && map.TryGetValue(part.Target, out object nt))
					p = Delegate.CreateDelegate(part.GetType(), nt, part.Method);
				result = Delegate.Combine(result, p);
			}
			return result;
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Engine.SendMessage(so, "Awake");
			Engine.SendMessage(so, "OnEnable");
			return so;
		}
	}
}
