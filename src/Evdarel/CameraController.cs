/*
 * Casts horizontal fans of rays from a camera pivot and returns their end points, which the view
 * turns into cone meshes. Vision rays also detect actors. When IsInGame is set and an actor is on
 * a DetectionMask layer and visible to this camera's kind of vision, OnDetectActor fires. The
 * first time a player is seen, it is also marked detected. Sway flags and PersonalTime are stored
 * here, but the view starts, stops and advances them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CydaNix.Analytics;
using UnityEngine;
using Utils.Helpers;

namespace Evdarel
{
    public class CameraController<M> : ActorController<M> where M : CameraModel
    {
        public float RaycastHeight = .2f;
        public float PersonalTime;
        public float NormalizedSwayOffset;
        public bool IsSwaying;
        public bool IsInGame;
        public Action OnDetectActor;

        public void StartSway()
        {
            IsSwaying = true;
        }

        public void StopSway()
        {
            IsSwaying = false;
        }

        public void ToggleSway()
        {
            IsSwaying = !IsSwaying;
        }

        /// <summary>
        /// Ray i turns about world up by FieldOfView / numberOfRays * (i - numberOfRays / 2)
        /// degrees, using integer halving. With FoV 45 and 10 rays, the step is 4.5 and the offsets
        /// run from -22.5 to +18, so even counts give a lopsided fan. A count of zero returns an
        /// empty array.
        /// </summary>
        public Vector3[] VisionMeshHits(GameObject origin, int numberOfRays, bool upper = false)
        {
            List<Vector3> hitPoints = new List<Vector3>();
            for (var i = 0; i < numberOfRays; i++)
            {
                var l_dir = origin.transform.forward;
                l_dir = Quaternion.AngleAxis(runtimeModel.FieldOfView / numberOfRays * (i - (numberOfRays / 2)),
                    Vector3.up) * l_dir;
                if (upper)
                {
                    l_dir.y = 0;
                }

                var ray = new Ray(
                    origin.transform.position + Vector3.up * RaycastHeight,
                    l_dir
                );

                RaycastHit hit;

                // The return value is not used. A miss leaves hit at its default, and the
                // null-collider check below catches that.
                Physics.Raycast(ray.origin, ray.direction, out hit,
                    runtimeModel.WatchDistance, runtimeModel.RayCastMask);
                if (hit.collider != null)
                {
                    var actor = hit.collider.GetComponent<IActor>();
                    if (actor != null && IsInGame)
                    {
                        // Detection
                        if ((runtimeModel.DetectionMask | (1 << actor.MyTransform.gameObject.layer)) ==
                            runtimeModel.DetectionMask)
                        {
                            if ((runtimeModel.HasMachineVision && actor.CanBeSeenByMachine) ||
                                (!runtimeModel.HasMachineVision && actor.CanBeSeenByHuman))
                            {
                                OnDetectActor?.Invoke();
                                // OnDetectActor fires on every frame the actor is seen.
                                // SetDetected and the analytics log run only while the player is
                                // not yet marked detected.
                                if (actor is PlayerView && !(actor as PlayerView).Detected)
                                {
                                    (actor as PlayerView).SetDetected(true);
                                    (actor as PlayerView).LogDetection(AnalyticsCommon.EvLabel.BySecurityCamera);
                                }
                            }
                        }

                        // A ray that hits an actor does not cut the cone short. Its point is
                        // placed at full WatchDistance, whether or not detection ran.
                        hitPoints.Add(origin.transform.position + Vector3.up * RaycastHeight +
                                      l_dir * runtimeModel.WatchDistance);
                    }
                    else
                    {
                        // Any other collider ends the ray at the hit point, so walls clip the
                        // cone.
                        hitPoints.Add(hit.point);
                    }
                }
                else
                {
                    hitPoints.Add(origin.transform.position + Vector3.up * RaycastHeight +
                                  l_dir * runtimeModel.WatchDistance);
                }
            }

            return hitPoints.ToArray();
        }


        /// <summary>
        /// The loop uses &lt;=, so this returns numberOfRays + 1 points spread evenly. With 12 rays
        /// and SwayRange 90, the step is 7.5 and the offsets run from -45 to +45. Every point sits
        /// at full WatchDistance, and the raycast result is not used.
        /// </summary>
        public Vector3[] SwayRangeMeshHits(GameObject origin, int numberOfRays)
        {
            List<Vector3> hitPoints = new List<Vector3>();
            for (var i = 0; i <= numberOfRays; i++)
            {
                var l_dir = origin.transform.forward;
                l_dir = Quaternion.AngleAxis(runtimeModel.SwayRange / numberOfRays * (i - (numberOfRays / 2)),
                    Vector3.up) * l_dir;

                var ray = new Ray(
                    origin.transform.position + Vector3.up * RaycastHeight,
                    l_dir
                );

                RaycastHit hit;

                Physics.Raycast(ray.origin, ray.direction, out hit,
                    runtimeModel.WatchDistance, runtimeModel.RayCastMask);
                hitPoints.Add(ray.origin + l_dir * runtimeModel.WatchDistance);
            }

            return hitPoints.ToArray();
        }
    }
}
