// Stand-in for UnityEngine.Camera: keeps its settings; projects points with a simple perspective (or
// orthographic) projection over the Screen size. Nothing is rendered.
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, nearClipPlane = 0.3f, depth, orthographicSize = 5f;
		public bool orthographic;

		/// <summary>The first enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
		}
		/// <summary>
		/// Returns main; in Unity current is the camera now rendering, and null when none is.
		/// </summary>
		public static Camera current { get { return main; } }
		public static Camera[] allCameras { get { return Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray(); } }

		/// <summary>
		/// The setter ignores the value; in Unity setting aspect overrides the ratio until
		/// ResetAspect is called.
		/// </summary>
		public float aspect { get { return (float)Screen.width / Screen.height; } set { } }

		float HalfHeightAt(float z) { return orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float hh = HalfHeightAt(l.z), hw = hh * aspect;
			if (!orthographic && Mathf.Abs(l.z) < 1e-6f) return new Vector3(0.5f, 0.5f, l.z);
			if (!orthographic && l.z < 0f) { hh = -hh; hw = -hw; }
			return new Vector3(0.5f + l.x / (2f * hw), 0.5f + l.y / (2f * hh), l.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float hh = HalfHeightAt(position.z), hw = hh * aspect;
			Vector3 l = new Vector3((position.x - 0.5f) * 2f * hw, (position.y - 0.5f) * 2f * hh, position.z);
			return transform.position + transform.rotation * l;
		}
		public Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z); }
		public Ray ViewportPointToRay(Vector3 position)
		{
			if (orthographic)
				return new Ray(ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.forward);
			Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, 1f));
			return new Ray(transform.position, far - transform.position);
		}
		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

}
