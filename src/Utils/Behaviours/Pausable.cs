/*
 * Pause saves each frozen component's earlier state (animator speed, velocities and kinematic
 * flag, and which sources and behaviours it stopped) in per-instance collections, and Resume
 * writes those values back and then empties them. The isPaused flag makes a repeated Pause or
 * Resume do nothing, so saved values are never overwritten by the frozen ones. Animators, audio
 * sources and rigidbodies are searched in children, inactive ones included, while behaviours come
 * from the object itself.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Utils.Behaviours
{
	/// <summary>
	/// Freezes the chosen components of its object (animators, audio sources and rigidbodies with
	/// its children, and its own other MonoBehaviours) while the game is paused. Every instance
	/// registers itself; PauseAll and ResumeAll act on all of them.
	/// </summary>
	public class Pausable : MonoBehaviour
	{
		public bool PauseAnimator = true;
		public bool PauseAudioSource = true;
		public bool PauseRigidbody = true;
		public bool PauseMonoBehaviours = true;

		/// <summary>
		/// Filled in Awake and emptied in OnDestroy, so PauseAll and ResumeAll reach every instance
		/// that has woken and not been destroyed.
		/// </summary>
		private static List<Pausable> instances = new List<Pausable>();

		private bool isPaused;
		public bool IsPaused { get { return isPaused; } }

		private Dictionary<Animator, float> animatorSpeeds = new Dictionary<Animator, float>();
		private List<AudioSource> pausedSources = new List<AudioSource>();
		/// <summary>
		/// Index 0 holds the velocity, index 1 the angular velocity.
		/// </summary>
		private Dictionary<Rigidbody, Vector3[]> rigidbodyStates = new Dictionary<Rigidbody, Vector3[]>();
		private Dictionary<Rigidbody, bool> kinematicStates = new Dictionary<Rigidbody, bool>();
		private List<MonoBehaviour> disabledBehaviours = new List<MonoBehaviour>();

		void Awake()
		{
			instances.Add(this);
		}

		void OnDestroy()
		{
			instances.Remove(this);
		}

		public static void PauseAll()
		{
			// Loops over a copy, so an instance created or destroyed while others pause cannot
			// change the list being enumerated.
			foreach (Pausable p in instances.ToArray())
			{
				p.Pause();
			}
		}

		public static void ResumeAll()
		{
			foreach (Pausable p in instances.ToArray())
			{
				p.Resume();
			}
		}

		public void Pause()
		{
			if (isPaused) return;
			isPaused = true;

			if (PauseAnimator)
			{
				foreach (Animator a in GetComponentsInChildren<Animator>(true))
				{
					animatorSpeeds[a] = a.speed;
					a.speed = 0f;
				}
			}
			if (PauseAudioSource)
			{
				foreach (AudioSource s in GetComponentsInChildren<AudioSource>(true))
				{
					// Only sources that were playing are recorded, so Resume does not start one
					// that was stopped.
					if (s.isPlaying)
					{
						s.Pause();
						pausedSources.Add(s);
					}
				}
			}
			if (PauseRigidbody)
			{
				foreach (Rigidbody r in GetComponentsInChildren<Rigidbody>(true))
				{
					rigidbodyStates[r] = new Vector3[] { r.velocity, r.angularVelocity };
					kinematicStates[r] = r.isKinematic;
					r.velocity = Vector3.zero;
					r.angularVelocity = Vector3.zero;
					r.isKinematic = true;
				}
			}
			if (PauseMonoBehaviours)
			{
				foreach (MonoBehaviour m in GetComponents<MonoBehaviour>())
				{
					if (m != this && m.enabled)
					{
						m.enabled = false;
						disabledBehaviours.Add(m);
					}
				}
			}
		}

		public void Resume()
		{
			if (!isPaused) return;
			isPaused = false;

			foreach (KeyValuePair<Animator, float> a in animatorSpeeds)
			{
				// Components destroyed while paused compare equal to null and are skipped.
				if (a.Key != null) a.Key.speed = a.Value;
			}
			foreach (AudioSource s in pausedSources)
			{
				if (s != null) s.UnPause();
			}
			foreach (KeyValuePair<Rigidbody, Vector3[]> r in rigidbodyStates)
			{
				if (r.Key == null) continue;
				r.Key.isKinematic = kinematicStates[r.Key];
				r.Key.velocity = r.Value[0];
				r.Key.angularVelocity = r.Value[1];
			}
			foreach (MonoBehaviour m in disabledBehaviours)
			{
				if (m != null) m.enabled = true;
			}
			animatorSpeeds.Clear();
			pausedSources.Clear();
			rigidbodyStates.Clear();
			kinematicStates.Clear();
			disabledBehaviours.Clear();
		}
	}
}
