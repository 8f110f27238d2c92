/*
 * Asset holding a security camera's settings. These are its sway colours and timing, raycast and
 * detection layer masks, ray fan bounds, field of view and sway range in degrees, and watch
 * distance. The view animates WatchDistance on its runtime copy and reads this asset's value when
 * restoring it.
 */
using UnityEngine;

namespace Evdarel
{
    [CreateAssetMenu(fileName = "GameModel_", menuName = "Model/Actor/Camera Model", order = 1)]
    public class CameraModel : ActorModel
    {
        [Header("Sway Settings")]
        public SwayDirEnum SwayDir;
        public Color SwayColor;
        public Color PossibleSwayColor;
        public LayerMask RayCastMask;
        public LayerMask DetectionMask;
        /// <summary>
        /// These are the lower and upper bounds that the view interpolates between, by distance to
        /// the player, to pick the vision ray count.
        /// </summary>
        public int RayFanCount = 5;
        public int MaxRayFanCount = 20;
        public bool HasMachineVision = true;
        [Tooltip("The angle of the camera's FoV in degrees")]
        public float FieldOfView = 45;
        /// <summary>
        /// A value of 360 or more makes the view spin continuously instead of sweeping back and
        /// forth.
        /// </summary>
        public float SwayRange = 90;
        [Tooltip("The distance a camera can see.")]
        public float WatchDistance = 45;
        public bool SwayOnStart = true;
        public float WaitTime;
        public float SwayDuration = 1;
        public float SwayHideDuration = 0.5f;

        public AnimationCurve SwayTransitionEasing;

        public enum SwayDirEnum
        {
            CLOCKWISE,
            COUNTER_CLOCKWISE
        }
        
    }
}
