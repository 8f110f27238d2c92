/*
 * Drives an actor's on-screen behaviour from its model and controller. Awake puts it on StartNode,
 * hands the animator decisions and transform to the controller, gathers renderers, subscribes to
 * pause, builds the effect canvas and an optional looping 3D sound. While the game runs, Update
 * starts a Move whenever the controller's logical CurrentPosition differs from VisualPosition.
 * MoveTo then eases the transform along the edge, sometimes through a handle point, and finishes
 * in TriggerNodeReached, which applies arrival effects, raises OnNodeReached and may keep a
 * running actor going. Distraction and hacking freeze that motion and count down TimeBeingStunned,
 * and warping sinks, relocates and raises the visual child.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Cinemachine;
using Utils;
using Helpers = Utils.Helpers;

namespace Evdarel
{   
    /**
    * Actor View. All GameModels have a matching View.
    * E.g. Player has PlayerView, Human has HumanView.
    * Act as an Shell for the Model and do the interaction with the Unity environment.
    */
    public class ActorView<M,C> : BaseView<M,C>, IActor where M : ActorModel where C : ActorController<M>, new()
    {
        #region DEFINITIONS
        
        /// <summary>
        /// Handed to the controller through SetUpAnimatorDecisions during Awake.
        /// </summary>
        public AnimatorDecisionModel AnimatorDecisions;
        
        #endregion


        #region VARIABLES

        /// <summary>
        /// Cached in Awake before any code that reads MyTransform runs, since ResetMe, SetUpMarker
        /// and the movement coroutines all write through it.
        /// </summary>
        private Transform myTransform;
        /// <summary>
        /// First Animator found in the children; it can be null, which is why almost every animator
        /// call here is guarded.
        /// </summary>
        private Animator myAnimator;
        public Transform MyTransform { get { return myTransform; } }
        public Animator MyAnimator { get { return myAnimator; } }
        /// <summary>
        /// Visibility is owned by the controller; this view only reads it and toggles it through
        /// Hide, Unhide and camouflage.
        /// </summary>
        public bool CanBeSeenByHuman { get { return Controller.CanBeSeenByHuman; } }
        public bool CanBeSeenByMachine { get { return Controller.CanBeSeenByMachine; } }
        /// <summary>
        /// Set by WarpMe and WarpMeRoutine. TriggerNodeReached checks it to show the actor again
        /// and raise the visual out of the ground on arrival.
        /// </summary>
        private bool isWarping;
        /// <summary>
        /// Added to every node position when the transform is placed, so the actor stands offset
        /// from the node's pivot; changing it affects only later placements.
        /// </summary>
        protected Vector3 moveOffset;
        /// <summary>
        /// The node the previous move started from; Move sets it from the old VisualPosition,
        /// MoveTo uses it to choose easing and handle points, and running uses it to avoid turning
        /// back.
        /// </summary>
        protected INode lastNode;
        public INode LastNode { get { return lastNode; } }
        [HideInInspector]
        public Vector3 origPos;
        [HideInInspector]
        public Quaternion origRot;
        public void SetMoveOffset(Vector3 off){
            moveOffset = off;
        }
        private bool hasMoved;
        /// <summary>
        /// When true, isInGameState reports true in any state and Start calls GameStart itself.
        /// </summary>
        public bool IgnoreGameLoop;
        /// <summary>
        /// 1 normally and 2 while running; Update divides the speed value it passes to Move and
        /// Rotate by it.
        /// </summary>
        private float moveSpeedFactor = 1f;
        #endregion


        #region VISUALS
        
        /// <summary>
        /// Node the actor begins on and returns to; Awake, ResetMe, ResetRoutine and SetToStart all
        /// read it and skip placement when it is null.
        /// </summary>
        public NodeView StartNode;
        /// <summary>
        /// The node the transform is at or travelling to. It trails Controller.CurrentPosition, and
        /// Update starts a move whenever the two differ.
        /// </summary>
        protected INode VisualPosition;
        /// <summary>
        /// Time of the last move start; Update waits VisualUpdateFrequency seconds after it before
        /// starting another.
        /// </summary>
        protected float lastVisualUpdateTime;
        /// <summary>
        /// The running MoveTo coroutine, kept so Move, ResetMe and OnDestroy can stop it.
        /// </summary>
        protected IEnumerator moveRoutine;
        protected IEnumerator rotationRoutine;

        #endregion

        #region MUTATOR

        /// <summary>
        /// Sum of CollectableValue of every collected item; ResetMe sets it back to zero.
        /// </summary>
        private int collectedItems;
        public event Action<CollectableModel> OnCollect;
        public INode visualPosition { get { return VisualPosition; } }
        /// <summary>
        /// While true, a newly started MoveTo holds at its first step and does not move.
        /// </summary>
        public bool IsWaiting { get; set; }
        public System.Action<INode> OnNodeReached;
        public System.Action<INode> OnNodeAlmostReached;

        private bool isHacked;
        private bool isDoorOpen;
        private bool isRunning;
        private bool isCamouflaged;
        private bool isDistracted;
        /// <summary>
        /// True while MoveTo heads for a handle point instead of the node itself; it keeps the
        /// almost-reached callback from firing on that leg and is cleared when the move ends.
        /// </summary>
        private bool goingForBetween = false;


        /// <summary>
        /// Renderers that DisableMeshes, EnableMeshes and the fades act on; Awake reuses an
        /// existing RendererCollector or adds one.
        /// </summary>
        protected RendererCollector MRC;

        #endregion

        #region GETTER

        private bool abilityUsed;
        /// <summary>
        /// Loaded in Start, so ShowMarker only works after Start has run.
        /// </summary>
        private GameObject markerPrefab;
        private GameObject marker;
        private bool isMarked;
        private bool isMoving;
        /// <summary>
        /// Rotation taken just before a distraction turns the actor; UndistractRoutine turns back
        /// to it.
        /// </summary>
        private Quaternion savedRotation;
        /// <summary>
        /// Instance created by SetUpMarker and parented to the actor; it is shown while hacked or
        /// distracted.
        /// </summary>
        private GameObject EffectCanvas;
        /// <summary>
        /// Its fill amount shows the share of stun time still left.
        /// </summary>
        private Image effectImage;
        /// <summary>
        /// Created once by the first CamouflageMe and then only shown or hidden.
        /// </summary>
        private GameObject myHologram;
        private IEnumerator fadeSFXRoutine;

        #endregion

        /// <summary>
        /// Exists only when the model provides FadableSound; fadeSFXIn and fadeSFXOut expect it to
        /// be present.
        /// </summary>
        protected AudioSource fadableSFX;

        public bool IsHacked { get { return isHacked; } }
        public bool IsDoorOpen { get { return isDoorOpen; } }
        public bool IsRunning { get { return isRunning; } }
        public bool IsCamouflaged { get { return isCamouflaged; } }
        /// <summary>
        /// Seconds a hack or distraction lasts; Update counts against it.
        /// </summary>
        public float TimeBeingStunned { get { return runtimeModel.TimeBeingStunned; } }
        [HideInInspector]
        public bool CanBeHacked { get { return runtimeModel.CanBeHacked; } }
        public bool CanBeDistracted { get { return runtimeModel.CanBeDistracted; } }
        public bool CanBeUsed { get { return runtimeModel.CanBeUsed; } }
        public bool IsDistracted { get { return isDistracted; } }
        public bool NodeReached { get { return nodeReached; } }
        public bool IsMarked { get { return isMarked; } }
        public bool IsMoving { get { return isMoving; } }
        public INode CurrentPosition { get { return Controller.CurrentPosition; }}
        public float CurrentSpeed {get{return runtimeModel.NodeMoveSpeed;}}
        /// <summary>
        /// Model keeps the configured values, while runtimeModel holds the ones in effect now;
        /// ResetSpeed copies the speed back from Model.
        /// </summary>
        public float OriginalSpeed {get{return Model.NodeMoveSpeed;}}
        /// <summary>
        /// Seconds spent hacked or distracted so far, advanced in Update and set back to zero when
        /// the effect ends.
        /// </summary>
        private float currentHackTime;
        private float currentDistractTime;
        /// <summary>
        /// Starts as the actor's own transform in Awake.
        /// </summary>
        public Transform _ScanOrigin{get;set;}
       

        #region GRAPH

        /// <summary>
        /// ResetMe sets both look-ahead nodes to StartNode.
        /// </summary>
        protected INode nextNode;
        protected INode nextNextNode;
        public INode NextNode {get{return nextNode;}}
        public INode NextNextNode {get{return nextNextNode;}}
        private IActor parentActor;
        public IActor ParentActor {get{return parentActor;}}
        public void SetActorParent(IActor actor)
        {
            parentActor = actor;
        }

        #endregion

        #region FLAGS

        /// <summary>
        /// Starts true so an actor that has not moved counts as arrived; Move clears it and
        /// TriggerNodeReached sets it again.
        /// </summary>
        protected bool nodeReached = true;
        /// <summary>
        /// Guards FadeOut and FadeIn against repeating, and Distract shows the effect canvas only
        /// while visible.
        /// </summary>
        protected bool isVisible = true;
        /// <summary>
        /// WarpMe clears it and TriggerNodeReached sets it again, so input is blocked for the
        /// length of a warp.
        /// </summary>
        protected bool allowInput = true;

        #endregion

        

        #region HELPER
        /**
        * Calculate distance to PlayerView without calling .MOVE over the player
        */
        protected float getLazyDistanceToPlayer()
        {
            // With no player, returns 2000000 so that any range check sees the player as far away.
            if(GameView.Instance.Player == null)return 2000000;

            // This is a squared distance: a player 3 units away gives 9, so callers must compare
            // it with a squared range.
            float dist = (transform.position - GameView.Instance.Player.transform.position).sqrMagnitude;

            return dist;
        }
        #endregion

        /// <summary>
        /// Hides every collected renderer at once, then calls the HideSway hook that subclasses can
        /// fill in.
        /// </summary>
        public virtual void DisableMeshes()
        {
            foreach(var mesh in MRC.Meshes)
            {
                mesh.enabled = false;
            }

            HideSway();
        }

        /// <summary>
        /// Turns every collected renderer back on, then calls the ShowSway hook.
        /// </summary>
        public virtual void EnableMeshes()
        {
            foreach(var mesh in MRC.Meshes)
            {
                mesh.enabled = true;
            }

            ShowSway();
        }

        /**
        * Visibly fade out this Actor 
        */
        public virtual void FadeOut()
        {
            // Returns early when already hidden, so a second call starts no extra coroutines.
            if(!isVisible)return;

            if(MRC != null && MRC.Meshes != null && MRC.Meshes.Length >0)
            {
                foreach(var mesh in MRC.Meshes)
                {
                    // One fade coroutine per renderer, all with the same FadeDuration; isVisible
                    // changes right away, not when the fades end.
                    StartCoroutine(FadeOutRoutine(this.runtimeModel.FadeDuration, mesh));
                }
            }   

            isVisible = false;

            HideSway();
        }

        /// <summary>
        /// Fades the looping sound in from silence to SFXVolume. Any fade still running is stopped
        /// first, so two routines never fight over the volume.
        /// </summary>
        protected void fadeSFXIn()
        {
            if(this is MovableObjectView) Debug.Log("FADE IN");
            fadableSFX.volume = 0;
            if(fadeSFXRoutine != null) StopCoroutine(fadeSFXRoutine);
            fadeSFXRoutine = fadeRoutineSFX(runtimeModel.SFXVolume);
            StartCoroutine(fadeSFXRoutine);
        }

        /// <summary>
        /// Fades from full SFXVolume down to zero; the source is stopped once the fade finishes.
        /// </summary>
        protected void fadeSFXOut()
        {
            fadableSFX.volume = runtimeModel.SFXVolume;
            if(fadeSFXRoutine != null) StopCoroutine(fadeSFXRoutine);
            fadeSFXRoutine = fadeRoutineSFX(0);
            StartCoroutine(fadeSFXRoutine);
        }

        /// <summary>
        /// Sets the rotation that RotateTo turns toward; MoveTo also uses it for the climbing
        /// offset.
        /// </summary>
        public void SetManualLookDir(Quaternion lookDir){
            Controller.LookDir = lookDir;
        }

        private IEnumerator fadeRoutineSFX(float targetVol)
        {
            // Playback starts only for a target above half of SFXVolume. With SFXVolume 0.8, a
            // target of 0.8 is above 0.4 and plays, while a target of 0 leaves the source alone.
            if(targetVol > runtimeModel.SFXVolume / 2f)fadableSFX.Play();

            float fromVol = fadableSFX.volume;
            float toVol = targetVol;

            // Steps once per frame; with an SFXFadeDuration of 0 the loop is skipped and the
            // volume is set straight away below.
            for(float i = 0;i<runtimeModel.SFXFadeDuration;i+=Time.deltaTime)
            {
                float lerper = Mathf.InverseLerp(0,runtimeModel.SFXFadeDuration,i);
                fadableSFX.volume = Mathf.Lerp(fromVol, toVol, lerper);
                yield return null;
            }
            // The loop ends just before reaching the duration, so the exact target is set here.
            fadableSFX.volume = targetVol;
            if(targetVol <= 0) fadableSFX.Stop();
            // Marks that no fade is running any more.
            fadeSFXRoutine = null;
        }

        /// <summary>
        /// Raises the materials' _Cutoff from 0 to 1 along the FadeEasing curve over the given
        /// duration. Reading mr.materials gives the renderer its own material instances, so only
        /// this actor fades.
        /// </summary>
        private IEnumerator FadeOutRoutine(float duration, Renderer mr)
        {
            for(float i = 0; i < duration; i += Time.deltaTime)
            {
                float lerper = Mathf.InverseLerp(0, duration, i);
                float easer = runtimeModel.FadeEasing.Evaluate(lerper);

                //Running through shader
                foreach(Material m in mr.materials)
                {
                    //Fade out object
                    m.SetFloat("_Cutoff", Mathf.Lerp(0,1,easer));
                }

                yield return null;
            }
            // Sets the exact end value, which the frame loop can stop short of.
            foreach(Material m in mr.materials)
            {
                m.SetFloat("_Cutoff", 1f);
            }
            yield break;
        }

        /// <summary>
        /// Mirror of FadeOutRoutine: lowers _Cutoff from 1 to 0 along the same easing so the
        /// renderer appears again.
        /// </summary>
        private IEnumerator FadeInRoutine(float duration, Renderer mr)
        {
            for(float i = 0; i < duration; i += Time.deltaTime)
            {
                float lerper = Mathf.InverseLerp(0, duration, i);
                float easer = runtimeModel.FadeEasing.Evaluate(lerper);

                //Running through shader
                foreach(Material m in mr.materials)
                {
                    //Fade in object
                    m.SetFloat("_Cutoff", Mathf.Lerp(1,0,easer));
                }

                yield return null;
            }

            foreach(Material m in mr.materials)
            {
                m.SetFloat("_Cutoff", 0f);
            }
            yield break;
        }

        public virtual void FadeIn()
        {
            // Returns early when already visible, so it does nothing unless FadeOut ran before.
            if(isVisible)return;

            if(MRC != null && MRC.Meshes != null && MRC.Meshes.Length >0)
            {
                foreach(var mesh in MRC.Meshes)
                {
                    StartCoroutine(FadeInRoutine(this.runtimeModel.FadeDuration, mesh));
                }
            }   

            isVisible = true;

            ShowSway();
        }

        #region HELPERS
        /// <summary>
        /// Returns the squared distance on the XZ plane, ignoring height: this at (0,5,0) and the
        /// target at (3,0,4) give 25, not 5.
        /// </summary>
        protected float getPlanarDistanceTo(Transform targ)
        {
            Vector3 thisVec = this.transform.position;
            thisVec.y = 0;

            Vector3 targetVec = targ.position;
            targetVec.y = 0;
            // Using sqrMagnitude for performance reasons
            return (targetVec - thisVec).sqrMagnitude;
        }
        #endregion


        /// <summary>
        /// The new speed stays in effect until TriggerNodeReached finds it differs from Model's and
        /// restores it.
        /// </summary>
        public void SetSpeed(float newSpeed)
        {
            runtimeModel.NodeMoveSpeed = newSpeed;
        }

        public void ResetSpeed()
        {
            runtimeModel.NodeMoveSpeed = Model.NodeMoveSpeed;
        }

        /// <summary>
        /// Instantiates the canvas prefab at the actor, parents it to myTransform (which must
        /// already be set), and picks the image at child 1, then child 0. The image starts empty
        /// and the canvas starts hidden.
        /// </summary>
        private void SetUpMarker()
        {
            EffectCanvas = Instantiate(runtimeModel.EffectCanvas, transform.position, Quaternion.identity);
            EffectCanvas.transform.SetParent(myTransform);
            EffectCanvas.transform.localPosition = Vector3.zero;
            effectImage = EffectCanvas.transform.GetChild(1).GetChild(0).gameObject.GetComponent<Image>();
            effectImage.fillAmount = 0;
            EffectCanvas.SetActive(false);
        }

        public void SetEffectCanvasColor(Color col)
        {
            // Alpha is forced to 1, so the fill image is always opaque whatever colour is passed.
            col.a = 1;
            effectImage.color = col;
        }

        /**
        * This Actor shall collect the given CollectableModel.
        * On doing so, an OnCollect-Event to notify all Listeners.
        */
        public virtual void Collect(CollectableModel collectingItem)
        {
            // Adds the item's value first, so OnCollect listeners already see the new total.
            collectedItems += collectingItem.CollectableValue;

            if(OnCollect != null)
            {
                OnCollect(collectingItem);
            }

            if(collectingItem.AudioFXOnCollect != null)
            {
                Helpers.AudioObject.Play(SFXManager.SFXUI, collectingItem.AudioFXOnCollect);
            }
        }

        /// <summary>
        /// Shows a marker only when the model allows marking and the actor is not already marked,
        /// hacked or distracted. An old marker is destroyed and replaced. The new one is laid flat
        /// with a 90 degree X rotation, only its sprite renderers are tinted, and it is parented to
        /// follow the actor.
        /// </summary>
        public virtual void ShowMarker(Color col)
        {
            if(this.runtimeModel.IsBeingMarked && !isMarked && !IsHacked && !isDistracted)
            {
                isMarked = true;
                if(marker != null){
                    GameObject.Destroy(marker);
                }
                marker = Instantiate(markerPrefab, base.transform.position, Quaternion.Euler(90, 0,0));
                Renderer[] allRend = marker.GetComponentsInChildren<Renderer>();
                foreach(Renderer r in allRend)
                {
                    if(r is SpriteRenderer)
                    {
                        (r as SpriteRenderer).color = col;
                    }
                }
                marker.transform.SetParent(base.transform);
            }
        }

        public virtual void HideMarker()
        {
            // Clears the mark and destroys the marker only when the model allows marking;
            // otherwise nothing changes.
            if(this.runtimeModel.IsBeingMarked)
            {
                isMarked = false;
                if(marker != null){
                    GameObject.Destroy(marker);
                }
            }
        }

        /// <summary>
        /// Hook for subclasses; it does nothing here.
        /// </summary>
        public virtual void UpdateVisuals()
        {

        }

        //Stop simulating when the game is stopped
        public bool isInGameState()
        {
            // True only in GAME_SCREEN, SNEAKPEEK_STATE or STORY_SCREEN, or when IgnoreGameLoop is
            // set. Update, MoveTo and RotateTo all wait on it, so motion freezes in every other
            // state.
            bool res = false;
            switch(GameView.Instance.CurrentState)
            {
                case GameController.State.GAME_SCREEN:
                case GameController.State.SNEAKPEEK_STATE:
                case GameController.State.STORY_SCREEN:
                    res = true;
                    break;
            }
            if(IgnoreGameLoop) res = true;

            return res;
        }

        /// <summary>
        /// Setup order matters here. The start node is set before ResetMe, and myTransform and
        /// myAnimator are cached before ResetMe and SetUpMarker use them. The renderer collector
        /// must exist before any fade or mesh toggle.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            _ScanOrigin = this.transform;
            if(StartNode != null)
            {
                Controller.CurrentPosition = StartNode;
                VisualPosition = StartNode;
                origPos = StartNode.MyTransform.position + moveOffset;
            }
            myTransform = this.transform;
            myAnimator = this.GetComponentInChildren<Animator>();
            Controller.SetUpAnimatorDecisions(AnimatorDecisions);
            Controller.SetUpTransform(myTransform);
            ResetMe();
            if(myTransform.gameObject.GetComponent<RendererCollector>() == null)
            {
                this.MRC = myTransform.gameObject.AddComponent<RendererCollector>();
            }
            else
            {
                this.MRC = myTransform.gameObject.GetComponent<RendererCollector>();
            }
            
            // Pairs with the unsubscribe in OnDestroy.
            GameView.OnTogglePause += onTogglePause;
            SetUpMarker();
            // The sound is fully 3D, looping and free of Doppler shift, and is not played here;
            // fadeSFXIn starts it.
            if(this.runtimeModel.FadableSound != null)
            {
                this.fadableSFX = this.gameObject.AddComponent<AudioSource>();
                this.fadableSFX.clip = this.runtimeModel.FadableSound;
                this.fadableSFX.outputAudioMixerGroup = SFXManager.SFXGroup;
                this.fadableSFX.minDistance = this.runtimeModel.SFXMinDistance;
                this.fadableSFX.maxDistance = this.runtimeModel.SFXMaxDistance;
                this.fadableSFX.spatialBlend = 1;
                this.fadableSFX.volume = this.runtimeModel.SFXVolume;
                this.fadableSFX.rolloffMode = this.runtimeModel.RolloffMode;
                this.fadableSFX.loop = true;
                this.fadableSFX.dopplerLevel = 0f;
            }
        }

        /// <summary>
        /// Stops animator playback while paused; the movement coroutines pause separately through
        /// isInGameState.
        /// </summary>
        private void onTogglePause(bool paused)
        {
            if(MyAnimator != null)
            {
                MyAnimator.enabled = !paused;
            }
        }

        /// <summary>
        /// Registers with ActorManager, which OnDestroy undoes, and loads the marker prefab that
        /// ShowMarker needs. Actors that ignore the game loop start themselves.
        /// </summary>
        public virtual void Start()
        {
            ActorManager.Instance.RegisterActor(this);
            markerPrefab = Resources.Load("UIWorldMarker", typeof(GameObject)) as GameObject;
            
            if(this.IgnoreGameLoop)
            {
                GameStart();
            }
        }

        /// <summary>
        /// Hooks called when meshes are hidden or shown; they do nothing here.
        /// </summary>
        public virtual void HideSway()
        {

        }

        public virtual void ShowSway()
        {
            
        }

        /// <summary>
        /// Stops movement and rotation, clears collected items, distraction and running, makes the
        /// actor visible to humans again, and puts every node reference back to StartNode. The
        /// transform itself is placed later by ResetRoutine.
        /// </summary>
        public override void ResetMe(bool hardReset = false)
        {
            if(moveRoutine != null)
            {
                StopCoroutine(moveRoutine);
                moveRoutine = null;
            }
            if(rotationRoutine != null)
            {
                StopCoroutine(rotationRoutine);
                rotationRoutine = null;
            }
            
            collectedItems = 0;
            isDistracted = false;
            // Only unhides when currently hidden from humans.
            if(!Controller.CanBeSeenByHuman)Controller.UnhideFromHuman();
            UnRunMe();

            Controller.CurrentPosition = StartNode;
            VisualPosition = StartNode;
            lastNode = StartNode;
            nextNode = StartNode;
            nextNextNode = StartNode;
            if(myAnimator != null)
            {
                // A zero-length cross-fade jumps straight to the Idle state.
                myAnimator.CrossFade("Idle",0f);
            }
            base.StartCoroutine(ResetRoutine());
        }

        private IEnumerator ResetRoutine()
        {
            // Placement waits until the end of the current frame before the transform is set.
            yield return new WaitForEndOfFrame();
            if(StartNode != null)
            {
                MyTransform.position = StartNode.MyTransform.position + moveOffset;
            }            
        }

        public override void GameStart()
        {
            base.GameStart();
        }

        /// <summary>
        /// Returns the node whose direction, flattened to the XY plane, is closest in angle to the
        /// swipe, but only under 60 degrees; otherwise null. With a swipe of (1,0), a node at 10
        /// degrees beats one at 80 degrees, and with only the 80 degree node the result is null.
        /// </summary>
        protected INode getNearestConnection(Dictionary<INode, Vector3> possibleDirs, Vector2 swipeDir)
        {
            INode bestConn = null;
            float bestAngle = 60;
            float curAngle = 0;
            Vector3 dir = new Vector3(swipeDir.x, swipeDir.y, 0);
            //Processing Input via Dictionary
            foreach(KeyValuePair<INode, Vector3> kvp in possibleDirs)
            {
                Vector3 toCheckDir = kvp.Value;
                toCheckDir.z = 0;

                curAngle = Vector3.Angle(toCheckDir, dir);
                // A strictly smaller angle is needed to win, so on a tie the first pair in
                // dictionary order is kept.
                if(curAngle < bestAngle)
                {
                    bestAngle = curAngle;
                    bestConn = kvp.Key;
                }
            }
            return bestConn;
        }

        /// <summary>
        /// Same choice as getNearestConnection, but compares full 3D directions without dropping z.
        /// </summary>
        protected INode getNearest3DConnection(Dictionary<INode, Vector3> possibleDirs, Vector3 theDir)
        {
            INode bestConn = null;
            float bestAngle = 60;
            float curAngle = 0;
            Vector3 dir = theDir;
            //Processing Input via Dictionary
            foreach(KeyValuePair<INode, Vector3> kvp in possibleDirs)
            {
                Vector3 toCheckDir = kvp.Value;

                curAngle = Vector3.Angle(toCheckDir, dir);
                if(curAngle < bestAngle)
                {
                    bestAngle = curAngle;
                    bestConn = kvp.Key;
                }
            }
            return bestConn;
        }

        /// <summary>
        /// Applies one parameter, skipping it silently when the animator is null or lacks the
        /// parameter. INT rounds the value, so 0.6 becomes 1. BOOL and TRIGGER treat any value
        /// above 0 as on, and a trigger is never reset here.
        /// </summary>
        public void ApplyParameters(Animator anim, AnimatorParameterPair APP)
        {
            if(anim == null)return;
            if(!anim.ContainsParam(APP.ParameterName))return;

            switch(APP.Type)
            {
                case AnimatorParameterSet.ParameterType.FLOAT:
                    anim.SetFloat(APP.ParameterName, APP.Value);
                    break;
                case AnimatorParameterSet.ParameterType.INT:
                    anim.SetInteger(APP.ParameterName, Mathf.RoundToInt(APP.Value));
                    break;
                case AnimatorParameterSet.ParameterType.BOOL:
                    bool fBool = APP.Value>0 ? true : false;
                    anim.SetBool(APP.ParameterName, fBool);
                    break;
                case AnimatorParameterSet.ParameterType.TRIGGER:
                    if(APP.Value > 0)
                    {
                        anim.SetTrigger(APP.ParameterName);
                    }
                    break;
            }
        }

        /// <summary>
        /// Applies every pair in the set by the same rules as the single-pair overload, skipping
        /// parameters the animator lacks.
        /// </summary>
        public void ApplyParameters(Animator anim, AnimatorParameterSet newSet)
        {
            foreach(AnimatorParameterPair P in newSet.Parameters)
            {
                if(!anim.ContainsParam(P.ParameterName))continue;

                switch(P.Type)
                {
                    case AnimatorParameterSet.ParameterType.FLOAT:
                        anim.SetFloat(P.ParameterName, P.Value);
                        break;
                    case AnimatorParameterSet.ParameterType.INT:
                        anim.SetInteger(P.ParameterName, Mathf.RoundToInt(P.Value));
                        break;
                    case AnimatorParameterSet.ParameterType.BOOL:
                        bool fBool = P.Value>0 ? true : false;
                        anim.SetBool(P.ParameterName, fBool);
                        break;
                    case AnimatorParameterSet.ParameterType.TRIGGER:
                        if(P.Value > 0)
                        {
                            anim.SetTrigger(P.ParameterName);
                        }
                        break;
                }
            }
        }

        /**
        * Move this Actor to new NodeView.
        */
        private void Move(NodeView newPosition,float speed, bool instantly = false)
        {
            // Starts a visual move to the controller's current node. The order matters: an
            // interrupted move snaps first, the old node's effects are undone, lastNode and
            // VisualPosition advance, the new node's immediate effects apply, and only then does
            // the transform move.
            isMoving = true;
            if(MyAnimator != null && MyAnimator.ContainsParam("Walking") && !isDistracted && !isHacked)
            {
                MyAnimator.SetBool("Walking", true);
            }
            nodeReached = false;
            //Stop previous Movement
            if(moveRoutine != null)
            {
                // The old VisualPosition is still the target of the interrupted move, so the actor
                // jumps to where that move was heading and the new one starts from a node
                // position.
                StopCoroutine(moveRoutine);
                transform.position = VisualPosition.MyTransform.position + moveOffset;
            }

            // Moving ends camouflage.
            if(isCamouflaged)
            {
                UnCamouflageMe();
                abilityUsed = false;
            }

            //Reset Node-Effects from previous Node
            VisualPosition.UndoEffectOnArrival(this);
            // Both kinds of effect from the node being left are undone before VisualPosition moves
            // on, while VisualPosition still names that node.
            VisualPosition.UndoEffectImmediately(this);
            
            //Set new Tracking-Position
            lastNode = VisualPosition;
            // From here VisualPosition equals Controller.CurrentPosition, so Update will not start
            // another move until the controller moves again.
            VisualPosition = Controller.CurrentPosition;
            //Build new Move-Routine
            moveRoutine = MoveTo(newPosition);

            //Add new Node-Effects immediately
            Controller.CurrentPosition.DoEffectImmediately(this);

            //Move visually
            if(!instantly)
            {
                // MoveTo runs over many frames and calls TriggerNodeReached at the end.
                StartCoroutine(moveRoutine);
            }
            else
            {
                // The instant branch only places the transform; the built routine is not started,
                // so MoveTo's arrival handling does not run.
                myTransform.position = Controller.CurrentPosition.MyTransform.position + moveOffset;
            }
        }

        /// <summary>
        /// True only when the target node has a JumpNodeEffect whose OnlyIfCommingFrom list
        /// contains the origin node.
        /// </summary>
        private bool mustJump(INode from, INode to)
        {
            bool res = false;
            if(to.MyTransform.GetComponent<JumpNodeEffect>() != null)
            {
                JumpNodeEffect jump = to.MyTransform.GetComponent<JumpNodeEffect>();
                if(jump.OnlyIfCommingFrom.Contains(from as NodeView))
                {
                    res = true;
                }
            }
            return res;
        }

        private bool shallMove = false;

        /// <summary>
        /// Moves the transform to the target over several frames. It picks an easing curve from the
        /// animator state, then runs one or two legs, each possibly passing through a handle point.
        /// Progress is distance travelled at NodeMoveSpeed over the leg's length, shaped by the
        /// curve. Timed node effects and the almost-reached callback fire along the way, and
        /// TriggerNodeReached runs on arrival.
        /// </summary>
        private IEnumerator MoveTo(NodeView position)
        {
            // A move started while IsWaiting is true stays at its first step until it clears.
            while(IsWaiting)
            {
                yield return null;
            }
            shallMove = false;
            AnimationCurve theEasing = runtimeModel.NodeMoveEasing;
            bool climbing = false;
            // The animator parameters planned for this move are applied before the easing is
            // chosen, so the checks below see the new climbing or hiding state.
            if(Controller.NextSet != null)
            {
                ApplyParameters(MyAnimator, Controller.NextSet);
            }
            if(myAnimator != null)
            {
                // While climbing, the sign of VerticalClimbDir picks the easing: above 0 up, below
                // 0 down, otherwise horizontal.
                if(myAnimator.ContainsParam("Climbing") && myAnimator.GetBool("Climbing") == true)
                {
                    if(myAnimator.ContainsParam("VerticalClimbDir") && myAnimator.GetInteger("VerticalClimbDir") > 0)
                        theEasing = runtimeModel.NodeClimbMoveEasingUp;
                    else if(myAnimator.ContainsParam("VerticalClimbDir") && myAnimator.GetInteger("VerticalClimbDir") < 0)
                        theEasing = runtimeModel.NodeClimbMoveEasingDown;
                    else
                        theEasing = runtimeModel.NodeClimbMoveEasingHorizontal;
                }
                else if(myAnimator.ContainsParam("Hiding") && myAnimator.GetBool("Hiding") == true && myAnimator.ContainsParam("Sneaking") && myAnimator.GetBool("Sneaking") == false)
                {
                    // Hiding without sneaking uses the roll easing.
                    theEasing = runtimeModel.NodeDefaultRollEasing;
                }
                else
                {
                    theEasing = runtimeModel.NodeMoveEasing;

                    // Going from a vertical node to a planar one uses a transition curve, chosen
                    // by whether the new node is higher than the last.
                    if(LastNode.NodeAlignment == NodeView.NodeAlignmentEnum.VERTICAL && CurrentPosition.NodeAlignment == NodeView.NodeAlignmentEnum.PLANAR)
                    {
                        if(CurrentPosition.MyTransform.position.y > LastNode.MyTransform.position.y)
                        {
                            theEasing = runtimeModel.ClimbUpToStandEasing;
                        }
                        else
                        {
                            theEasing = runtimeModel.StandToClimbDownEasing;
                        }
                    }
                }
            }
            // A jump overrides every easing chosen above.
            if(mustJump(LastNode, CurrentPosition))
            {
                theEasing = runtimeModel.NodeDefaultJumpEasing;
            }
            
            if(myAnimator != null && myAnimator.ContainsParam("Climbing"))
            {
                climbing = myAnimator.GetBool("Climbing");
            }

            Vector3 startPos = MyTransform.position;
            Vector3 climbOffset = Vector3.zero;
            // While climbing, the target is pulled back opposite the look direction by
            // ClimbOffset, keeping the actor off the climbing surface.
            if(climbing)
            {
                climbOffset = Controller.LookDir*Vector3.forward*-1 * runtimeModel.ClimbOffset;
            }

            // Two legs are used when the last node has an in-between handle and lists the target
            // as a bypass node: the first leg ends at the last node's handle point, the second at
            // the target.
            int loopLength = 1;
            if((LastNode as NodeView).UseInBetweenHandle && (LastNode as NodeView).NodesToUseByPass.Contains(position))
            {
                loopLength = 2;
            }
            
            for(int loopNumber=0; loopNumber<loopLength;loopNumber++)
            {
                Vector3 endPosition = position.transform.position;
                if(loopLength == 2 && loopNumber == 0)
                {
                    endPosition = (LastNode as NodeView).transform.position+LastNode.HandlePos;
                }
                // When either node lists the other as a bypass node and has a non-zero handle,
                // this leg ends at that handle instead and goingForBetween starts a second phase
                // toward the target.
                if (LastNode.NodesToUseByPass != null && LastNode.NodesToUseByPass.Contains(CurrentPosition as NodeView) && LastNode.HandlePos != Vector3.zero)
                {
                    endPosition = LastNode.MyTransform.position + LastNode.HandlePos;
                    goingForBetween = true;

                }
                else if (CurrentPosition.HandlePos != Vector3.zero && CurrentPosition.NodesToUseByPass.Contains(LastNode as NodeView))
                {

                    endPosition = CurrentPosition.MyTransform.position + CurrentPosition.HandlePos;
                    goingForBetween = true;

                }
                // Leg length when it starts; progress is measured against it.
                float diffStart = Vector3.Distance(myTransform.position, endPosition + moveOffset+climbOffset);
                float diff = diffStart;
                
                // Progress starts one frame ahead, so the first frame already moves.
                float lerpPos = Time.deltaTime*runtimeModel.NodeMoveSpeed;

                // Reset for every leg, so the almost-reached callback can fire once per leg.
                bool almostReachedTriggered = false;

                //Start Animation
                while(diff > 0.001f)
                {
                    shallMove = false;
                    // Targets marked AlwaysUpdateLineRenderer are read again each frame, so the
                    // actor follows a node that moves during the trip.
                    if(((CurrentPosition as NodeView).AlwaysUpdateLineRenderer || (VisualPosition as NodeView).AlwaysUpdateLineRenderer ) )
                    {
                        endPosition = position.transform.position;
                        if(loopLength == 2 && loopNumber == 0)
                        {
                            endPosition = (LastNode as NodeView).transform.position+LastNode.HandlePos;
                        }
                        
                    }
                    //Wait till time runs
                    while(!isInGameState() || isDistracted || isHacked)
                    {
                        // Waits without advancing progress, so a pause, hack or distraction
                        // resumes the move where it stopped.
                        yield return null;
                    }
                    bool isDebug = DebugManager.Instance.CheatActivated;

                    // With the cheat active the player's speed is infinite, which makes lerper 1
                    // on the next frame so the move finishes at once; once it is off, the model's
                    // speed comes back. A speed set by the game (SetSpeed) is kept.
                    if(this is PlayerView)
                    {
                        if(isDebug)
                        {
                            runtimeModel.NodeMoveSpeed = float.PositiveInfinity;
                        }
                        else if(float.IsPositiveInfinity(runtimeModel.NodeMoveSpeed))
                        {
                            runtimeModel.NodeMoveSpeed = Model.NodeMoveSpeed;
                        }
                        
                    }

                    // Running replaces the speed with the model's run speed on every frame;
                    // TriggerNodeReached restores the normal speed on arrival.
                    if(IsRunning)
                    {
                        runtimeModel.NodeMoveSpeed = Model.NodeRunSpeed;
                    }

                    // Distance travelled so far. For example, over a leg of 4 units at speed 2,
                    // about one second gives lerpPos near 2 and lerper near 0.5, since InverseLerp
                    // clamps the ratio to the range 0 to 1.
                    lerpPos += Time.deltaTime*runtimeModel.NodeMoveSpeed;
                    float lerper = Mathf.InverseLerp(0, diffStart, lerpPos);
                    float easer = theEasing.Evaluate(lerper);

                    // move trigger for Node Effects
                    if(loopLength == 1 || (loopLength == 2 && loopNumber == 1))
                    {
                        // Timed effects fire only on the final leg, each once its LinearTriggerPos
                        // is at or below the raw progress; TriggerNodeReached untriggers them for
                        // the next visit.
                        if(position.TimedEffectsList.Count() > 0)
                        {
                            foreach(NodeEffect effect in position.TimedEffectsList)
                            {
                                if(!effect.HasBeenLinearTriggered && effect.LinearTriggerPos <= lerper)
                                {
                                    effect.DoEffect(this, true);
                                }
                            }
                        }
                    }
                    
                    // Interpolates from the position at the start of the leg. The leg ends only
                    // when the transform is within 0.001 of the target, so the easing curve has to
                    // reach 1 at its end.
                    myTransform.position = Vector3.Lerp(startPos, endPosition + moveOffset+climbOffset, easer);
                    
                    // Fires the almost-reached callback once eased progress passes 0.8, but not
                    // while heading to a handle point; the second phase below handles that case.
                    if(!goingForBetween)
                    {
                        if(easer > 0.8f && !almostReachedTriggered)
                        {
                            almostReachedTriggered = true;
                            TriggerNodeAlmostReached();
                        }
                    }

                    diff = Vector3.Distance(myTransform.position, endPosition + moveOffset+climbOffset);
                    yield return null;
                }
                
                // After reaching the handle, this second phase starts from where the actor stands
                // and measures its length toward the target node.
                if(goingForBetween)
                {
                    startPos = MyTransform.position;
                    diffStart = Vector3.Distance(startPos, (position).transform.position + moveOffset + climbOffset);
                    endPosition = position.transform.position;
                    if(loopLength == 2 && loopNumber == 0)
                    {
                        endPosition = ((LastNode as NodeView)).transform.position+LastNode.HandlePos;
                    }
                    diff = diffStart;                

                    // Progress restarts, again one frame ahead.
                    lerpPos = Time.deltaTime*runtimeModel.NodeMoveSpeed;
                    // The easing is chosen again for this phase, with only the climbing and
                    // default cases.
                    if(myAnimator != null)
                    {
                        if(myAnimator.ContainsParam("Climbing") && myAnimator.GetBool("Climbing") == true)
                        {
                            if(myAnimator.ContainsParam("VerticalClimbDir") && myAnimator.GetInteger("VerticalClimbDir") > 0)
                                theEasing = runtimeModel.NodeClimbMoveEasingUp;
                            else if(myAnimator.ContainsParam("VerticalClimbDir") && myAnimator.GetInteger("VerticalClimbDir") < 0)
                                theEasing = runtimeModel.NodeClimbMoveEasingDown;
                            else
                                theEasing = runtimeModel.NodeClimbMoveEasingHorizontal;
                        }
                        else
                        {
                            theEasing = runtimeModel.NodeMoveEasing;
                        }
                    }
                    
                    //Start Animation
                    while(diff > 0.01f)
                    {
                        shallMove = false;
                        //Wait till time runs
                        while(!isInGameState() || isDistracted || isHacked)
                        {
                            yield return null;
                        }

                        bool isDebug = DebugManager.Instance.CheatActivated;

                        if(this is PlayerView)
                        {
                            if(isDebug)
                            {
                                runtimeModel.NodeMoveSpeed = float.PositiveInfinity;
                            }
                            else if(float.IsPositiveInfinity(runtimeModel.NodeMoveSpeed))
                            {
                                runtimeModel.NodeMoveSpeed = Model.NodeMoveSpeed;
                            }
                        }

                        if(IsRunning)
                        {
                            runtimeModel.NodeMoveSpeed = Model.NodeRunSpeed;
                        }

                        lerpPos += Time.deltaTime*runtimeModel.NodeMoveSpeed;
                        float lerper = Mathf.InverseLerp(0, diffStart, lerpPos);
                        float easer = theEasing.Evaluate(lerper);                        

                        // move trigger for Node Effects
                        if(loopLength == 1 || (loopLength == 2 && loopNumber == 1))
                        {
                            if(position.TimedEffectsList.Count() > 0)
                            {
                                foreach(NodeEffect effect in position.TimedEffectsList)
                                {
                                    if(!effect.HasBeenLinearTriggered && effect.LinearTriggerPos <= lerper)
                                    {
                                        effect.DoEffect(this, true);
                                    }
                                }
                            }
                        }

                        myTransform.position = Vector3.Lerp(startPos, endPosition + moveOffset + climbOffset, easer);
                        // The almost-reached callback can fire here because the first phase
                        // skipped it.
                        if(easer > 0.8f && !almostReachedTriggered)
                        {
                            almostReachedTriggered = true;
                            TriggerNodeAlmostReached();
                        }

                        diff = Vector3.Distance(myTransform.position, endPosition + moveOffset + climbOffset);
                        yield return null;
                    }
                }                
            }

            // Arrival effects run first, then the animator set used for this move becomes the
            // current one.
            TriggerNodeReached();
            Controller.CurrentSet = Controller.NextSet;
            goingForBetween = false;
            moveRoutine = null;
            isMoving = false;
        }

        /**
        * Rotate this Actor to its direction
        */
        public virtual void Rotate(float speed)
        {
            // Replaces any rotation still in progress, so only one rotation coroutine runs at a
            // time.
            if(rotationRoutine != null)
            {
                StopCoroutine(rotationRoutine);
            }

            rotationRoutine = RotateTo(speed);
            StartCoroutine(rotationRoutine);
        }

        /**
        * Roating this Actor to its direction
        */
        public virtual IEnumerator RotateTo(float speed)
        {
            // Turns toward Controller.LookDir as read at the start, over a fixed 0.5 seconds.
            // speed scales the blend factor, and Quaternion.Lerp clamps it: with speed 2 the
            // target is reached after 0.25 seconds, while with speed below 1 the last step is a
            // snap at the end.
            float duration = 0.5f;
            Quaternion startRot = MyTransform.rotation;
            Quaternion endRot = Controller.LookDir;

            for(float i = 0;i<duration;i+=Time.deltaTime)
            {
                // Waits while the game is not running or the actor is distracted; time spent
                // waiting does not count toward the 0.5 seconds.
                while(!isInGameState() || isDistracted)
                {
                    yield return null;
                }

                float lerper = Mathf.InverseLerp(0, duration, i);
                
                myTransform.rotation = Quaternion.Lerp(startRot, endRot, lerper*speed);

                yield return null;
            }
            myTransform.rotation = endRot;

            rotationRoutine = null;  
        }

        public void GoTo(INode node)
        {
            // Always overrides the controller's rules; GoToOverride lets the caller choose.
            Controller.GoTo(node, true);
        }

        public void GoToOverride(INode node, bool overrideRules)
        {
             Controller.GoTo(node, overrideRules);
        }

        /**
        * Do things after this actor has reached a new node
        */
        public virtual void TriggerNodeReached()
        {
            // Restores the normal speed after SetSpeed or running and allows input again. Ending a
            // warp also stops any sinking, unhides the actor, re-enables its visual child and
            // collider, and raises it by the negated underground offset.
            if(runtimeModel.NodeMoveSpeed != Model.NodeMoveSpeed)
            {
                ResetSpeed();
            }

            allowInput = true;

            if(isWarping)
            {
                isWarping = false;
                if(undergroundRoutine != null)StopCoroutine(undergroundRoutine);
                // The order shows the actor before raising it, so it is visible while it comes up.
                Controller.Unhide();
                MyTransform.GetChild(0).gameObject.SetActive(true);
                MyTransform.gameObject.GetComponent<Collider>().enabled = true;
                undergroundRoutine = moveVisualFromUnderground(runtimeModel.TransitionToUndergroundDuration,runtimeModel.UndergroundOffset * -1);
                StartCoroutine(undergroundRoutine);
            }

            //Do NodeEffects on arrival
            Controller.CurrentPosition.DoEffectOnArrival(this);
            //Reset Timed NodeEffects on arrival
            foreach(var nodeEffect in (CurrentPosition as NodeView).TimedEffectsList)
            {
                // Untriggering on arrival lets timed effects fire again on the next move to this
                // node.
                nodeEffect.Untrigger();
            }


            //Notify ReachedEvent
            if(OnNodeReached != null)
            {
                OnNodeReached(Controller.CurrentPosition);
            }
            // nodeReached is set only after the listeners have run, so during OnNodeReached it
            // still reads false.
            nodeReached = true;
            
            //Continue Running
            if(IsRunning && Controller.CurrentPosition.Connections.Count < 3)
            {
                // With fewer than three connections, a running actor continues along the first
                // connection that does not lead back to LastNode. From a node linked to A (where
                // it came from) and B, it runs on to B. If the only link leads back, nothing is
                // found and it stays running without moving. At three or more links running stops.
                if(Controller.CurrentPosition.Connections.Find(n=>n.targetNode != LastNode) != null && Controller.CurrentPosition.Connections.Find(n=>n.targetNode != LastNode).targetNode != null)
                {
                    INode nextNode = Controller.CurrentPosition.Connections.Find(n=>n.targetNode != LastNode).targetNode;
                    if(nextNode != null)Controller.GoTo(nextNode, true);
                }
            } 
            else
            {
                UnRunMe();
            }

            // The planar climbing direction is zeroed on arrival.
            if(myAnimator != null && myAnimator.ContainsParam("PlanarClimbDir"))
            {
                AnimatorParameterPair pair = new AnimatorParameterPair("PlanarClimbDir",AnimatorParameterSet.ParameterType.INT,0);
                ApplyParameters(myAnimator,pair);
            }
            isMoving = false;  
        }

        /**
        * Do things before this actor has reached the new node
        */
        public virtual void TriggerNodeAlmostReached()
        {
            // During a warp, the destination's warp animator is opened just before arrival.
            if(OnNodeAlmostReached != null)
            {
                OnNodeAlmostReached(CurrentPosition);
            }
            
            if(isWarping && (CurrentPosition as NodeView).WarpAnimator != null)
            {
                (CurrentPosition as NodeView).WarpAnimator.SetBool("isOpen",true); 
            }
        }

        /**
        * Simulate Time for this Actor
        */
        public virtual void Update()
        {
            // Simulates one frame. Distraction is handled first and returns early, so it also
            // freezes the hack timer and movement; hacking likewise blocks movement. The fill
            // shows the time left: with a 4 second stun, one second in gives a fill of 0.75.
            if(!isInGameState()) return;

            float lerper = 0;

            if(isDistracted)
            {
                currentDistractTime += Time.deltaTime;
                
                if(currentDistractTime < runtimeModel.TimeBeingStunned)
                {    
                    lerper = Mathf.InverseLerp(0, runtimeModel.TimeBeingStunned, currentDistractTime);
                    effectImage.fillAmount = 1 - lerper;
                    alignEffectCanvas();
                }
                else
                {
                    // isDistracted is cleared only when the 0.5 second turn back finishes, so
                    // Update keeps returning early until then.
                    Undistract(0.5f);
                    currentDistractTime = 0;
                }
                return;
            }
            else
            {
                currentDistractTime = 0f;
            }

            if(isHacked)
            {
                currentHackTime += Time.deltaTime;

                if(currentHackTime < runtimeModel.TimeBeingStunned)
                {
                    lerper = Mathf.InverseLerp(0, runtimeModel.TimeBeingStunned, currentHackTime);
                    effectImage.fillAmount = 1 - lerper;
                    alignEffectCanvas();
                }
                else
                {
                    // Unlike distraction, hacking ends at once.
                    currentHackTime = 0f;
                    UnhackMe();
                    abilityUsed = false;
                }
                return;
            }
            else
            {
                currentHackTime = 0f;
            }
            
            //Move visually
            if(Time.time > lastVisualUpdateTime + runtimeModel.VisualUpdateFrequency && VisualPosition != Controller.CurrentPosition)
            {
                // Starts a move at most once per VisualUpdateFrequency seconds, and only while the
                // visual node trails the controller. Running halves the speed value passed on.
                lastVisualUpdateTime = Time.time;
                Move(Controller.CurrentPosition as NodeView, runtimeModel.NodeMoveSpeed/moveSpeedFactor);
                if(runtimeModel.RotateIntoDirection)Rotate(runtimeModel.NodeMoveSpeed/moveSpeedFactor); 
            }
        }

        /// <summary>
        /// Turns every child of the effect canvas toward the main camera so the indicator faces the
        /// viewer; a main camera must exist.
        /// </summary>
        private void alignEffectCanvas()
        {
            for(int i = 0; i < EffectCanvas.transform.childCount; i++)
            {
                EffectCanvas.transform.GetChild(i).gameObject.transform.LookAt(Camera.main.transform);
            }
        }

        /**
        * Trigger on collision with Trigger
        */
        public virtual void OnTriggerEnter(Collider col)
        {

        }

        /**
        * Trigger on collision with Rigidbody
        */
        public virtual void OnCollisionEnter(Collision col)
        {

        }

        /**
        * Hide this Actor
        */
        public void Hide()
        {
            // Hides the actor from both kinds of observer through the controller.
            Controller.HideFromHuman();
            Controller.HideFromMachine();
        }

        /**
        * Unhide this Actor
        */
        public void Unhide()
        {
            // Reverses Hide for both kinds of observer.
            Controller.UnhideFromHuman();
            Controller.UnhideFromMachine();
        }

        /**
        * Open Door
        */
        public virtual void OpenDoor(bool byPassMarker = false)
        {
            // Only sets the flag here; subclasses add the visible behaviour.
            isDoorOpen = true;
        }

        /**
        * Close Door
        */
        public virtual void CloseDoor()
        {
            isDoorOpen = false;
        }

        /**
        * Makes this actor hackable
        */
        public virtual void HackMe(bool byPassMarker = false)
        {
            // Hacking needs the actor to be marked unless byPassMarker is set. It shows the
            // countdown canvas, stops the walking animation and fires Hack; Update then counts
            // down and calls UnhackMe.
            if(!byPassMarker && !IsMarked) 
            {
                return;
            }
            EffectCanvas.SetActive(true);

            if(MyAnimator != null && MyAnimator.ContainsParam("Walking"))
            {
                MyAnimator.SetBool("Walking",false);
            }
            if(MyAnimator != null && MyAnimator.ContainsParam("Hack"))
            {
                MyAnimator.SetTrigger("Hack");
            }
            isHacked = true;
        }

        /**
        * Makes this actor not hackable again
        */
        public virtual void UnhackMe()
        {
            // Hides the canvas and clears the flag; Update has already reset the hack timer.
            EffectCanvas.SetActive(false);
            
            isHacked = false;
        }

        /**
        * Sets this Actor to running mode
        */
        public virtual void RunMe()
        {
            // While running, MoveTo uses NodeRunSpeed and TriggerNodeReached keeps the actor
            // moving along corridors.
            isRunning = true;
            moveSpeedFactor = 2;
        }

        /**
        * Sets this actor to normal movmenet again
        */
        public virtual void UnRunMe()
        {
            // Returns to the normal speed factor; ResetMe and TriggerNodeReached at junctions call
            // it too.
            isRunning = false;
            moveSpeedFactor = 1;
        }

        /// <summary>
        /// The sinking or rising coroutine; each start stops the previous one first.
        /// </summary>
        private IEnumerator undergroundRoutine;
       
        /**
        * Let this Actor do the warp to the warp node of its current position
        */
        public virtual void WarpMe()
        {
            // Starts a warp: the actor is hidden, input is blocked, the enter sound plays and the
            // visual starts sinking. When the sink ends it sends the controller to WarpNode,
            // Update carries the hidden actor there, and TriggerNodeReached raises it again.
            if(undergroundRoutine != null)StopCoroutine(undergroundRoutine);
            undergroundRoutine = moveVisualToUnderground(runtimeModel.UndergroundOffset,runtimeModel.TransitionToUndergroundDuration);

            Controller.Hide();
            isWarping = true;
            Helpers.AudioObject.Play(SFXManager.SFXGroup,runtimeModel.EnterQTransport);
            allowInput = false;
            StartCoroutine(undergroundRoutine);
        }

        private AudioSource qTransportActive;

        /// <summary>
        /// Turns off the collider, then moves child 0, the visual, down by the offset in local
        /// space. At the bottom it closes the current node's warp animator, hides the visual and
        /// sends the controller to the warp node, then starts a looping 2D sound for the time spent
        /// in transit.
        /// </summary>
        private IEnumerator moveVisualToUnderground(Vector3 offset, float duration)
        {
            this.MyTransform.gameObject.GetComponent<Collider>().enabled = false;
            float lerper = 0;

            Transform visual = this.transform.GetChild(0).transform;

            Vector3 targetPos = visual.localPosition + offset;
            Vector3 orig = visual.localPosition;

            for(float i = 0; i < duration; i+=Time.deltaTime)
            {
                lerper = Mathf.InverseLerp(0, duration, i);
                visual.localPosition = Vector3.Lerp(orig, targetPos, lerper);
                yield return null;
            }
            visual.localPosition = targetPos;

            if((CurrentPosition as NodeView).WarpAnimator != null)
            {
                (CurrentPosition as NodeView).WarpAnimator.SetBool("isOpen",false);
            }
            else
            {
                Debug.LogWarning("Could not find WarpAnimator on last node");
            }
            
            Controller.Hide();
            MyTransform.GetChild(0).gameObject.SetActive(false);
            // The move is forced with the rule override on.
            Controller.GoTo(CurrentPosition.WarpNode, true);
            undergroundRoutine = null;

            qTransportActive = this.gameObject.AddComponent<AudioSource>();
            qTransportActive.loop = true;
            qTransportActive.clip = runtimeModel.ActiveQTransport;
            qTransportActive.outputAudioMixerGroup = SFXManager.SFXGroup;
            qTransportActive.spatialBlend = 0;
            qTransportActive.Play();
        }

        /// <summary>
        /// Stops and removes the transit sound, which the sink routine must have created, then
        /// raises the visual. Each frame it lerps from the current position with a growing factor,
        /// so the approach speeds up, and it snaps to the target at the end. With UndergroundOffset
        /// (0,-2,0), the sink goes to -2 and the rise adds +2.
        /// </summary>
        private IEnumerator moveVisualFromUnderground(float duration, Vector3 offset)
        {
            qTransportActive.Stop();
            Destroy(qTransportActive);
            Helpers.AudioObject.Play(SFXManager.SFXGroup,runtimeModel.ExitQTransport);
            float lerper = 0;
            Transform visual = this.transform.GetChild(0).transform;
            Vector3 targetPos = visual.localPosition + offset;
            for(float i = 0; i < duration; i+=Time.deltaTime)
            {
                lerper = Mathf.InverseLerp(0, duration, i);
                visual.localPosition = Vector3.Lerp(visual.localPosition, targetPos, lerper);
                yield return null;
            }
            visual.localPosition = targetPos;
            MyTransform.gameObject.GetComponent<Collider>().enabled = true;
            undergroundRoutine = null;
        }

        /**
        * Directly place this Actors to its start position
        */
        public void SetToStart()
        {
            // Puts the transform on StartNode without moveOffset, and leaves the logical and
            // visual nodes unchanged.
            if(StartNode != null)
            {
                this.transform.position = StartNode.transform.position;        
            }
        }

        /// <summary>
        /// Hook for subclasses; it does nothing here.
        /// </summary>
        public virtual void UseTerminalMe()
        {

        }

        /// <summary>
        /// Immediate warp to targetNode. It hides the actor, relocates it through the controller
        /// and shows the visual and collider again in the same frame; the controller unhides it one
        /// frame later.
        /// </summary>
        private IEnumerator WarpMeRoutine(float warpDuration, NodeView targetNode)
        {
            //Start Warp
            Controller.Hide();
            isWarping = true;

            //Hide
            MyTransform.GetChild(0).gameObject.SetActive(false);
            MyTransform.gameObject.GetComponent<Collider>().enabled = false;
            
            //Jump
            Controller.GoTo(targetNode, true);

            //Unhide
            MyTransform.GetChild(0).gameObject.SetActive(true);
            MyTransform.gameObject.GetComponent<Collider>().enabled = true;
            yield return null;

            Controller.Unhide();
            isWarping = false;
        }

        /**
        * Replace material with hologram material
        */
        public virtual void CamouflageMe()
        {
            // Hides the real renderers and shows a hologram that is created once at the actor's
            // pose and parented to it. The actor is hidden from machines only; Move ends
            // camouflage.
            DisableMeshes();
            if(myHologram == null)
            {
                myHologram = Instantiate(runtimeModel.ReplacementHologram, transform.position, transform.rotation);
                myHologram.transform.SetParent(this.transform);
            }
            myHologram.SetActive(true);
            isCamouflaged = true;
            Controller.HideFromMachine();
        }

        /**
        * Turn off hologram material
        */
        public virtual void UnCamouflageMe()
        {
            EnableMeshes();
            if(myHologram != null)
            {
                myHologram.SetActive(false);           
            }
            isCamouflaged = false;
            Controller.UnhideFromMachine();
        }

        /**
        * Check if this here is in range of ref thing
        */
        public bool IsInRange(Vector3 refPos ,float maxRange)
        {
            // maxRange is treated as a diameter: maxRange 10 gives a radius of 5, so positions up
            // to 5 units away, a squared distance up to 25, count as in range.
            var res = false;

            float sphereRadius = maxRange/2f;
            // Using sqrMagnitude for performance reasons
            float dist = (this.transform.position - refPos).sqrMagnitude; 
            // sqrRadius must be adjusted to our world as well!
            if (dist <= sphereRadius*sphereRadius) 
            {
                res = true;
            }
            return res;
        }

        /**
        * Lure this Actor with given transform
        */
        public void Distract(Transform attraction, float duration)
        {
            // This overload does not require a mark, only that distraction is allowed and the
            // attraction exists. It stops walking, shows the canvas if visible, and turns the
            // actor toward the attraction over 0.5 seconds; Update times the stun.
            if(!CanBeDistracted || attraction == null) return;

            if(MyAnimator != null && MyAnimator.ContainsParam("Walking"))
            {
                MyAnimator.SetBool("Walking", false);
            }

            if(isVisible)EffectCanvas.SetActive(true);
            isDistracted = true;
            StartCoroutine(DistractRoutine(attraction.position, duration, 0.5f));
        }

        /**
        * Lure this Actor with given position
        */
        public void Distract(Vector3 attraction, float duration)
        {
            // Unlike the Transform overload, this one requires the actor to be marked.
            if(!IsMarked || !CanBeDistracted) return;

            if(MyAnimator != null && MyAnimator.ContainsParam("Walking"))
            {
                MyAnimator.SetBool("Walking", false);
            }

            if(isVisible)EffectCanvas.SetActive(true);
            isDistracted = true;
            StartCoroutine(DistractRoutine(attraction, duration, 0.5f));
        }

        private IEnumerator DistractRoutine(Vector3 attraction, float duration, float transitionTime)
        {
            // The target is flattened to the actor's height, so the turn is a pure yaw.
            attraction.y = myTransform.position.y;
            // Taken before turning, so Undistract can restore the heading the actor had.
            savedRotation = myTransform.rotation;
            float lerper = 0;
            Quaternion targetRot = Quaternion.LookRotation(attraction - myTransform.position);
            Quaternion currentRot = MyTransform.rotation;
            for(float i = 0; i < transitionTime; i+=Time.deltaTime)
            {
                lerper = Mathf.InverseLerp(0, transitionTime, i);
                MyTransform.rotation = Quaternion.Lerp(currentRot, targetRot, lerper);
                yield return null;
            }
            MyTransform.rotation = targetRot;
        }

        public void Undistract(float transitionTime)
        {
            StartCoroutine(UndistractRoutine(transitionTime));
        }

        /// <summary>
        /// Hides the canvas, turns back to the saved rotation over transitionTime, and only then
        /// clears isDistracted.
        /// </summary>
        private IEnumerator UndistractRoutine(float transitionTime)
        {
            EffectCanvas.SetActive(false);           
            float lerper = 0;
            Quaternion targetRot = savedRotation;
            Quaternion currentRot = MyTransform.rotation;
            for(float i = 0; i < transitionTime; i+=Time.deltaTime)
            {
                lerper = Mathf.InverseLerp(0, transitionTime, i);
                MyTransform.rotation = Quaternion.Lerp(currentRot, targetRot, lerper);
                yield return null;
            }
            MyTransform.rotation = targetRot;
            if(isDistracted)
            {
                isDistracted = false;
            }
        }
        
        public virtual void OnDestroy()
        {
            // Unregisters from ActorManager and stops movement. The pause event is static and
            // would keep calling this view after it is destroyed, so it is unsubscribed here.
            ActorManager.Instance.UnregisterActor(this);
            if(moveRoutine != null)
            {
                StopCoroutine(moveRoutine);
                moveRoutine = null;
            }

            GameView.OnTogglePause -= onTogglePause;
        }

        /// <summary>
        /// Only stops the walking animation here; subclasses add their response to the detected
        /// collider.
        /// </summary>
        public virtual void DetectActor(Collider col){
            if(MyAnimator != null && MyAnimator.ContainsParam("Walking"))
            {
                MyAnimator.SetBool("Walking", false);
            }
        }
    }
}
