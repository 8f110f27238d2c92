/*
 * Raises OnDetectActor whenever a collider carrying a PlayerView enters the trigger; DoorView
 * handles this by going to the die screen.
 */
using UnityEngine;

namespace Evdarel
{
    public class DoorController<M> : ActorController<M> where M : DoorModel
    {
        public System.Action OnDetectActor;

        public void OnTriggerEnter(Collider col)
        {
            if (col.gameObject.GetComponent<PlayerView>() != null)
            {
                OnDetectActor?.Invoke();
            }
        }
    }
}
