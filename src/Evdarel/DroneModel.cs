/*
 * Asset holding a drone's tuning values, registered in the asset creation menu; DroneController
 * reads its detector distance, area extent, direction, field of view, ray mask and line settings.
 */
namespace Evdarel
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "GameModel_", menuName = "Model/Actor/Drone Model", order = 1)]
    public class DroneModel : ActorModel
    {
        [Header("Drone Settings")]
        public bool IsDeliveryDrone;
        public Color ConeColor;
        public float DetectorDistance;
        
        public float ScanSpeed;
        public Material DetectorRayMaterial;
        public float DetectorRayLineWidth;
        /// <summary>
        /// x spans rightVector and y spans upVector, each halved to either side of the centre.
        /// </summary>
        public Vector2 AreaExtent;

        public DetectorDirectionEnum DetectorDirection;
        public DetectorMoveDirEnum DetectorMoveDirection;
        [Range(0, 100)]
        public float SwayDampening;
        public float OffScreenWaitTime = 4f;
        public float DisappearDuration = 4f;

        public float ScanRangeInDegrees = 45f;
        /// <summary>
        /// Degrees; VisionMeshHits halves it and turns it into radians to tilt each edge ray.
        /// </summary>
        public float ScanFoV = 20f;
        public int RayFanCount = 3;
        public int MaxRayFanCount = 7;

        [Range(0, 100)]
        public float SwayStrengthXAxis = 50f;
        [Range(0, 100)]
        public float SwayStrengthZAxis = 50f;

        public LayerMask RayCastMask;
        public LayerMask DetectionMask;

        public enum DetectorDirectionEnum { DOWN, LEFT, RIGHT, FRONT, BACK }
        public enum DetectorMoveDirEnum { VERTICAL, HORIZONTAL }
    }
}
