/*
 * Holds the settings for a watching sentinel and a controller that casts horizontal ray fans from
 * it. RayFan looks for players: each visible player that is not yet detected is marked detected
 * and logged, and OnDetectActor is called once if the call found any. VisionMeshHits returns one
 * point per ray for drawing the field of view: the hit point on level geometry, or the point at
 * full watch distance. GoTo only turns the sentinel and moves its CurrentPosition, with no travel.
 * IsInGame gates detection, and StartWatching and StopWatching only flip the IsWatching flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Evdarel
{
    [CreateAssetMenu(fileName = "GameModel_", menuName = "Model/Actor/Sentinel Model", order = 1)]
    public class SentinelModel : ActorModel
    {
        [Header("Sentinel Settings")]
        public Color SwayColor;
        public LayerMask RayCastMask;
        public AnimationCurve SwayTransitionEasing;
        public GameObject BeingHackedPFX;
        /// <summary>
        /// How many Rays should be casted to make a visualisation of the F.O.V
        /// </summary>
        public int RayFanCount = 5;
        /// <summary>
        /// Max Amount of Rays to aqquire for the visualisation
        /// </summary>
        public int MaxRayFanCount = 20;
        /// <summary>
        /// The angle of the camera's FoV in degrees
        /// </summary>
        [Tooltip("The angle of the camera's FoV in degrees")]
        public float FieldOfView = 45f;
        /// <summary>
        /// The distance a camera can see.
        /// </summary>
        [Tooltip("The distance a camera can see.")]
        public float WatchDistance = 45f;
        public float SwayHideDuration = 0.5f;
    }

    public class SentinelController<M> : ActorController<M> where M:SentinelModel
    {
        bool isWatching = true;
        public bool IsWatching { get { return isWatching; } }
        /// <summary>
        /// Both fans use this value as the ray length, not the model's WatchDistance.
        /// </summary>
        public float CurrentWatchDistance;

        /// <summary>
        /// When this is false, RayFan still casts and draws rays but detects nobody.
        /// </summary>
        public bool IsInGame;

        public void StopWatching()
        {
            isWatching = false;
        }
        public void StartWatching()
        {

            isWatching = true;
        }

        public override void GoTo(INode node, bool overrideRules = false)
        {
            if (CurrentPosition == null)
            {
                Debug.Log("An actor wants to move but as no CurrentPosition defined");
                return;
            }

            var nextPos = node.MyTransform.position;
            var lastPos = CurrentPosition.MyTransform.position;
            NextSet = GetAnimatorParameterSet(node);

            // Height is dropped so the look direction only turns around the vertical axis.
            nextPos.y = 0;
            lastPos.y = 0;

            // When the node lies straight above or below the current one, the flattened offset is
            // zero and the sentinel faces the world forward direction.
            if (nextPos - lastPos == Vector3.zero)
                LookDir = Quaternion.Euler(0f, 0f, 0f);
            else
                LookDir = Quaternion.LookRotation(nextPos - lastPos, Vector3.up);
            CurrentPosition = node;
        }
        
        public RaycastHit[] RayFan(GameObject origin,int numberOfRays)
        {
            List < RaycastHit > hits = new List<RaycastHit>();
            for (int i = 0; i < numberOfRays; i++)
            {
                Vector3 dir = origin.transform.forward;
                // The fan is centred on forward; with 5 rays and 45° the angles are -18, -9, 0, 9
                // and 18 degrees, with 4 rays -16.9, -5.6, 5.6 and 16.9.
                dir = Quaternion.AngleAxis((runtimeModel.FieldOfView / numberOfRays) * (i - (numberOfRays - 1) / 2f), Vector3.up) * dir;

                Ray ray = new Ray(origin.transform.position, dir);
                Color debugCol = runtimeModel.SwayColor;
                debugCol.a = 1;
                Debug.DrawRay(origin.transform.position, dir * CurrentWatchDistance, debugCol);
                RaycastHit hit;
                // When nothing is hit, hit keeps its default value with a null collider, which the
                // next check relies on.
                Physics.Raycast(ray.origin, ray.direction, out hit, CurrentWatchDistance, runtimeModel.RayCastMask);
                if (IsInGame && hit.collider != null)
                {
                    IActor actor = hit.collider.GetComponent<IActor>();
                    if (actor != null && actor.CanBeSeenByHuman)
                    {
                        // A player who is already detected is neither logged again nor counted, so
                        // repeated fans over the same player do not call OnDetectActor again.
                        if (actor is PlayerView && !(actor as PlayerView).Detected)
                        {
                            (actor as PlayerView).SetDetected(true);
                            (actor as PlayerView).LogDetection(CydaNix.Analytics.AnalyticsCommon.EvLabel.BySentinel);
                            hits.Add(hit);
                        }
                    }
                }
            }
            if (hits.Count > 0 && OnDetectActor != null)
                OnDetectActor();
            return hits.ToArray();
        }

        public Action OnDetectActor;

        /// <summary>
        /// The angles come from integer division of the ray count. Five rays at 45° step 9° from
        /// -18 to 18, which gives five rays. Four rays step 11.25° from -22.5 to 22.5, which gives
        /// five points, one more than asked.
        /// </summary>
        public Vector3[] VisionMeshHits(GameObject origin, int numberOfRays,bool upper = false)
        {
            List<Vector3> hits = new List<Vector3>();
            float stepperDegree = runtimeModel.FieldOfView / numberOfRays;
            for (float i = (numberOfRays / 2 * -1)*stepperDegree; i <= (numberOfRays / 2) * stepperDegree; i += stepperDegree)
            {

                Vector3 dir = origin.transform.forward;
                // Flattened and normalized again, so the ray keeps its length when the camera is
                // tilted.
                if(upper)
                dir.y = 0;
                dir.Normalize();
                dir = Quaternion.AngleAxis(i, Vector3.up) * dir;

                Ray ray = new Ray(origin.transform.position, dir);
                Color debugCol = runtimeModel.SwayColor;
                debugCol.a = 1;
                Debug.DrawRay(origin.transform.position, dir*CurrentWatchDistance, Color.white);
                RaycastHit hit;
                Physics.Raycast(ray.origin, ray.direction, out hit,CurrentWatchDistance, runtimeModel.RayCastMask);
                if (hit.collider != null)
                {
                    // Actors do not cut the vision shape; a ray that hits one is treated as if it
                    // reached full distance.
                    if(hit.collider.gameObject.GetComponent<IActor>()==null)
                    hits.Add(hit.point);
                    else
                    {
                        hits.Add( origin.transform.position + dir * (CurrentWatchDistance));
                    }
                }
                else
                {
                    hits.Add(origin.transform.position + dir * (CurrentWatchDistance));
                }
                
            }

            return hits.ToArray();
        }

    }
}
