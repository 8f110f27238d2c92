/*
 * Deactivates its own game object in Start, with no other condition.
 */
using UnityEngine;

public class DisableOnAndroid : MonoBehaviour {



    void Start()
    {
        gameObject.SetActive(false);
    }

}
