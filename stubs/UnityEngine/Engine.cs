// Stand-in for Unity's player loop: object lifetime, messages by reflection, the frame, coroutines and Invoke.
// Not a Unity API; the start program drives it through Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>An engine component that advances each frame after Update (animators, audio sources, particles).</summary>
	internal interface ITicked { void Tick(); }

	internal static class Engine
	{
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(Object obj, float time)> pendingDestroy = new List<(Object, float)>();
		static readonly List<GameObject> pendingWake = new List<GameObject>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static int suspended;
		static readonly List<ITicked> ticked = new List<ITicked>();

		class Invocation { public MonoBehaviour owner; public string method; public float time, repeat; }
		static readonly List<Invocation> invokes = new List<Invocation>();

		// ---- suspension: objects built while suspended wake together afterwards, as a loaded scene does
		internal sealed class Suspension : IDisposable
		{
			public void Dispose()
			{
				if (--suspended > 0) return;
				var wake = pendingWake.Distinct().ToArray();
				pendingWake.Clear();
				foreach (GameObject go in wake)
					if (!go.m_Destroyed)
						foreach (GameObject g in GameObject.Descendants(go, true))
							foreach (Component c in g.m_Components)
								if (c is MonoBehaviour) Object.FillSerializedDefaults(c);
				foreach (GameObject go in wake)
					if (!go.m_Destroyed) SyncTree(go);
			}
		}

		internal static IDisposable Suspend() { suspended++; return new Suspension(); }

		internal static void Created(GameObject go) { if (suspended > 0) pendingWake.Add(go); }

		internal static void ComponentAdded(Component c)
		{
			if (c is MonoBehaviour mb) behaviours.Add(mb);
			if (c is Collider col) Physics.colliders.Add(col);
			if (c is ITicked t) ticked.Add(t);
			if (suspended > 0) { pendingWake.Add(c.gameObject); return; }
			if (c is Behaviour b) Sync(b);
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			if (suspended > 0) { pendingWake.Add(go); return; }
			SyncTree(go);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (suspended > 0) { pendingWake.Add(b.gameObject); return; }
			Sync(b);
		}

		static void SyncTree(GameObject go)
		{
			foreach (GameObject g in GameObject.Descendants(go, true).ToArray())
				foreach (Component c in g.m_Components.ToArray())
					if (c is Behaviour b && !b.m_Destroyed) Sync(b);
		}

		/// <summary>Brings a behaviour's Awake/OnEnable/OnDisable state in line with its object's state.</summary>
		static void Sync(Behaviour b)
		{
			GameObject go = b.gameObject;
			if (go == null || b.m_Destroyed) return;
			bool live = go.activeInHierarchy && go.InScene;
			if (b is MonoBehaviour mb)
			{
				if (live && !mb.m_Awoken)
				{
					mb.m_Awoken = true;
					SendMessage(mb, "Awake");
					live = go.activeInHierarchy && go.InScene && !b.m_Destroyed;
				}
				bool on = live && b.m_Enabled;
				if (on && !mb.m_OnEnableCalled) { mb.m_OnEnableCalled = true; SendMessage(mb, "OnEnable"); }
				else if (!on && mb.m_OnEnableCalled) { mb.m_OnEnableCalled = false; SendMessage(mb, "OnDisable"); }
				if (!live) StopCoroutines(mb, c => true);
				return;
			}
			bool enabledNow = go.activeInHierarchy && go.InScene && b.m_Enabled;
			if (enabledNow != b.m_OnEnableCalled) { b.m_OnEnableCalled = enabledNow; b.EngineEnabled(enabledNow); }
		}

		// ---- messages
		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && !x.IsGenericMethodDefinition).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
				if (m != null) break;
			}
			methods[(type, name)] = m;
			return m;
		}

		internal static bool SendMessage(object target, string name, object arg = null)
		{
			MethodInfo m = FindMethod(target.GetType(), name);
			if (m == null) return false;
			Call(target, m, arg);
			return true;
		}

		internal static object Call(object target, MethodInfo m, object arg)
		{
			try
			{
				int n = m.GetParameters().Length;
				return m.Invoke(target, n == 0 ? null : n == 1 ? new[] { arg } : m.GetParameters().Select((p, i) => i == 0 ? arg : p.DefaultValue).ToArray());
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		// ---- lifetime
		internal static void ScheduleDestroy(Object obj, float t)
		{
			pendingDestroy.Add((obj, Time.time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			if (obj is Transform && !((Component)obj).m_Destroyed)
			{
				Debug.LogError("Destroying the transform component is not permitted.");
				return;
			}
			if (obj is GameObject go)
			{
				var tree = GameObject.Descendants(go, true).ToList();
				foreach (GameObject g in tree)
					foreach (Component c in g.m_Components.ToArray())
						if (c is MonoBehaviour mb && mb.m_OnEnableCalled && !mb.m_Destroyed) { mb.m_OnEnableCalled = false; SendMessage(mb, "OnDisable"); }
				foreach (GameObject g in tree)
					foreach (Component c in g.m_Components.ToArray())
						if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) SendMessage(mb, "OnDestroy");
				Transform t = go.transform;
				if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
				else go.m_Scene?.roots.Remove(go);
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.m_Components) Forget(c);
					Forget(g);
				}
				return;
			}
			if (obj is Component comp)
			{
				if (comp is MonoBehaviour mb)
				{
					if (mb.m_OnEnableCalled) { mb.m_OnEnableCalled = false; SendMessage(mb, "OnDisable"); }
					if (mb.m_Awoken) SendMessage(mb, "OnDestroy");
				}
				comp.gameObject?.m_Components.Remove(comp);
				Forget(comp);
				return;
			}
			// A destroyed ScriptableObject gets only OnDestroy here, whereas Unity sends it
			// OnDisable first.
			if (obj is ScriptableObject) SendMessage(obj, "OnDestroy");
			Forget(obj);
		}

		static void Forget(Object o)
		{
			o.m_Destroyed = true;
			Object.s_All.Remove(o);
			if (o is MonoBehaviour mb)
			{
				behaviours.Remove(mb);
				StopCoroutines(mb, c => true);
				CancelInvoke(mb, null);
			}
			if (o is Collider col) Physics.colliders.Remove(col);
			if (o is ITicked t) ticked.Remove(t);
		}

		internal static IEnumerable<Object> FindActive(Type type)
		{
			if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject) && !type.IsInterface)
				return Object.s_All.Where(o => !o.m_Destroyed && type.IsInstanceOfType(o)).ToList();
			var result = new List<Object>();
			foreach (SceneData s in SceneManager.AllLoaded())
				foreach (GameObject root in s.roots.ToArray())
					foreach (GameObject g in GameObject.Descendants(root, false))
					{
						if (type == typeof(GameObject)) { result.Add(g); continue; }
						foreach (Component c in g.m_Components)
							if (!c.m_Destroyed && type.IsInstanceOfType(c)) result.Add(c);
					}
			return result;
		}

		// ---- coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			co.stack.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (c.owner == (object)owner && which(c)) { c.done = true; coroutines.Remove(c); }
		}

		enum Phase { Fixed, Update, EndOfFrame }

		static bool Ready(Coroutine co, Phase phase)
		{
			object w = co.waitFor;
			switch (w)
			{
				case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
				case WaitForFixedUpdate _: return phase == Phase.Fixed;
				case WaitForSeconds _: return phase == Phase.Update && Time.time >= co.waitUntilTime;
				case Coroutine other: return phase == Phase.Update && other.done;
				case AsyncOperation op: return phase == Phase.Update && op.isDone;
				default: return phase == Phase.Update && Time.frameCount > co.waitFrame;
			}
		}

		static void RunCoroutines(Phase phase)
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (!co.done && Ready(co, phase)) Step(co);
		}

		static void Step(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(co);
					return;
				}
				if (co.done) return;
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) { Finish(co); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				co.waitFor = y;
				co.waitFrame = Time.frameCount;
				if (y is WaitForSeconds ws) co.waitUntilTime = Time.time + ws.m_Seconds;
				return;
			}
		}

		static void Finish(Coroutine co)
		{
			co.done = true;
			coroutines.Remove(co);
		}

		// ---- Invoke
		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			invokes.Add(new Invocation { owner = owner, method = method, time = Time.time + time, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return invokes.Any(i => i.owner == (object)owner && (method == null || i.method == method));
		}

		static void RunInvokes()
		{
			foreach (Invocation i in invokes.ToArray())
			{
				if (i.time > Time.time || !invokes.Contains(i)) continue;
				if (i.repeat > 0f) i.time += i.repeat; else invokes.Remove(i);
				if (i.owner.m_Destroyed) { invokes.Remove(i); continue; }
				MethodInfo m = FindMethod(i.owner.GetType(), i.method);
				if (m == null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
				else Call(i.owner, m, null);
			}
		}

		// ---- the frame
		static void ForEachLive(string message, Func<MonoBehaviour, bool> extra = null)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.m_Destroyed || !mb.m_OnEnableCalled) continue;
				if (extra != null && !extra(mb)) continue;
				MethodInfo m = FindMethod(mb.GetType(), message);
				if (m != null) Call(mb, m, null);
			}
		}

		internal static void Frame()
		{
			Time.Advance();
			SceneManager.ProcessPending();
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.m_Destroyed || !mb.m_OnEnableCalled || mb.m_Started) continue;
				mb.m_Started = true;
				SendMessage(mb, "Start");
			}
			// Every fixed step due since the last frame runs here, however many that is, while
			// Unity caps the time fed to fixed steps in one frame at Time.maximumDeltaTime.
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Time.InFixedStep = true;
				ForEachLive("FixedUpdate", mb => mb.m_Started);
				Physics.Step();
				RunCoroutines(Phase.Fixed);
				Time.InFixedStep = false;
			}
			// Only Start, FixedUpdate, Update and LateUpdate are sent by this loop; Unity also
			// sends per-frame messages such as OnGUI and the rendering callbacks.
			ForEachLive("Update", mb => mb.m_Started);
			RunInvokes();
			RunCoroutines(Phase.Update);
			foreach (ITicked t in ticked.ToArray()) if (!((Object)t).m_Destroyed) t.Tick();
			ForEachLive("LateUpdate", mb => mb.m_Started);
			RunCoroutines(Phase.EndOfFrame);
			foreach (var d in pendingDestroy.ToArray())
			{
				if (d.time > Time.time) continue;
				pendingDestroy.Remove(d);
				if (!d.obj.m_Destroyed) DestroyNow(d.obj);
			}
		}
	}
}
