// Stand-in for Kino's glitch image effects (DigitalGlitch, AnalogGlitch): camera behaviours that keep their values; nothing is drawn.
using UnityEngine;

namespace Kino
{
	public class DigitalGlitch : MonoBehaviour
	{
		[Range(0, 1)]
		public float intensity;
	}

	public class AnalogGlitch : MonoBehaviour
	{
	}
}
