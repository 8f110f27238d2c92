/*
 * Grappling target that joins the actor system as a stationary IActor. It registers with
 * ActorManager in Start and unregisters in OnDestroy. Most IActor members are empty or return
 * fixed values, so it cannot be hacked, distracted, used or moved except by GoTo. Awake caches the
 * transform and mesh renderer, loads the marker prefab and builds a hidden effect canvas.
 * ShowMarker and HideMarker spawn or remove a tinted world marker. IsInRange tests the node's
 * distance from a point.
 */
using UnityEngine;

namespace Evdarel
{
    public class GrapplingNode : MonoBehaviour, IActor
    {
        private Transform myTransform;
        public bool Found { get { return false; } }
        public Transform MyTransform { get { return myTransform; } }
        private MeshRenderer myMeshRenderer;
        public MeshRenderer MyMeshRenderer { get { return myMeshRenderer; } }
        private Animator myAnimator;
        public Animator MyAnimator { get { return myAnimator; } }
        public Transform _ScanOrigin { get; set; }

        /// <summary>
        /// Set to null in Start and never assigned again here; it is exposed through LastNode.
        /// </summary>
        private INode lastNode;
        /// <summary>
        /// Backing value for VisualHeightOffset.
        /// </summary>
        public float SwayHeightOffset;

        private GameObject markerPrefab;
        private bool isMarked;

        private GameObject EffectCanvas;
        private UnityEngine.UI.Image effectImage;

        public NodeView LandingNode;

        public bool IsHacked { get { return false; } }

        public void GoTo(INode node)
        {
            // Snaps straight to the node's position with no movement over time.
            myTransform.position = node.MyTransform.position;
        }

        public void SetSpeed(float factor) { }
        public void SetManualLookDir(Quaternion rot) {}
        public void ResetSpeed() { }
        public void FadeIn() { }
        public void FadeOut() { }
        public void SetActorParent(IActor actor) { }

        public bool HasMoved { get { return false; } }

        public void SetToStart()
        {

        }

        public INode CurrentPosition { get { return null; } }

        public float CurrentSpeed { get { return 0f;  } }
        public float OriginalSpeed { get { return 0f; } }

        public void OnTriggerEnter(Collider col){}
        public void OnCollisionEnter(Collision col){}

        public INode LastNode { get { return lastNode; } }

        public float VisualHeightOffset
        {
            get { return SwayHeightOffset; }
            set { SwayHeightOffset = value; }
        }

        public bool NodeReached { get; set; }

        public Transform Visual { get; set; }

        public bool CanBeSeenByHuman { get; set; }
        public bool CanBeSeenByMachine { get; set; }
        public bool CanBeHacked { get { return false; } }
        public bool CanBeActivelyDistracted { get { return false; } }
        public bool CanBeDistracted { get { return false; } }

        public bool CanBeUsed { get { return false; } }

        public int CollectedItems { get; set; }

        public void ResetMe(bool hardReset = false){}

        public void Hide()
        {

        }

        public void Unhide()
        {

        }

        public void UpdateVisuals()
        {

        }

        public void Distract(Transform attraction, float duration)
        {

        }

        public void Undistract(float transitionTime)
        {

        }

        public void Collect(CollectableModel collectingItem)
        {

        }

        public void DetectActor(Collider col)
        {

        }

        public void HackMe(bool byPassMarker = false)
        {
        }

        public void RunMe()
        {
        }

        public void UnRunMe()
        {

        }

        public void UnhackMe()
        {
        }

        public bool IsMarked { get { return isMarked; } }
        public virtual void WarpMe() { }
        public virtual void CamouflageMe() { }
        public virtual void UnCamouflageMe() { }
        public virtual void UseTerminalMe() { }

        private GameObject marker;

        void Awake()
        {
            _ScanOrigin = gameObject.transform;

            markerPrefab = (GameObject)Resources.Load("UIWorldMarkerGrapplingNodes", typeof(GameObject));

            myTransform = gameObject.transform;
            myMeshRenderer = GetComponentInChildren<MeshRenderer>();

            // Must come after myTransform is cached, because SetUpMarker parents the canvas to it.
            SetUpMarker();

            BoxCollider bc = GetComponent<BoxCollider>();
            // The object needs a BoxCollider; its size is forced to two units on each local axis.
            bc.size = new Vector3(2f, 2f, 2f);
        }

        void Start()
        {
            ActorManager.Instance.RegisterActor(this);
            myAnimator = null;
            lastNode = null;
        }

        public bool IsInRange(Vector3 refPos, float maxRange)
        {
            bool ret = false;

            // Half of maxRange is used as a radius and compared squared, which avoids a square
            // root. With maxRange 10 the radius is 5 and the limit is 25, so a node 4 units away
            // (16) is in range and one 6 units away (36) is not.
            float searchRange = maxRange / 2f;

            Vector3 vec = myTransform.position - refPos;
            float magn = vec.sqrMagnitude;
            if (magn <= Mathf.Pow(searchRange, 2))
            {
                ret = true;
            }

            return ret;
        }

        void OnDestroy()
        {
            ActorManager.Instance.UnregisterActor(this);
        }

        public float TimeBeingStunned { get { return 0f; } }

        public void Distract(Vector3 attraction, float duration)
        {
      
        }

        public virtual void ShowMarker(Color col)
        {
            // While a marker is shown, further calls do nothing, even with a new colour;
            // HideMarker must run first.
            if (!isMarked)
            {
                isMarked = true;
                if (marker != null)
                {
                    Destroy(marker);
                }

                marker = Instantiate(markerPrefab, transform.position, transform.rotation);

                float camDist = Vector3.Distance(Camera.main.transform.position, transform.position);
                // InverseLerp clamps, so the marker scale is 1 when the camera is at distance 0,
                // 2.5 at 32.5 units and 4 at 65 units or more.
                float lerpFac = Mathf.InverseLerp(0f, 65f, camDist);
                Vector3 targetScale = Vector3.Lerp(Vector3.one, new Vector3(4f, 4f, 4f), lerpFac);

                marker.transform.localScale = targetScale;
                Renderer[] r = marker.GetComponentsInChildren<Renderer>();
                foreach (Renderer ren in r)
                {
                    // Only SpriteRenderers take the colour; other renderers in the marker keep
                    // theirs.
                    if (ren is SpriteRenderer)
                    {
                        ((SpriteRenderer)ren).color = col;
                    }
                }
                // Scaled before parenting; SetParent keeps world values, then the local X rotation
                // of 90 degrees tilts the marker relative to the node.
                marker.transform.SetParent(transform);
                marker.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
            }
        }

        public virtual void HideMarker()
        {
            // The flag clears even when there is no marker, so the next ShowMarker always builds a
            // fresh one.
            isMarked = false;
            if (marker != null)
            {
                Destroy(marker);
            }
        }

        private void SetUpMarker()
        {
            GameObject effectCanvasPrefab = (GameObject)Resources.Load("AbilityEffectCanvas", typeof(GameObject));

            EffectCanvas = Instantiate(effectCanvasPrefab, transform.position, Quaternion.identity);
            EffectCanvas.transform.SetParent(myTransform);
            EffectCanvas.transform.localPosition = Vector3.zero;

            // Relies on the canvas prefab layout: the first child of its second child must hold
            // the Image.
            effectImage = EffectCanvas.transform.GetChild(1).GetChild(0).gameObject.GetComponent<UnityEngine.UI.Image>();
            // The fill starts empty and the canvas stays inactive until something else shows it.
            effectImage.fillAmount = 0f;
            EffectCanvas.SetActive(false);
        }

        private void OnDrawGizmos()
        {
            // Editor-only helper that draws a half-unit magenta cube at the node's position.
            Gizmos.color = Color.magenta;
            Gizmos.DrawCube(transform.position, new Vector3(0.5f, 0.5f, 0.5f));
        }
    }
}
