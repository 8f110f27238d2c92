/*
 * Forwards trigger and collision entries on this object to the IActor that Awake finds on it or
 * its nearest parent.
 */
using Evdarel;
using UnityEngine;

public class ActorTriggerRelais : MonoBehaviour
{
    private IActor myActor;

    void Awake()
    {
        myActor = GetComponentInParent<IActor>();
    }

    void OnTriggerEnter(Collider col)
    {
        myActor.OnTriggerEnter(col);
    }

    void OnCollisionEnter(Collision col)
    {
        myActor.OnCollisionEnter(col);
    }
}
