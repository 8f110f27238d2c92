// Stand-in for Cinemachine (virtual cameras and the brain that drives the Unity camera), written from the calls in src/.
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
	/// <summary>The aim (composer) settings: the composer looks at its target plus this offset.</summary>
	public class CinemachineComposerSettings
	{
		public Vector3 TrackedObjectOffset;
	}

	/// <summary>The lens settings of a virtual camera.</summary>
	public struct LensSettings
	{
		public float FieldOfView;
	}

	public interface ICinemachineCamera
	{
		/// <summary>The body (transposer) places the camera at its target plus this offset.</summary>
		Vector3 TransposerTrackingOffset { get; set; }
		/// <summary>The object the camera looks at.</summary>
		Transform LookAt { get; }
		CinemachineComposerSettings ComposerSettings { get; }
	}

	/// <summary>
	/// A virtual camera: it does not render, it describes where the real camera should be. Its
	/// state: position = Follow (or, without one, its own transform) + TransposerTrackingOffset;
	/// rotation looks at LookAt + ComposerSettings.TrackedObjectOffset (or, without a
	/// target, its own rotation); field of view = m_Lens.FieldOfView.
	/// </summary>
	public class CinemachineVirtualCamera : MonoBehaviour, ICinemachineCamera
	{
		// Enabled virtual cameras, the most recently enabled last.
		internal static readonly List<CinemachineVirtualCamera> s_Enabled = new List<CinemachineVirtualCamera>();

		public int Priority = 10;
		public LensSettings m_Lens = new LensSettings { FieldOfView = 40f };
		/// <summary>The object the body follows (set as in the inspector).</summary>
		public Transform Follow;
		public Vector3 TransposerTrackingOffset { get; set; }
		public Transform LookAt { get; set; }
		public CinemachineComposerSettings ComposerSettings { get; } = new CinemachineComposerSettings();

		void OnEnable()
		{
			s_Enabled.Remove(this);
			s_Enabled.Add(this);
		}

		void OnDisable()
		{
			s_Enabled.Remove(this);
		}

		internal Vector3 StatePosition
		{
			get { return (Follow != null ? Follow.position : transform.position) + TransposerTrackingOffset; }
		}

		internal Quaternion StateRotation
		{
			get
			{
				if (LookAt == null) return transform.rotation;
				Vector3 dir = LookAt.position + ComposerSettings.TrackedObjectOffset - StatePosition;
				return dir.sqrMagnitude < 1e-8f ? transform.rotation : Quaternion.LookRotation(dir);
			}
		}
	}

	/// <summary>
	/// The brain: the start program adds it to the main camera, as a Cinemachine scene has it. On
	/// Awake it makes the runtime object "AUTOGEN_CinemachineRuntime" (kept across scene loads) that
	/// src looks up; while that object is active, each LateUpdate copies the live virtual camera's
	/// position, rotation and field of view onto this object's Camera. Turning the runtime object
	/// off (DebugManager's free camera) leaves the camera where it is. The live camera is the enabled
	/// virtual camera with the highest Priority, the most recently enabled one on a tie, so
	/// CameraManager.ChangeTo (which turns camera objects on and off) decides what the player sees.
	/// </summary>
	public class CinemachineBrain : MonoBehaviour
	{
		const string RuntimeName = "AUTOGEN_CinemachineRuntime";
		static GameObject s_Runtime;

		void Awake()
		{
			if (s_Runtime == null)
			{
				s_Runtime = new GameObject(RuntimeName);
				DontDestroyOnLoad(s_Runtime);
			}
		}

		static CinemachineVirtualCamera Live()
		{
			CinemachineVirtualCamera live = null;
			foreach (CinemachineVirtualCamera vcam in CinemachineVirtualCamera.s_Enabled)
				if (vcam != null && (live == null || vcam.Priority >= live.Priority)) live = vcam;
			return live;
		}

		void LateUpdate()
		{
			if (s_Runtime == null || !s_Runtime.activeInHierarchy) return;
			CinemachineVirtualCamera live = Live();
			if (live == null) return;
			transform.position = live.StatePosition;
			transform.rotation = live.StateRotation;
			Camera cam = GetComponent<Camera>();
			if (cam != null) cam.fieldOfView = live.m_Lens.FieldOfView;
		}
	}
}
