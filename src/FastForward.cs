/*
 * Inspector settings for fast-forward: the trigger key, F by default, and a speed factor.
 */
using UnityEngine;

public class FastForward : MonoBehaviour
{
    public KeyCode FastForwardKey = KeyCode.F;
    public float FastForwardSpeed = 3;

}
