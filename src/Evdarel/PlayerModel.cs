/*
 * Asset holding player settings: grappling-hook pull speed and easing, average fly time, raycast
 * mask and length, and a prefab reference.
 */
using UnityEngine;

namespace Evdarel
{
    [CreateAssetMenu(fileName = "GameModel_", menuName = "Model/Actor/Player Model", order = 1)]
    public class PlayerModel : ActorModel
    {
        public AnimationCurve GrapplingHookPullToEasing;
        public float GrapplingHookPullToSpeed = 10f;

        public float AverageFlyTime = 1.5f;

        public LayerMask RayCastMask;
        public float RayCastLength = 200f;

        public GameObject HolographerPFX;
    }
}
