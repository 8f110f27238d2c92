/*
 * Bobs the object on a sine wave around its starting local height while the game is not paused.
 * Only y is rewritten, so any other motion on x and z is kept.
 */
using UnityEngine;
using Evdarel;

public class HoverEffect : MonoBehaviour
{

	public bool RandomOffset = true;
	private float randomOffset;
	public float Amplitude = 0.05f;
	public float Frequency = 3;
	private float sinY;
	private Vector3 originalPos;
	private Vector3 newPos;


	void Awake()
	{
		if (RandomOffset)
		{
			// A random phase makes hovering objects with the same settings move out of step with
			// each other.
			randomOffset = Random.Range(0.01f, 1214.42f);
		}

		originalPos = transform.localPosition;
	}

	Vector3 normalizedPos()
	{
		var pos = transform.localPosition;
		pos.y = originalPos.y;
		return pos;
	}


	void FixedUpdate()
	{
		if (GameView.Instance.Paused) return;
		sinY = Mathf.Sin((Time.time + randomOffset) * Frequency)*Amplitude;
		newPos = normalizedPos() + new Vector3(0, sinY, 0);
		transform.localPosition = newPos;
	}
}
