// Stand-in for UnityEngine.Events: UnityEvent with runtime listeners and the persistent ones that the
// inspector (here: the host) wires.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

	[Serializable]
	public abstract class UnityEventBase
	{
		internal List<Delegate> m_Persistent = new List<Delegate>();
		internal List<Delegate> m_Runtime = new List<Delegate>();

		public void RemoveAllListeners() { m_Runtime.Clear(); }

		internal UnityEventBase CloneWith(Func<Delegate, Delegate> remap)
		{
			var copy = (UnityEventBase)MemberwiseClone();
			copy.m_Persistent = m_Persistent.Select(remap).ToList();
			copy.m_Runtime = new List<Delegate>();
			return copy;
		}

		protected void InvokeAll(params object[] args)
		{
			foreach (Delegate d in m_Persistent.Concat(m_Runtime).ToArray())
			{
				if (d.Target is Object o && !o) continue;
				try { d.DynamicInvoke(d.Method.GetParameters().Length == 0 ? null : args); }
				catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { m_Runtime.Add(call); }
		public void RemoveListener(UnityAction call) { m_Runtime.Remove(call); }
		/// <summary>Not Unity API at run time: a listener as the inspector saves it (kept by RemoveAllListeners, copied by Instantiate).</summary>
		public void AddPersistentListener(UnityAction call) { m_Persistent.Add(call); }
		public void Invoke() { InvokeAll(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { m_Runtime.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { m_Runtime.Remove(call); }
		/// <summary>Not Unity API at run time: a dynamic listener as the inspector saves it.</summary>
		public void AddPersistentListener(UnityAction<T0> call) { m_Persistent.Add(call); }
		/// <summary>Not Unity API at run time: a listener with no argument, as the inspector saves it.</summary>
		public void AddPersistentListener(UnityAction call) { m_Persistent.Add(call); }
		public void Invoke(T0 arg0) { InvokeAll(arg0); }
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) { m_Runtime.Add(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { m_Runtime.Remove(call); }
		public void Invoke(T0 arg0, T1 arg1) { InvokeAll(arg0, arg1); }
	}
}
