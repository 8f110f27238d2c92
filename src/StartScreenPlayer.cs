/*
 * Animates a start-screen character. It lets the Animator pose the character briefly, then freezes
 * it, records the hand, foot and head poses, and each frame pulses the spine's local scale with a
 * per-axis sine. After each pulse it puts the hands, feet and head back, so they stay fixed while
 * the body breathes.
 */
using UnityEngine;

public class StartScreenPlayer : MonoBehaviour
{
	public Transform HandL;
	Vector3 handLPos;
	Quaternion handLRot;
	public Transform HandR;
	Vector3 handRPos;
    Quaternion handRRot;
    public Transform FootL;
    Vector3 footLPos;
    Quaternion footLRot;
    public Transform FootR;
    Vector3 footRPos;
    Quaternion footRRot;
    public Transform Head;
    Vector3 headPos;
    Quaternion headRot;

	[Header("Animation Properties")]
	public Transform Spine;
	Vector3 spinePos;
	public Vector3 Amplitude;
	public Vector3 Frequency;
	Vector3 newPos = Vector3.zero;

	Animator anim;
	bool initalized;
	private void Awake()
	{
		anim = GetComponentInChildren<Animator>();
	}

	void Start()
	{
		// Invoke takes method names as strings, so renaming either method silently breaks this.
		// The Animator runs for 0.2 seconds, and the poses are captured 0.1 seconds after it
		// stops.
		Invoke("lateDisable", 0.2f);
		Invoke("Initalize", 0.3f);
	}

	void lateDisable()
	{
		anim.enabled = false;
	}

	void Initalize()
	{
		handRPos = this.HandR.position;
		handLPos = this.HandL.position;

		footRPos = this.FootR.position;
		footLPos = this.FootL.position;

		handRRot = this.HandR.rotation;
		handLRot = this.HandL.rotation;

		footRRot = this.FootR.rotation;
		footLRot = this.FootL.rotation;

		headRot = Head.rotation;

		spinePos = Spine.localScale;

		// With the head unparented, its localScale equals its world scale. Reparenting keeps the
		// world transform, so the head is restored at this captured size.
		Transform headTemp = Head.parent;
		Head.SetParent(null);
		headPos = Head.localScale;
		Head.SetParent(headTemp);

		initalized = true;
	}

	void resetHandFoot()
	{
		HandR.position = handRPos;
		HandL.position = handLPos;
		FootR.position = footRPos;
		FootL.position = footLPos;

		HandR.rotation = handRRot;
		HandL.rotation= handLRot;
		FootR.rotation = footRRot;
		FootL.rotation = footLRot;

		Transform headTemp = Head.parent;
		Head.SetParent(null);
		Head.localScale = headPos;
		Head.rotation = headRot;
		Head.SetParent(headTemp);

		
	}


    void Update()
	{

		if (!initalized)
		{
			return;
		}

		// Example with Amplitude.y 0.05 and Frequency.y 2: at about 0.785 seconds, sin(1.57) is 1,
		// so the y scale is 0.05 above the captured value.
		newPos.x = Mathf.Sin(Time.timeSinceLevelLoad * Frequency.x) * Amplitude.x;
		newPos.y = Mathf.Sin(Time.timeSinceLevelLoad * Frequency.y) * Amplitude.y;
		newPos.z = Mathf.Sin(Time.timeSinceLevelLoad * Frequency.z) * Amplitude.z;
		Spine.localScale = spinePos + newPos;
		


		// The restore runs after the spine scale changes, which cancels how the scaled spine would
		// otherwise move its children.
		resetHandFoot();


	}


}
