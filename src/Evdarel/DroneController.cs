/*
 * Drives a drone actor on top of the generic actor controller, with its settings read from
 * runtimeModel, a DroneModel. GoTo turns the drone to face the next node on the horizontal plane.
 * SetConeMoveSettings builds a detection rectangle off one side of the owner. VisionMeshHits casts
 * a fan of rays from four child anchors of a given object, stops each ray at the first non-actor
 * collider, and marks newly seen players as detected. It then raises OnDetectActor and returns the
 * ray endpoints, moving any line renderers made earlier by SetUpLineRenderer onto those rays.
 */
namespace Evdarel
{
    using System;
    using System.Collections.Generic;
    using CydaNix.Analytics;
    using UnityEngine;

    /// <summary>
    /// M is limited to DroneModel or a subtype, so runtimeModel exposes the detector fields read
    /// below.
    /// </summary>
    public class DroneController<M> : ActorController<M> where M : DroneModel
    {
        /// <summary>
        /// Starts true; StopWatching and StartWatching only flip it, and inside this class it is
        /// read only through IsWatching.
        /// </summary>
        private bool isWatching = true;

        /// <summary>
        /// Basis chosen by SetConeMoveSettings from the owner's axes at call time; turning the
        /// owner later does not change these values unless the method runs again.
        /// </summary>
        private Vector3 detectDir = Vector3.zero;
        private Vector3 upVector = Vector3.zero;
        private Vector3 rightVector = Vector3.zero;
        /// <summary>
        /// Corners of the detection rectangle: a top-left, b top-right, c bottom-right, d
        /// bottom-left, seen along detectDir.
        /// </summary>
        private Vector3 a, b, c, d;

        private DroneView owner;
        private LineRenderer[] lrs;

        /// <summary>
        /// Invoked at most once per VisionMeshHits call, and only when that call newly detected at
        /// least one player.
        /// </summary>
        public System.Action OnDetectActor;
                
        public bool IsWatching
        {
            get {
                return this.isWatching;
            }
        }

        public void SetConeMoveSettings(DroneView _owner)
        {
            this.owner = _owner;
            Vector3 localEmissionPosition = Vector3.zero;

            // In every case Vector3.Cross(rightVector, upVector) equals detectDir, so the corner
            // formulas below keep the same winding for all five directions; e.g. RIGHT uses
            // -forward as right.
            switch (this.runtimeModel.DetectorDirection)
            {
                case DroneModel.DetectorDirectionEnum.DOWN:
                    this.detectDir = this.owner.MyTransform.up * (-1f);
                    this.upVector = this.owner.MyTransform.forward;
                    this.rightVector = this.owner.MyTransform.right;
                    break;
                case DroneModel.DetectorDirectionEnum.FRONT:
                    this.detectDir = this.owner.MyTransform.forward;
                    this.upVector = this.owner.MyTransform.up;
                    this.rightVector = this.owner.MyTransform.right;
                    break;
                case DroneModel.DetectorDirectionEnum.RIGHT:
                    this.detectDir = this.owner.MyTransform.right;
                    this.upVector = this.owner.MyTransform.up;
                    this.rightVector = this.owner.MyTransform.forward * (-1f);
                    break;
                case DroneModel.DetectorDirectionEnum.BACK:
                    this.detectDir = this.owner.MyTransform.forward * (-1f);
                    this.upVector = this.owner.MyTransform.up;
                    this.rightVector = this.owner.MyTransform.right * (-1f);
                    break;
                case DroneModel.DetectorDirectionEnum.LEFT:
                    this.detectDir = this.owner.MyTransform.right * (-1f);
                    this.upVector = this.owner.MyTransform.up;
                    this.rightVector = this.owner.MyTransform.forward;
                    break;
            }

            // Each corner is half the extent along right and up, pushed DetectorDistance along
            // detectDir from the zero origin; with FRONT, an identity transform, AreaExtent (4,2)
            // and distance 10, a is (-2,1,10) and c is (2,-1,10).
            this.a = localEmissionPosition - this.rightVector * (this.runtimeModel.AreaExtent.x / 2f) + this.upVector * (this.runtimeModel.AreaExtent.y / 2f) + this.detectDir * this.runtimeModel.DetectorDistance;
            this.b = localEmissionPosition + this.rightVector * (this.runtimeModel.AreaExtent.x / 2f) + this.upVector * (this.runtimeModel.AreaExtent.y / 2f) + this.detectDir * this.runtimeModel.DetectorDistance;
            this.c = localEmissionPosition + this.rightVector * (this.runtimeModel.AreaExtent.x / 2f) - this.upVector * (this.runtimeModel.AreaExtent.y / 2f) + this.detectDir * this.runtimeModel.DetectorDistance;
            this.d = localEmissionPosition - this.rightVector * (this.runtimeModel.AreaExtent.x / 2f) - this.upVector * (this.runtimeModel.AreaExtent.y / 2f) + this.detectDir * this.runtimeModel.DetectorDistance;
        }

        public void StopWatching()
        {
            this.isWatching = false;
        }

        public void StartWatching()
        {
            this.isWatching = true;
        }

        public override void GoTo(INode node, bool overrideRules = false)
        {
            // Without a current node there is no old position to turn from, so the move is dropped
            // after a log.
            if (this.CurrentPosition == null)
            {
                Debug.Log("An actor wants to move but as no CurrentPosition defined");
                return;
            }

            Vector3 newPos = node.MyTransform.position;
            Vector3 oldPos = this.CurrentPosition.MyTransform.position;
            // The animator set is picked for the target before CurrentPosition changes below.
            this.NextSet = this.GetAnimatorParameterSet(node);
            // Heights are zeroed so the drone only yaws and never pitches toward a node above or
            // below it.
            newPos.y = 0;
            oldPos.y = 0;

            // LookRotation cannot use a zero vector, so a node at the same XZ spot, even at
            // another height, resets to the identity rotation.
            if ((newPos - oldPos) == Vector3.zero)
            {
                this.LookDir = Quaternion.Euler(0, 0, 0);
            }
            else
            {
                this.LookDir = Quaternion.LookRotation(newPos - oldPos, Vector3.up);
            }

            // Updated last because oldPos above must read the previous node.
            this.CurrentPosition = node;
        }

        public void SetUpLineRenderer(int count)
        {
            // Each call builds count new GameObjects and replaces the array.
            this.lrs = new LineRenderer[count];

            for (int i = 0; i < count; i++)
            {
                GameObject lrGo = new GameObject("DroneLineRenderer");
                DistanceShaderPlayerData distanceShaderPlayerData = lrGo.AddComponent<DistanceShaderPlayerData>();
                this.lrs[i] = lrGo.AddComponent<LineRenderer>();
                this.lrs[i].positionCount = 2;
                this.lrs[i].material = this.runtimeModel.DetectorRayMaterial;
                // Reading material after assigning it gives this renderer its own instance, so the
                // colour change does not alter the shared asset.
                this.lrs[i].material.color = this.runtimeModel.ConeColor;
                this.lrs[i].startColor = this.runtimeModel.ConeColor;
                this.lrs[i].endColor = this.runtimeModel.ConeColor;
                this.lrs[i].widthMultiplier = this.runtimeModel.DetectorRayLineWidth;
            }            
        }

        /// <summary>
        /// Needs origin to have at least four children, used in order as the corners the rays start
        /// from.
        /// </summary>
        public Vector3[] VisionMeshHits(GameObject origin, int numberOfRays, bool upper = false)
        {
            List<Vector3> endPoints = new List<Vector3>();

            Ray[] edgeRays = new Ray[4];

            for (int i = 0; i < 4; i++)
            {
                // Every edge ray starts facing -origin.right before being tilted below.
                edgeRays[i] = new Ray(origin.transform.GetChild(i).transform.position, origin.transform.right * -1);
            }

            Vector3 edgeDir = origin.transform.forward + origin.transform.up;

            Vector3.RotateTowards(edgeRays[0].direction, edgeDir, (this.runtimeModel.ScanFoV / 2) * Mathf.Deg2Rad, 10f);
            // Turns the ray by at most ScanFoV/2 toward the diagonal between forward and up;
            // ScanFoV 20 gives 10 degrees, about 0.1745 radians.
            edgeRays[0].direction = Vector3.RotateTowards(edgeRays[0].direction, edgeDir, (this.runtimeModel.ScanFoV / 2) * Mathf.Deg2Rad, 10f);

            edgeDir = origin.transform.forward * (-1) + origin.transform.up;

            Vector3.RotateTowards(edgeRays[1].direction, edgeDir, (this.runtimeModel.ScanFoV / 2) * Mathf.Deg2Rad, 10f);
            edgeRays[1].direction = Vector3.RotateTowards(edgeRays[1].direction, edgeDir, (this.runtimeModel.ScanFoV / 2) * Mathf.Deg2Rad, 10f);

            edgeDir = origin.transform.forward * (-1) + origin.transform.up * (-1);

            Vector3.RotateTowards(edgeRays[2].direction, edgeDir, (this.runtimeModel.ScanFoV / 2) * Mathf.Deg2Rad, 10f);
            edgeRays[2].direction = Vector3.RotateTowards(edgeRays[2].direction, edgeDir, (this.runtimeModel.ScanFoV / 2) * Mathf.Deg2Rad, 10f);

            edgeDir = origin.transform.forward + origin.transform.up * (-1);

            Vector3.RotateTowards(edgeRays[3].direction, edgeDir, (this.runtimeModel.ScanFoV / 2) * Mathf.Deg2Rad, 10f);
            edgeRays[3].direction = Vector3.RotateTowards(edgeRays[3].direction, edgeDir, (this.runtimeModel.ScanFoV / 2) * Mathf.Deg2Rad, 10f);

            float percent = 0f;
            int next;
            List<Ray> rays = new List<Ray>();

            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < numberOfRays; j++)
                {
                    // percent is j/numberOfRays, so with 3 rays a side it takes 0, 1/3 and 2/3;
                    // the next corner is not repeated because it starts the following side.
                    percent = Mathf.InverseLerp(0, numberOfRays, j);

                    // Wraps side 3 back to corner 0 to close the loop, giving 4 * numberOfRays
                    // rays in all.
                    next = (i + 1) % 4;

                    Vector3 rayOrigin = Vector3.Lerp(edgeRays[i].origin, edgeRays[next].origin, percent);
                    Vector3 rayDir = Vector3.Lerp(edgeRays[i].direction, edgeRays[next].direction, percent);

                    rays.Add(new Ray(rayOrigin, rayDir));
                }
            }

            Vector3[] visionMesh = new Vector3[4];

            Vector3 endPoint;
            var movingDirection = Vector3.zero;
            RaycastHit hit;
            Color[] rayFanColors = new Color[4]
            {
                Color.red, Color.blue, Color.green, Color.yellow
            };
            List<Vector3> startPoints = new List<Vector3>();
            List<Vector3> detectedEnds = new List<Vector3>();
            List<RaycastHit> detectedPlayers = new List<RaycastHit>();

            for (int i=0; i<rays.Count; i++)
            {
                startPoints.Add(rays[i].origin);

                // The bool result is not used; on a miss hit is left default, so hit.collider is
                // null, which the tests below rely on.
                Physics.Raycast(rays[i].origin, rays[i].direction, out hit,
                    this.runtimeModel.DetectorDistance, this.runtimeModel.RayCastMask);

                // Integer division maps each side to one colour; with 12 rays, ray 5 gives 20/12 =
                // 1, blue.
                Debug.DrawRay(rays[i].origin, rays[i].direction * this.runtimeModel.DetectorDistance,
                    rayFanColors[Mathf.RoundToInt((4*i)/rays.Count)]);

                endPoint = rays[i].origin;
                // A non-actor collider blocks sight, so the ray ends where it hit.
                if (hit.collider != null && hit.collider.gameObject.GetComponent<IActor>() == null)
                {
                    endPoint = hit.point;
                }
                else
                {
                    IActor iActorHit;
                    // A miss or an actor hit draws the full length, so actors do not cut the ray
                    // short.
                    endPoint = rays[i].origin + rays[i].direction * this.runtimeModel.DetectorDistance;
                    if (hit.collider != null)
                    {
                        iActorHit = hit.collider.GetComponent<IActor>();
                        // The Detected check makes each player count once; later rays and calls
                        // skip it until its flag is cleared.
                        if (iActorHit != null && iActorHit.CanBeSeenByMachine && iActorHit is PlayerView && !(iActorHit as PlayerView).Detected)
                        {
                            (iActorHit as PlayerView).SetDetected(true);
                            (iActorHit as PlayerView).LogDetection(AnalyticsCommon.EvLabel.ByDrone);    
                            detectedPlayers.Add(hit);
                        }
                    }
                }
                detectedEnds.Add(endPoint);

                // lrs[i] is indexed by ray, so SetUpLineRenderer needs at least 4 * numberOfRays
                // renderers. A shorter array throws an index error here.
                if (this.lrs != null && this.lrs[i] != null)
                {
                    this.lrs[i].SetPosition(0, rays[i].origin);
                    this.lrs[i].SetPosition(1, endPoint);
                }
            }

            // The null check keeps the call from throwing when no handler is attached.
            if (detectedPlayers.Count > 0 && this.OnDetectActor != null)
            {
                this.OnDetectActor();
            }

            // One endpoint per ray, in the same side-by-side order as the rays.
            return detectedEnds.ToArray();
        }
    }
}
