// Stand-in for Unity's animation: an Animator is a parameter store with the state last played. A state's clip
// is data (a length and its events); playing it sends the events to the object's behaviours as its time passes.
// State machine behaviours get enter/update/exit; simple transitions (on a trigger or bool, or at the clip's end)
// are data of the controller, which the host builds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
	public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

	public class AnimatorControllerParameter
	{
		public string name;
		public AnimatorControllerParameterType type;
		public float defaultFloat;
		public int defaultInt;
		public bool defaultBool;
		public int nameHash { get { return Animator.StringToHash(name); } }
	}

	public sealed class AnimationEvent
	{
		public float time;
		public string functionName;
		public string stringParameter;
		public float floatParameter;
		public int intParameter;
		public Object objectReferenceParameter;
	}

	public class AnimationClip : Object
	{
		public float length;
		public bool isLooping;
		public AnimationEvent[] events = new AnimationEvent[0];
		public void AddEvent(AnimationEvent evt) { events = events.Concat(new[] { evt }).OrderBy(e => e.time).ToArray(); }
	}

	public class RuntimeAnimatorController : Object
	{
		internal sealed class State { public string name; public AnimationClip clip; public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>(); }
		internal sealed class Transition { public string from, to, parameter; public bool value = true; }
		internal readonly List<AnimatorControllerParameter> parameters = new List<AnimatorControllerParameter>();
		internal readonly Dictionary<string, State> states = new Dictionary<string, State>();
		internal readonly List<Transition> transitions = new List<Transition>();
		internal string defaultState;

		// Not Unity API: the host builds the controller as the editor would.
		public RuntimeAnimatorController AddParameter(string name, AnimatorControllerParameterType type)
		{
			parameters.Add(new AnimatorControllerParameter { name = name, type = type });
			return this;
		}
		public RuntimeAnimatorController AddState(string name, AnimationClip clip = null, params StateMachineBehaviour[] behaviours)
		{
			states[name] = new State { name = name, clip = clip, behaviours = behaviours.ToList() };
			if (defaultState == null) defaultState = name;
			Animator.StringToHash(name);
			Animator.StringToHash("Base Layer." + name);
			return this;
		}
		/// <summary>From a state (null: any state) to another when a trigger or bool parameter is set, or, with no parameter, at the clip's end.</summary>
		public RuntimeAnimatorController AddTransition(string from, string to, string parameter = null, bool value = true)
		{
			transitions.Add(new Transition { from = from, to = to, parameter = parameter, value = value });
			return this;
		}
	}

	public struct AnimatorStateInfo
	{
		internal string m_Name;
		internal float m_Time, m_Length;
		internal bool m_Loop;
		public int fullPathHash { get { return Animator.StringToHash("Base Layer." + (m_Name ?? "")); } }
		public int nameHash { get { return fullPathHash; } }
		public float length { get { return m_Length; } }
		/// <summary>
		/// Unlike Unity, where a looping state's normalizedTime keeps growing past 1 with each
		/// loop, this stub wraps the time inside the clip, so it stays below 1; a clip of length 0
		/// reads 1.
		/// </summary>
		public float normalizedTime { get { return m_Length > 0f ? m_Time / m_Length : 1f; } }
		public bool loop { get { return m_Loop; } }
		/// <summary>
		/// Always 1 in this stub, whereas Unity reports the state's actual speed.
		/// </summary>
		public float speed { get { return 1f; } }
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public class Animator : Behaviour, ITicked
	{
		static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();
		readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1f;
		public AnimatorUpdateMode updateMode;
		string m_State;
		float m_Time;
		bool m_Entered;

		public static int StringToHash(string name)
		{
			unchecked
			{
				int h = (int)2166136261;
				foreach (char c in name) h = (h ^ c) * 16777619;
				s_Names[h] = name;
				return h;
			}
		}

		static string NameOf(int hash)
		{
			if (!s_Names.TryGetValue(hash, out string n)) return null;
			return n.StartsWith("Base Layer.") ? n.Substring("Base Layer.".Length) : n;
		}

		public AnimatorControllerParameter[] parameters { get { return runtimeAnimatorController != null ? runtimeAnimatorController.parameters.ToArray() : new AnimatorControllerParameter[0]; } }
		/// <summary>Not Unity API: the state last played, for the host's output.</summary>
		public string CurrentState { get { return m_State; } }

		T Get<T>(string name, T fallback)
		{
			if (m_Values.TryGetValue(name, out object v) && v is T t) return t;
			var p = runtimeAnimatorController?.parameters.FirstOrDefault(x => x.name == name);
			if (p != null)
			{
				object d = p.type == AnimatorControllerParameterType.Float ? (object)p.defaultFloat : p.type == AnimatorControllerParameterType.Int ? (object)p.defaultInt : p.defaultBool;
				if (d is T dt) return dt;
			}
			return fallback;
		}

		public void SetBool(string name, bool value) { m_Values[name] = value; }
		public void SetBool(int id, bool value) { SetBool(NameOf(id) ?? id.ToString(), value); }
		public bool GetBool(string name) { return Get(name, false); }
		public bool GetBool(int id) { return GetBool(NameOf(id) ?? id.ToString()); }
		public void SetFloat(string name, float value) { m_Values[name] = value; }
		/// <summary>
		/// The damped overload sets the value at once in this stub and ignores dampTime and
		/// deltaTime, whereas Unity moves the parameter toward the value over time.
		/// </summary>
		public void SetFloat(string name, float value, float dampTime, float deltaTime) { m_Values[name] = value; }
		public void SetFloat(int id, float value) { SetFloat(NameOf(id) ?? id.ToString(), value); }
		public float GetFloat(string name) { return Get(name, 0f); }
		public float GetFloat(int id) { return GetFloat(NameOf(id) ?? id.ToString()); }
		public void SetInteger(string name, int value) { m_Values[name] = value; }
		public void SetInteger(int id, int value) { SetInteger(NameOf(id) ?? id.ToString(), value); }
		public int GetInteger(string name) { return Get(name, 0); }
		public int GetInteger(int id) { return GetInteger(NameOf(id) ?? id.ToString()); }
		public void SetTrigger(string name) { m_Values[name] = true; }
		public void SetTrigger(int id) { SetTrigger(NameOf(id) ?? id.ToString()); }
		public void ResetTrigger(string name) { m_Values[name] = false; }
		public void ResetTrigger(int id) { ResetTrigger(NameOf(id) ?? id.ToString()); }

		RuntimeAnimatorController.State StateData(string name)
		{
			if (name == null || runtimeAnimatorController == null) return null;
			runtimeAnimatorController.states.TryGetValue(name, out var s);
			return s;
		}

		AnimatorStateInfo Info(string name, float time)
		{
			var s = StateData(name);
			return new AnimatorStateInfo { m_Name = name, m_Time = time, m_Length = s?.clip != null ? s.clip.length : 1f, m_Loop = s?.clip != null && s.clip.isLooping };
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return Info(m_State, m_Time); }
		/// <summary>
		/// Always false in this stub, because it switches states at once; in Unity this is true
		/// while a transition blends.
		/// </summary>
		public bool IsInTransition(int layerIndex) { return false; }

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { Enter(stateName.StartsWith("Base Layer.") ? stateName.Substring(11) : stateName, normalizedTime); }
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) { Enter(NameOf(stateNameHash), normalizedTime); }
		/// <summary>
		/// Plays the state at once with no blend and ignores the transition duration, whereas Unity
		/// cross-fades over that duration.
		/// </summary>
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) { Play(stateName, layer, normalizedTimeOffset); }
		public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) { Play(stateHashName, layer, normalizedTimeOffset); }
		public void StopPlayback() { }
		public void Update(float deltaTime) { Advance(deltaTime); }

		void Enter(string state, float normalizedTime)
		{
			if (state == null) return;
			var old = StateData(m_State);
			if (old != null && m_State != null)
				foreach (var b in old.behaviours) Safe(() => b.OnStateExit(this, Info(m_State, m_Time), 0));
			m_State = state;
			m_Entered = true;
			var s = StateData(state);
			float length = s?.clip != null ? s.clip.length : 0f;
			m_Time = float.IsNegativeInfinity(normalizedTime) ? 0f : Mathf.Max(0f, normalizedTime) * length;
			if (s != null)
				foreach (var b in s.behaviours) Safe(() => b.OnStateEnter(this, Info(state, m_Time), 0));
			// events at the very start fire at once
			if (m_Time == 0f && s?.clip != null) Fire(s.clip, -1f, 0f);
		}

		static void Safe(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }

		void Fire(AnimationClip clip, float from, float to)
		{
			foreach (AnimationEvent e in clip.events.ToArray())
			{
				if (!(e.time > from && e.time <= to)) continue;
				object arg = e.objectReferenceParameter != null ? (object)e.objectReferenceParameter : e.stringParameter != null ? (object)e.stringParameter : null;
				foreach (Component c in gameObject.m_Components.ToArray())
				{
					if (!(c is MonoBehaviour mb) || !mb.m_Awoken || mb.m_Destroyed) continue;
					var m = Engine.FindMethod(mb.GetType(), e.functionName);
					if (m == null) continue;
					var ps = m.GetParameters();
					object a = ps.Length == 0 ? null : ps[0].ParameterType == typeof(float) ? e.floatParameter : ps[0].ParameterType == typeof(int) ? e.intParameter
						: ps[0].ParameterType == typeof(AnimationEvent) ? e : arg;
					Engine.Call(mb, m, a);
				}
			}
		}

		void ITicked.Tick()
		{
			if (!isActiveAndEnabled || runtimeAnimatorController == null) return;
			Advance(updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
		}

		void Advance(float dt)
		{
			if (!m_Entered && runtimeAnimatorController?.defaultState != null) Enter(runtimeAnimatorController.defaultState, float.NegativeInfinity);
			foreach (var t in runtimeAnimatorController?.transitions.ToArray() ?? new RuntimeAnimatorController.Transition[0])
			{
				if (t.parameter == null || (t.from != null && t.from != m_State) || t.to == m_State && t.from == null) continue;
				if (m_Values.TryGetValue(t.parameter, out object v) && v is bool b && b == t.value)
				{
					var p = runtimeAnimatorController.parameters.FirstOrDefault(x => x.name == t.parameter);
					if (p == null || p.type == AnimatorControllerParameterType.Trigger) m_Values[t.parameter] = false;
					Enter(t.to, float.NegativeInfinity);
					break;
				}
			}
			var s = StateData(m_State);
			if (s == null) return;
			foreach (var b in s.behaviours) Safe(() => b.OnStateUpdate(this, Info(m_State, m_Time), 0));
			if (s.clip == null) return;
			float length = s.clip.length, before = m_Time, after = m_Time + dt * speed;
			if (s.clip.isLooping && length > 0f && after > length)
			{
				Fire(s.clip, before, length);
				after %= length;
				Fire(s.clip, -1f, after);
			}
			else Fire(s.clip, before, after);
			m_Time = after;
			if (!s.clip.isLooping && m_Time >= length)
			{
				var exit = runtimeAnimatorController.transitions.FirstOrDefault(t => t.parameter == null && t.from == m_State);
				if (exit != null) Enter(exit.to, float.NegativeInfinity);
			}
		}
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		bool m_Playing;
		public bool isPlaying { get { return m_Playing; } }
		/// <summary>
		/// Only sets the flag in this stub and always returns true; no clip is sampled, whereas
		/// Unity animates the object.
		/// </summary>
		public bool Play() { m_Playing = true; return true; }
		public bool Play(string animation) { m_Playing = true; return true; }
		public void Stop() { m_Playing = false; }
	}
}
