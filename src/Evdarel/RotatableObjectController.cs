/*
 * Holds the settings asset for rotatable objects and a controller that only records the requested
 * look-at target in currentLookAt. The view reads that field every frame and turns the object when
 * the value changes, so the controller itself never rotates anything.
 */
using UnityEngine;

namespace Evdarel
{
    [CreateAssetMenu(fileName = "GameModel_", menuName = "Model/Actor/RotatableObject Model", order = 1)]
    public class RotatableObjectModel : ActorModel
    {
        [Header("RotatableObject Settings")]
        public bool AutoMove;
        public float NodeWaitDuration;
        /// <summary>
        /// This radius is used both to find nodes to link and to drop links that have drifted too
        /// far away.
        /// </summary>
        public float MaxDistanceForDynamicConnection;
        public bool IgnoreVerticalDistance;
        public LayerMask DynamicNodeLayerMask;
        public AudioClip SoundOnLeave;
        public AudioClip SoundOnArrive;
        /// <summary>
        /// This value is compared with the eased rotation progress, so 0.8 fires the arrive sound
        /// once the eased value passes 0.8.
        /// </summary>
        [Range(0, 1)]
        public float AlmostTriggerLinearPosition;
    }


    public class RotatableObjectController<M> : ActorController<M> where M : RotatableObjectModel
    {
        public  Transform currentLookAt;
        public override void SetUpTransform(Transform t)
        {
            base.SetUpTransform(t);
        }

        /// <summary>
        /// This only stores the target; the view notices the new reference in its Update and starts
        /// the rotation from there.
        /// </summary>
        public void RotateTo(Transform lookAtPos, bool overrideRules = false)
        {
            currentLookAt = lookAtPos;
        }
    }
}
