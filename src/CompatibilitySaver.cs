using UnityEngine;
using Evdarel;

/// <summary>
/// Writes the compatibility flag as 1 once, on Start.
/// </summary>
public class CompatibilitySaver : MonoBehaviour {

	// Use this for initialization
	void Start () {
        BFPlayerPrefs.SetInt("iscompatible", 1);

	}



}
