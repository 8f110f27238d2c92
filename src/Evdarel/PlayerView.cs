/*
 * Drives the player character through a level of nodes: it turns swipes, taps and mouse clicks
 * into moves between nodes, selects abilities and applies them to the player or to marked actors,
 * and handles pickups, checkpoints, resets and the grappling-hook pull. Awake subscribes the view
 * to static swipe, tap, settings and game-state events, and OnDestroy removes them again. An
 * ability chosen while the player is moving goes into a stash that TriggerNodeReached fires on
 * arrival. With multimove on, a swipe made mid-move is queued and replayed from the next node.
 * Selecting an ability marks targets and shows a range, and a successful use clears both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Evdarel.CameraManagement;
using CydaNix;
using CydaNix.Analytics;
using Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utils;
using Helpers = Utils.Helpers;

namespace Evdarel
{
    /// <summary>
    /// Input, abilities and progress hooks for the player, layered on the actor view, whose
    /// Controller.GoTo performs the actual node moves.
    /// </summary>
    public class PlayerView : ActorView<PlayerModel, PlayerController<PlayerModel>>
    {
        /// <summary>
        /// The ability currently chosen for targeting, or null when none is. It is cleared by
        /// unselectAbility after a successful dropping use, on a swipe that moves the player, or on
        /// a reset.
        /// </summary>
        private AbilityModel selectedAbility;
        /// <summary>
        /// Screen-projected directions from the current node to each neighbour. It is rebuilt on
        /// every swipe and matched against the swipe vector.
        /// </summary>
        private Dictionary<INode, Vector3> possibleDirs;

        /// <summary>
        /// Seconds after an ability use during which CoolingDown reports true.
        /// </summary>
        private float coolDownTime=1;
        public NodeView InitalNode;

        /// <summary>
        /// Virtual camera recorded through SetLastCamera. It stays null until one is set and
        /// becomes null again after a hard reset, and GetLastCamera then falls back to the initial
        /// camera.
        /// </summary>
        private GameObject lastVirtualCam;
        public AbilityModel SelectedAbility
        {
            get { return selectedAbility; }
        }

        public GameObject LastVirtualCam => lastVirtualCam;

        /// <summary>
        /// Every collectable picked up since the last hard reset; wordCollected searches it for
        /// secret text positions.
        /// </summary>
        private List<CollectableModel> Collected;
        public RangeVisualizer RangeViz { get; set; }
        /// <summary>
        /// UI container whose children ClearAbilities destroys.
        /// </summary>
        private RectTransform AbilityList;
        private SphereCollider mySneakTrigger;
        private Rigidbody myRigidbody;

        public NodeMovementVisualizer myVisualizer;

        /// <summary>
        /// Created empty in Awake and cleared on every reset.
        /// </summary>
        [HideInInspector]
        public List<NodeView> NodesSinceLastCheckpoint;

        /// <summary>
        /// Time of the last ability use, stamped by UseAbility on every call.
        /// </summary>
        private float lastAbilityUsed = 0;
        private bool coolingDown = false;
        /// <summary>
        /// True only while the last ability use is less than coolDownTime seconds old. With the
        /// default of 1, a use at 10.0 s reads true at 10.5 s and false from 11.0 s on.
        /// </summary>
        public bool CoolingDown => coolingDown && Time.time < lastAbilityUsed + coolDownTime;

        /// <summary>
        /// Maps each ability to its UI image; ClearAbilities empties it together with the ability
        /// list children.
        /// </summary>
        private Dictionary<AbilityModel, Image> availableAbilities;
        public Dictionary<AbilityModel, Image> AvailableAbilities => availableAbilities;

        /// <summary>
        /// Static hook raised with the secret text whenever a secret collectable is picked up;
        /// every player view shares it.
        /// </summary>
        public static Action<SecretTextModel> OnSecretCollect;

        /// <summary>
        /// Raised after a swipe is handled, and whenever a tap or a mid-move swipe changes the
        /// queued direction.
        /// </summary>
        public Action OnSwiped;

        /// <summary>
        /// Set by CheckpointPassed and cleared only by a hard reset.
        /// </summary>
        private bool passedCheckpoint;

        public bool PassedCheckpoint => passedCheckpoint;

        /// <summary>
        /// Set through SetDetected; GameStart clears it.
        /// </summary>
        private bool detected;
        public bool Detected => detected;

        /// <summary>
        /// While true, swipes and taps are ignored. SetSwipePause writes the opposite of its
        /// argument, so passing true lets input through.
        /// </summary>
        private bool tempSwipePause = false;

        /// <summary>
        /// The actor hacked most recently, kept so the next hack can release it first.
        /// </summary>
        private IActor lastHackedEnemy;

        /// <summary>
        /// Particle system inside the instantiated holographer effect, played on camouflage.
        /// </summary>
        private ParticleSystem myHolographerPFX;

        public void SetDetected(bool d)
        {
            detected = d;
        }

        public void CheckpointPassed()
        {
            passedCheckpoint = true;
        }

        /// <summary>
        /// Time of the last accepted tap or swipe.
        /// </summary>
        private float lastInput;

        public bool HasAbility(AbilityModel am)
        {
            // Ownership is checked by ability name in the saved progress, not by object identity.
            if (PlayerProgress.CurrentProgress.Abilities.Contains(am.AbilityName))
            {
                return true;
            }

            return false;
        }

        public bool HasAbility(AbilityModel.AbilityTypeEnum atype)
        {
            // FindObjectsOfTypeAll returns every loaded AbilityModel, including assets that are
            // not placed in a scene. The first model with the requested type wins, and its name is
            // then checked against progress. If no such model is loaded, the result is false.
            List<AbilityModel> list = (Resources.FindObjectsOfTypeAll(typeof(AbilityModel)) as AbilityModel[]).ToList();
            AbilityModel am = list.Find(a => a.MyAbility.Equals(atype));
            if (am != null)
            {
                return HasAbility(am);
            }

            return false;
        }

        public bool HasAbility(string abilityName)
        {
            if (PlayerProgress.CurrentProgress.Abilities.Contains(abilityName))
            {
                return true;
            }

            return false;
        }

        public void CollectAbility(AbilityModel am, bool showScreen = false)
        {
            GameView.Instance.CollectAbility(am, showScreen);
        }

        /// <summary>
        /// Plays the pickup animation and records the item, then lets the base class handle the
        /// pickup before any follow-up that depends on the item's type.
        /// </summary>
        public override void Collect(CollectableModel collectingItem)
        {
	        if (MyAnimator != null)
	        {
				    MyAnimator.SetTrigger("Pickup");
	        }
	        
	        Collected.Add(collectingItem);
            base.Collect(collectingItem);
            // Ability pickups are granted with the reveal screen shown.
            if (collectingItem.CollectableType.Equals(CollectableModel.CollectableTypeEnum.ABILITY))
            {
                CollectAbility(collectingItem.AbilityToCollect, true);
            }

            // Secret pickups send an analytics event, count the secret's position in level
            // statistics and raise OnSecretCollect.
            if (collectingItem.CollectableType == CollectableModel.CollectableTypeEnum.SECRET_INFO)
            {
                AnalyticsCommon.GUAEventHit(AnalyticsCommon.EvCategory.LevelInteraction,
                    AnalyticsCommon.EvAction.Secret, collectingItem.SecreteText.SecretTitle, -1);
                LevelStatisticsManager.Instance.AddFoundSecret(collectingItem.SecreteTextPosition);
                ShowDecodedSecretText(collectingItem);
            }
        }

        public void RemoveAbility(AbilityModel am)
        {
            PlayerProgress.RemoveAbility(am);
        }
        
        /// <summary>
        /// Returns every animator parameter the player uses to its idle value, so a reset or
        /// respawn starts from a neutral pose.
        /// </summary>
        public void ResetAnimator()
        {
	        MyAnimator.SetBool("Hiding", false);
			MyAnimator.SetFloat("PlanarVelocity", 0.0f);
			MyAnimator.SetFloat("VerticalVelocity", 0.0f);
			MyAnimator.SetBool("Climbing", false);
			MyAnimator.SetInteger("PlanarClimbDir", 0);
			MyAnimator.SetBool("Jump", false);
			MyAnimator.SetInteger("VerticalClimbDir", 0);
			MyAnimator.SetBool("Sneaking", false);
			MyAnimator.SetBool("GiveUp", false);
			MyAnimator.SetBool("UseAbility", false);
			MyAnimator.SetBool("Walking", false);
			MyAnimator.SetBool("LeapOfFaith", false);
			MyAnimator.SetBool("GrapplingPulling", false);
			MyAnimator.SetBool("GrapplingReady", false);
        }

        /// <summary>
        /// Ability chosen while the player was moving, which TriggerNodeReached applies on arrival.
        /// As a struct it is never null; a fresh stash has Used false and Ability null until it is
        /// filled.
        /// </summary>
        private AbilityModelStash abilityStash;

        /// <summary>
        /// Read from preferences with a default of 1. When it is above zero, a swipe made while
        /// moving is queued for the next node instead of being dropped.
        /// </summary>
        private int multimove;

        /// <summary>
        /// Makes Ability the selected one, marks the targets it can reach and shows its range. It
        /// returns false only when a grappling hook has no hook point on the current node or a warp
        /// has no warp node; every other case returns true.
        /// </summary>
        public bool SelectAbility(AbilityModel Ability)
        {
            bool abilityUsed = true;
            selectedAbility = Ability;
            RangeDetector.RangeVizTypeEnum vizType = RangeDetector.RangeVizTypeEnum.USE;

            switch (Ability.MyAbility)
            {
                case AbilityModel.AbilityTypeEnum.HACK:
                {
                    vizType = RangeDetector.RangeVizTypeEnum.HACK;
                    // Each hackable actor within AbilityRange of the player is marked. A range of
                    // -1 means no limit, so every hackable actor is marked.
                    foreach (IActor enemy in ActorManager.Instance.Actors)
                    {
                        if (enemy.CanBeHacked)
                        {
                            if (Ability.AbilityRange != -1)
                            {
                                if (enemy.IsInRange(MyTransform.position, Ability.AbilityRange))
                                {
                                    enemy.ShowMarker(Ability.AbilityColor);
                                }
                            }
                            else
                            {
                                enemy.ShowMarker(Ability.AbilityColor);
                            }
                        }
                    }

                    break;
                }
                case AbilityModel.AbilityTypeEnum.GRAPPLINGHOOK:
                {
                    vizType = RangeDetector.RangeVizTypeEnum.HOOK;
                    // Hook targets are listed on a component of the current node. Without that
                    // component there is nothing to aim at, so the fail sound plays and the
                    // selection reports failure.
                    var grapplingEffect = Controller.CurrentPosition.MyTransform.gameObject.GetComponent<GrapplingCameraChangeNodeEffect>();
                    if (grapplingEffect != null)
                    {
                        foreach (var grapplingNode in grapplingEffect.GrapplingNodesToHighlight)
                        {
                            grapplingNode.ShowMarker(Ability.AbilityColor);
                        }
                    }
                    else
                    {
                        Helpers.AudioObject.Play(SFXManager.SFXGroup, Ability.ActivateAbilityFail);
                        abilityUsed = false;
                    }
                    break;
                }
                case AbilityModel.AbilityTypeEnum.TERMINAL_ACCESS:
                {
                    vizType = RangeDetector.RangeVizTypeEnum.USE;
                    foreach (IActor term in ActorManager.Instance.Actors)
                    {
                        if (term.CanBeUsed)
                        {
                            if (Ability.AbilityRange != -1)
                            {
                                if (term.IsInRange(MyTransform.position, Ability.AbilityRange))
                                {
                                    term.ShowMarker(Ability.AbilityColor);
                                }
                            }
                            else
                            {
                                term.ShowMarker(Ability.AbilityColor);
                            }
                        }
                    }

                    break;
                }
                case AbilityModel.AbilityTypeEnum.WARP:
                {

                    // Warp only checks whether the current node has a warp target; nothing is
                    // marked.
                    if (CurrentPosition.WarpNode == null)
                    {
                        abilityUsed = false;
                    }
                    break;
                }
                case AbilityModel.AbilityTypeEnum.DISTRACT:
                {
                    vizType = RangeDetector.RangeVizTypeEnum.DISTRACT;
                    break;
                }
            }

            // An ability aimed at the player applies at once while standing still. While moving,
            // it goes into the stash and fires at the next node.
            if (Ability.IsPlayerAbility)
            {
                if (IsMoving)
                {
                    abilityStash = new AbilityModelStash();
                    abilityStash.Ability = Ability;
                    abilityStash.Target = GameView.Instance.Player;
                    abilityStash.DropIt = true;
                }
                else
                {
                    UseAbility(GameView.Instance.Player, Ability);
                }
            }

            // A range of -1 means unlimited, so no range ring is shown.
            if (Ability.AbilityRange != -1)
            {
                RangeViz.SetColor(Ability.AbilityColor);
                RangeViz.ShowRange(Ability.AbilityRange, vizType);
            }

            // The current node gets to react to the selection through its own effects.
            CurrentPosition.CheckNodeEffect(this);
            CurrentPosition.DoAbilityEffects(this);
            return abilityUsed;
        }

        public void SetLastCamera(GameObject cam)
        {
            lastVirtualCam = cam;
        }

        /// <summary>
        /// Wordcheck, dont touch
        /// </summary>
        private bool wordCollected(SecretTextModel secret, int position)
        {
            // True only if some collected item carries this exact secret at the same position.
            // With nothing collected, the result is false.
            bool collected = false;
            if (Collected != null && Collected.Count > 0)
            {
                CollectableModel collectable = Collected.Find(c =>
                    c.SecreteText != null && c.SecreteText.Equals(secret) && c.SecreteTextPosition == position);

                if (collectable != null)
                {
                    collected = true;
                }
            }
            else
            {
                collected = false;
            }
            
            return collected;
        }

        /// <summary>
        /// Forwards the secret to OnSecretCollect listeners, if there are any.
        /// </summary>
        private void ShowDecodedSecretText(CollectableModel collectingItem)
        {
            if (OnSecretCollect != null)
            {
                OnSecretCollect(collectingItem.SecreteText);
            }
            
        }

        /// <summary>
        /// Falls back to the camera manager's initial camera while no camera has been recorded.
        /// </summary>
        public GameObject GetLastCamera()
        {
            if (lastVirtualCam == null)
            {
                return CameraManager.Instance.InitalCamera;
            }

            return lastVirtualCam;
        }

        public override void RunMe()
        {
            base.RunMe();
        }

        public override void UnRunMe()
        {
            base.UnRunMe();
        }

        /// <summary>
        /// A tap cancels a queued swipe direction and stops running.
        /// </summary>
        private void OnTap(Vector2 e)
        {

            if (!isInGameState() || tempSwipePause || !allowInput)
            {
                Debug.Log("SWIPE NOT ALLOWED");
                return;
            }

            lastInput = Time.time;

            // A direction can only be queued while multimove is on, so only then is there
            // something to cancel.
            if (storedSwipeDir != Vector2.zero && multimove>0)
            {
                storedSwipeDir = Vector2.zero;
                nextNode = null;
                if (OnSwiped != null)
                {
                    OnSwiped();
                }
            }

            if (IsRunning)
            {
                UnRunMe();
            }
        }

        /// <summary>
        /// Swipe vector queued during a move, with Vector2.zero meaning nothing is queued.
        /// TriggerNodeReached replays it once the next node is reached.
        /// </summary>
        private Vector2 storedSwipeDir;

        /// <summary>
        /// Passing true lets input through and false blocks it. GameStart and the end of a hook
        /// pull pass true; firing a hook passes false, so swipes are ignored during the pull.
        /// </summary>
        public void SetSwipePause(bool allow)
        {
	        tempSwipePause = !allow;
        }

        /// <summary>
        /// Picks the neighbour whose projected screen direction best matches the swipe vector e and
        /// sends the player there, clearing any selected ability. While the player is moving, the
        /// swipe may instead be queued or used to stop.
        /// </summary>
        private void OnSwipe(Vector2 e)
        {
            if (!isInGameState() || tempSwipePause || !allowInput)
            {
                Debug.Log("SWIPE NOT ALLOWED");
                return;
            }

            // Any accepted swipe cancels the hook-ready pose.
            if (MyAnimator.GetBool("GrapplingReady"))
            {
                MyAnimator.SetBool("GrapplingReady", false);
            }

            possibleDirs.Clear();
            // The dictionary is replaced with directions rebuilt from the current node on every
            // swipe.
            possibleDirs = Controller.CurrentPosition.GetProjectedNodeDirections();
            INode node = getNearestConnection(possibleDirs, e);



            // Mid-move, with multimove on, the swipe is stored together with the node it resolves
            // to, so the move continues from the next node.
            if (!NodeReached)
            {
                if (multimove > 0)
                {
                    storedSwipeDir = e;
                    nextNode = getNearestConnection(possibleDirs, storedSwipeDir);
                    if (OnSwiped != null)
                    {
                        OnSwiped();
                    }

                }
                //have to double tap to stop
                if (node != LastNode)
                {
                    // Return to not reset/stop actions when pressing at node already reached
                    return;
                }

                // Reaching this point means the swipe pointed at LastNode. The current move ends:
                // the queue is cleared, running stops and the movement and rotation routines are
                // halted. The code then goes on to send the player toward that node.
                storedSwipeDir = Vector2.zero;

                // Stops any movement/rotation after 2x tap
                if (IsRunning)
                {
                    UnRunMe();
                }

                if (moveRoutine != null)
                {
                    StopCoroutine(moveRoutine);
                    moveRoutine = null;
                }

                if (rotationRoutine != null)
                {
                    StopCoroutine(rotationRoutine);
                    rotationRoutine = null;
                }
            }

            // A null node means no neighbour matched the swipe, so only the walking animation is
            // stopped.
            if (node != null)
            {
                // Hide range viz immediately when player changes direction, otherwise it will hide then show during player movment
                if (selectedAbility != null)
                {
                    RangeViz.HideRange(selectedAbility.AbilityRange);
                }
                else
                {
                    RangeViz.HideRangeImmediately();
                }

                // Moving away undoes the current node's ability effects and hides every target
                // marker, so a selection does not outlive the move.
                Controller.GoTo(node, false);
                unselectAbility();
                CurrentPosition.UndoAbilityEffects(this);
                ActorManager.Instance.HideAllMarkers();
            }
            else
            {
                if (MyAnimator != null && MyAnimator.ContainsParam("Walking"))
                {
                    MyAnimator.SetBool("Walking", false);
                }
            }

            // A warp lift on the current node opens only if the player owns the WARP ability, and
            // closes otherwise.
            NodeView cpAsNodeView = CurrentPosition as NodeView;
            // Warp lift
            if (CurrentPosition.WarpNode != null && cpAsNodeView.WarpAnimator != null)
            {
                if (HasAbility(AbilityModel.AbilityTypeEnum.WARP))
                {
                    cpAsNodeView.WarpAnimator.SetBool("isOpen", true);
                }
                else
                {
                    cpAsNodeView.WarpAnimator.SetBool("isOpen", false);
                }
            }

            if (OnSwiped != null)
            {
                OnSwiped();
            }

            lastInput = Time.time;
        }


        /// <summary>
        /// Plays the ability's end sound, when it has one, before clearing the selection.
        /// </summary>
        private void unselectAbility()
        {
            if (selectedAbility != null && selectedAbility.EndAbility != null)
            {
                Helpers.AudioObject.Play(SFXManager.SFXGroup, selectedAbility.EndAbility);
            }
            selectedAbility = null;
        }

        /// <summary>
        /// Fires only at marked targets. It spawns the GrapplingHook prefab from Resources at the
        /// player, facing the target using the player's up axis, and hands the hook this view as
        /// its owner.
        /// </summary>
        public void ShootHookAt(IActor target)
        {
            if (!target.IsMarked)
            {
                return;
            }
            

            var hookObj = (GameObject) Resources.Load("GrapplingHook", typeof(GameObject));
            var rot = Quaternion.LookRotation(target.MyTransform.position - MyTransform.position, transform.up);
            var hook = Instantiate(hookObj, transform.position, rot);
            hook.GetComponent<GrapplingHook>().SetOwner(this);
        }

        /// <summary>
        /// Hides the range, undoes the node's ability effects and starts the pull coroutine toward
        /// hookNode.
        /// </summary>
        public void PullToHook(GrapplingNode hookNode, GrapplingHook hook)
        {
            // Hide range viz immediately when player changes direction, otherwise it will hide then show during player movment
            if (selectedAbility != null)
            {
                RangeViz.HideRange(selectedAbility.AbilityRange);
            }
            else
            {
                RangeViz.HideRangeImmediately();
            }
            CurrentPosition.UndoAbilityEffects(this);
            StartCoroutine(PullToHookRoutine(hookNode, hook));
        }

        public bool HookShot;
        public Transform GrapplingHookLocator;

        /// <summary>
        /// Flies the player in a straight line to hookNode, then lands on the hook node's landing
        /// node and allows swipes again.
        /// </summary>
        IEnumerator PullToHookRoutine(GrapplingNode hookNode, GrapplingHook hook)
        {
            if (MyAnimator != null)
            {
                MyAnimator.SetBool("Walking", false);
            }

            // These are squared distances, so the 0.2 stop threshold is about 0.45 units and the
            // 0.3 threshold below is about 0.55 units.
            var distance = (hookNode.MyTransform.position - transform.position).sqrMagnitude;
            var dir = (hookNode.MyTransform.position - transform.position).normalized;
            var heightOffset = Vector3.zero;
            // Faces the flight direction, then tilts 90 degrees about the x axis.
            var rot = Quaternion.LookRotation(dir, transform.transform.up) *
                      Quaternion.Euler(90, 0, 0);
            transform.rotation = rot;
            var fullDist = (hookNode.MyTransform.position - transform.position).sqrMagnitude;
            float flyTime = 0;
            while (distance > .2f)
            {
                // delta runs from 0 to 1 over AverageFlyTime and is clamped there, and the easing
                // curve turns it into the speed factor. For example, with AverageFlyTime 0.5 and
                // 0.25 s flown, delta is 0.5. The body moves with MovePosition once per fixed
                // step, matching the WaitForFixedUpdate yield.
                var delta = Mathf.InverseLerp(0, runtimeModel.AverageFlyTime, flyTime);
                var eval = runtimeModel.GrapplingHookPullToEasing.Evaluate(delta);
                bool harpoonactive = MyAnimator.GetBool("GrapplingPulling");
                myRigidbody.MovePosition(myRigidbody.position + dir * runtimeModel.GrapplingHookPullToSpeed * eval * Time.deltaTime);
                distance = (hookNode.MyTransform.position - transform.position).sqrMagnitude;
                // Close to the end, once the squared distance drops under 0.3, the pulling
                // animation is switched off before arrival.
                if (distance < .3f)
                {
                    if (harpoonactive)
                    {
                        harpoonactive = false;
                        MyAnimator.SetBool("GrapplingPulling", false);
                    }
                }

                flyTime = flyTime + Time.deltaTime;
                yield return new WaitForFixedUpdate();
            }

            // The move to the landing node is direct, and all of its effects then run. Only after
            // that are swipes allowed again and the hook destroyed.
            Controller.GoTo(hookNode.LandingNode, true);
            hookNode.LandingNode.DoAllEffects(this);
            SetSwipePause(true);
            Destroy(hook.gameObject);
        }

        /// <summary>
        /// Returns every collider along the ray from the mouse position through the main camera, up
        /// to RayCastLength and filtered by RayCastMask.
        /// </summary>
        private RaycastHit[] getHits()
        {
            Vector3 mpos = Input.mousePosition;
            Ray ray = Camera.main.ScreenPointToRay(mpos);
            return Physics.RaycastAll(ray.origin, ray.direction, runtimeModel.RayCastLength, runtimeModel.RayCastMask);
        }


        /// <summary>
        /// Returns the single nearest hit for the same ray. When nothing is hit, the result stays
        /// default and has no collider.
        /// </summary>
        private RaycastHit getHit()
        {
            RaycastHit hit;
            Vector3 mpos = Input.mousePosition;
            Ray ray = Camera.main.ScreenPointToRay(mpos);
            Physics.Raycast(ray.origin, ray.direction, out hit, runtimeModel.RayCastLength, runtimeModel.RayCastMask);
            return hit;
        }

        /// <summary>
        /// Returns the node of the first hit, in array order, that has one, or null if none does.
        /// RaycastAll does not sort its hits by distance.
        /// </summary>
        private INode getNode(RaycastHit[] hits)
        {
	        INode node = null;
			List<RaycastHit> nodeHits = hits.ToList().Where(h => h.collider.GetComponent<INode>() != null).ToList();
			if (nodeHits.Count > 0)
			{
				node = nodeHits.FirstOrDefault().collider.GetComponent<INode>();
			}
			return node;
        }


        /// <summary>
        /// Returns the node on the hit collider's object, or null when nothing was hit.
        /// </summary>
        private INode getNode(RaycastHit hit)
        {
	        INode node = null;
	        if (hit.collider != null && hit.collider.gameObject.GetComponent<INode>() != null)
	        {
		        node = hit.collider.gameObject.GetComponent<INode>();
	        }

	        return node;
        }

        int multimoveOrigValue = -1;

        /// <summary>
        /// Applies am to targetActor and returns whether it took effect. The cooldown timer
        /// restarts on every call, whether or not the use succeeds. When dropAbility is set and the
        /// use succeeds, the selection, range, node effects and markers are all cleared.
        /// </summary>
        public bool UseAbility(IActor targetActor, AbilityModel am, bool dropAbility=true)
        {
            bool useSucceeded = true;

            switch (am.MyAbility)
            {
                case AbilityModel.AbilityTypeEnum.HACK:
                {
                    // Only a marked, hackable target can be hacked. The actor hacked before is
                    // released first, so this view keeps one hack active at a time.
                    if (targetActor.CanBeHacked && targetActor.IsMarked)
                    {
	                    if (lastHackedEnemy != null)
	                    {
		                    if (lastHackedEnemy.IsHacked)
		                    {
			                    lastHackedEnemy.UnhackMe();
		                    }
	                    }
						
	                    lastHackedEnemy = targetActor;

                        targetActor.HackMe();
                    }
                    else
                    {
                        useSucceeded = false;
                    }

                    break;
                }
                case AbilityModel.AbilityTypeEnum.RUN:
                {
                    targetActor.RunMe();
                    break;
                }
                case AbilityModel.AbilityTypeEnum.GRAPPLINGHOOK:
                {
                    // The hook needs a marked target. Swipes stay paused until the pull coroutine
                    // lands.
                    if (targetActor.IsMarked)
                    {
                        ShootHookAt(targetActor);
                        HookShot = true;
						SetSwipePause(false);
                    }
                    else
                    {
	                    useSucceeded = false;
	                    Helpers.AudioObject.Play(SFXManager.SFXGroup, am.ActivateAbilityFail);
                    }
                    
                    break;
                }
                case AbilityModel.AbilityTypeEnum.WARP:
                {

                    // Warp depends on the target's current node having a warp node; without one,
                    // the fail sound plays.
                    if (targetActor.CurrentPosition.WarpNode == null)
                    {
                        Helpers.AudioObject.Play(SFXManager.SFXGroup, am.ActivateAbilityFail);
                        useSucceeded = false;
                        break;
                    }

                    targetActor.WarpMe();

                    break;
                }
                case AbilityModel.AbilityTypeEnum.CAMOUFLAGE:
                {
                    targetActor.CamouflageMe();

                    break;
                }
                case AbilityModel.AbilityTypeEnum.DISTRACT:
                {
                    if (targetActor.IsMarked)
                    {
                        // The distraction point mirrors the player across the target: a player at
                        // (0,0,0) and a target at (2,0,0) give (4,0,0).
                        Vector3 target = targetActor.MyTransform.position + (targetActor.MyTransform.position - MyTransform.position);
                        targetActor.Distract(target, (targetActor).TimeBeingStunned);
                    }

                    break;
                }
                case AbilityModel.AbilityTypeEnum.TERMINAL_ACCESS:
                {
                    if (targetActor.IsMarked)
                    {
                        targetActor.UseTerminalMe();
                    }
                    else
                    {
	                    useSucceeded = false;
	                    Helpers.AudioObject.Play(SFXManager.SFXGroup, am.ActivateAbilityFail);
                    }

                    break;
                }
                default:
                {
                    break;
                }
            }

            lastAbilityUsed = Time.time;
            coolingDown = true;

            // The success sound comes from the selected ability, so a use with nothing selected
            // stays silent.
            if (useSucceeded && selectedAbility != null && selectedAbility.ActivateAbilitySuccesfull != null)
            {
                Helpers.AudioObject.Play(SFXManager.SFXGroup, selectedAbility.ActivateAbilitySuccesfull);
            }

            if (dropAbility && useSucceeded)
            {
                if (RangeViz != null && selectedAbility != null)
                {
                    RangeViz.HideRange(selectedAbility.AbilityRange);
                }
	            CurrentPosition.UndoAbilityEffects(this);
	            ActorManager.Instance.HideAllMarkers();
                unselectAbility();
            }

            return useSucceeded;
        }

        /// <summary>
        /// Destroy only takes effect at the end of the frame, so childCount stays stable while this
        /// loop walks the children.
        /// </summary>
        public void ClearAbilities()
        {
            for (int i = 0; i < AbilityList.childCount; i++)
            {
                Destroy(AbilityList.GetChild(i).transform.gameObject);
            }

	        if (availableAbilities != null)
	        {
		        availableAbilities.Clear();
	        }
        }

        /// <summary>
        /// Base setup runs first. The start node is then flagged as the first checkpoint,
        /// preferences and components are read, the original pose is stored, and the static input,
        /// settings and game-state events are subscribed; OnDestroy removes those subscriptions.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            CheckPointNodeEffect cp = StartNode.GetComponent<CheckPointNodeEffect>();
	        if (cp != null)
	        {
		        cp.SetFirst();
	        }

	        multimove = BFPlayerPrefs.GetInt("multimove", 1);

            myRigidbody = GetComponent<Rigidbody>();
            myVisualizer = GetComponent<NodeMovementVisualizer>();
            NodesSinceLastCheckpoint = new List<NodeView>();
            possibleDirs = new Dictionary<INode, Vector3>();
            if (StartNode != null)
            {
                origPos = StartNode.myTransform.position;
                origRot = StartNode.myTransform.rotation;
            }

            GameView.Instance.RegisterPlayer(this);
            SwipeDetection.OnSwipe += OnSwipe;
            SwipeDetection.OnTap += OnTap;
            UIMethods.OnSettingsChanged += onSettingsChanged;

            // InitalNode keeps the level's first start node, so a hard reset can put StartNode
            // back to it.
            InitalNode = StartNode;

            RangeViz = GetComponent<RangeVisualizer>();
            Collected = new List<CollectableModel>();

            GameController.OnGameStateChanged += onGameStateChanged;

            // Only build indices 1 to 6 are saved as the reached level.
            int lvlIndex = SceneManager.GetActiveScene().buildIndex;
            if (lvlIndex > 0 && lvlIndex < 7)
            {
	            PlayerProgress.SaveLevelReached(SceneManager.GetActiveScene().buildIndex);
            }

            
            // The holographer effect is parented to the player with zero local rotation, and its
            // particle system sits on its first child.
            if (runtimeModel.HolographerPFX != null)
            {
                GameObject pfx = Instantiate(runtimeModel.HolographerPFX, transform.position, transform.rotation);
                pfx.transform.SetParent(transform);
                pfx.transform.localRotation = Quaternion.identity;
                myHolographerPFX = pfx.transform.GetChild(0).gameObject.GetComponent<ParticleSystem>();
            }

        }

        /// <summary>
        /// Picks up a changed multimove setting without a restart.
        /// </summary>
        private void onSettingsChanged()
        {
	        multimove = BFPlayerPrefs.GetInt("multimove", 1);
        }

        /// <summary>
        /// DIE_SCREEN plays the give-up pose if the animator has that parameter, and returning to
        /// GAME_SCREEN stops walking.
        /// </summary>
        private void onGameStateChanged(GameController.State e)
        {
	        switch (e)
	        {
				case GameController.State.DIE_SCREEN:
				{
					if (MyAnimator.ContainsParam("GiveUp"))
					{
						MyAnimator.SetBool("GiveUp", true);
					}

					break;
				}
		        case GameController.State.GAME_SCREEN:
		        {
			        if (MyAnimator != null)
			        {
						MyAnimator.SetBool("Walking", false);
			        }

					
			        break;
		        }
	        }
        }

        /// <summary>
        /// Stops the walking animation and reports to analytics what detected the player.
        /// </summary>
        public void LogDetection(AnalyticsCommon.EvLabel detectedBy)
        {
	        if (MyAnimator != null && MyAnimator.ContainsParam("Walking"))
	        {
		        MyAnimator.SetBool("Walking", false);
	        }
			
	        AnalyticsCommon.GUAEventHit(AnalyticsCommon.EvCategory.LevelInteraction, AnalyticsCommon.EvAction.Detected, detectedBy, -1);

        }

        /// <summary>
        /// Closes the warp lift on the node being left as the player nears the next one.
        /// </summary>
        public override void TriggerNodeAlmostReached()
        {
	        if(LastNode.WarpNode != null && (LastNode as NodeView).WarpAnimator != null)
	        {
		        (LastNode as NodeView).WarpAnimator.SetBool("isOpen", false);
	        }
	        base.TriggerNodeAlmostReached();
        }

        /// <summary>
        /// On arrival the node is discovered, any stashed ability fires, the base arrival runs, and
        /// a queued swipe is then replayed from here.
        /// </summary>
        public override void TriggerNodeReached()
        {
	        (CurrentPosition as NodeView).Discover();
	        // The node being approached is captured and nextNode is cleared before
	        // base.TriggerNodeReached runs.
	        INode lastNodeReference = null;
	        if (NextNode != null)
	        {
		        lastNodeReference = NextNode;
		        
		        nextNode = null;
	        }
	        
			
            // A stashed ability fires once, using its own drop flag; a stashed WARP is skipped
            // here.
            if (!abilityStash.Used && abilityStash.Ability != null && abilityStash.Ability.MyAbility != AbilityModel.AbilityTypeEnum.WARP)
            {
                UseAbility(abilityStash.Target, abilityStash.Ability, abilityStash.DropIt);

                abilityStash.Used = true;
                abilityStash.Ability = null;
            }

            // Walking stops unless a queued swipe is about to start the next move straight away.
            if (storedSwipeDir == Vector2.zero && MyAnimator != null && MyAnimator.ContainsParam("Walking"))
            {
                MyAnimator.SetBool("Walking", false);
            }
            
            base.TriggerNodeReached();

            // With no further target, lastNode is cleared.
            if (NextNode == null)
            {
                lastNode = null;
            }
            
            //do stored direction
            if (storedSwipeDir != Vector2.zero)
            { 
	            Camera cam = Camera.main;
	            
	            if (lastNodeReference == null)
	            {
		            lastNodeReference = nextNode;
	            }

	            // With no node to aim at, the method logs a warning and returns, leaving
	            // storedSwipeDir as it is.
	            if (lastNodeReference == null)
	            {
		            Debug.LogWarning($"No stored direction found");
		            return;
	            }
	            
	            Vector2 nodeScreenPosition = cam.WorldToScreenPoint(lastNodeReference.MyTransform.position);
	            Vector2 myScreenPosition = cam.WorldToScreenPoint(transform.position);
	            
	            Vector2 result = (nodeScreenPosition - myScreenPosition);
	            
	            // lastNode is set to the node just reached before the swipe is replayed.
	            lastNode = CurrentPosition;
	            
	            OnSwipe(result);
	            storedSwipeDir = Vector2.zero;
            }
        }


        /// <summary>
        /// Puts the player into a neutral state before the base reset. The selection, markers,
        /// camouflage, stash, animator, parent and checkpoint trail are cleared, and nodeReached is
        /// forced to true. A hard reset also forgets collected items, the recorded camera and the
        /// checkpoint flag, and restores StartNode to InitalNode.
        /// </summary>
        public override void ResetMe(bool hardReset = false)
        {
            if (RangeViz != null)
            {
                RangeViz.HideRangeImmediately();
            }

            unselectAbility();
            Controller.UnhideFromHuman();

            ResetAnimator();

            nodeReached = true;
            abilityStash.Used = true;
            abilityStash.Ability = null;


            if (hardReset)
            {
                Collected.Clear();
                StartNode = InitalNode;
                lastVirtualCam = null;
                passedCheckpoint = false;
            }

            if (ActorManager.Instance != null)
            {
	            ActorManager.Instance.HideAllMarkers();
            }


            if (IsCamouflaged)
            {
                UnCamouflageMe();
            }

            // Detaches the player from any parent transform.
            MyTransform.SetParent(null);
            NodesSinceLastCheckpoint.Clear();
            base.ResetMe(hardReset);
        }

        /// <summary>
        /// Records this scene's build index as the last visited level and loads its level progress.
        /// </summary>
        public override void Start()
        {
            base.Start();
            var currentLevelIndex = SceneManager.GetActiveScene().buildIndex; 
            PlayerProgress.CurrentProgress.LastVisitedLevel = currentLevelIndex;
            LevelProgress.Load(currentLevelIndex);
        }

        /// <summary>
        /// Starts a run at StartNode. It clears detection, allows swipes and makes sure a camera is
        /// recorded, then moves directly onto the start node, runs its immediate and arrival
        /// effects and re-enables the collider.
        /// </summary>
        public override void GameStart()
        {
            base.GameStart();
	        
            SetDetected(false);
            SetSwipePause(true);
            if (lastVirtualCam == null)
            {
                SetLastCamera(CameraManager.Instance.InitalCamera);
            }

            Controller.GoTo(StartNode, true);
            StartNode.DoEffectImmediately(this);
            StartNode.DoEffectOnArrival(this);
            // Discovery of the start node is delayed by two frames' worth of time.
            StartNode.LateDiscover( 2 *  Time.deltaTime);
            GetComponent<Collider>().enabled = true;
        }

        /// <summary>
        /// Handles a mouse click while the player stands on a node. A hit node is walked to,
        /// directly when the debug cheat is on; otherwise the selected ability is applied to each
        /// non-player actor under the cursor.
        /// </summary>
        public override void Update()
        {
            if (!isInGameState())
            {
                return;
            }
            
            if (Input.GetMouseButtonDown(0) && NodeReached)
            {
                //Main Click
                RaycastHit[] hits = getHits();
                INode nodeHit = getNode(hits);

                if (nodeHit != null)
                {
                    // Hide range viz immediately when player selects a node, otherwise it will hide then show during player movment
                    if (selectedAbility != null)
                    {
                        RangeViz.HideRange(selectedAbility.AbilityRange);
                    }
                    else
                    {
                        RangeViz.HideRangeImmediately();
                    }
                    CurrentPosition.UndoAbilityEffects(this);
                    bool direct = DebugManager.Instance.CheatActivated;
                    Controller.GoTo(nodeHit, direct);
                    ActorManager.Instance.HideAllMarkers();
                }
                else if (selectedAbility != null && hits.Length > 0)
                {
                    int hitCounter = 0;
                    foreach (RaycastHit hit in hits)
                    {
                        var enemy = hit.collider.GetComponentInChildren<IActor>();
                        
                        if (enemy != null)
                        {
                            if (!(enemy is PlayerView))
                            {
	                            // Only a hit that is last in the array drops the selection, so
	                            // earlier targets keep it. With 3 hits, counters 0 and 1 keep it
	                            // and counter 2 drops it. hitCounter also counts hits that have no
	                            // actor.
	                            bool drop = hitCounter >= hits.Length - 1;
	                            // While moving, each target replaces the stash, so only the last
	                            // one is applied on arrival.
	                            if (IsMoving)
	                            {
		                            abilityStash = new AbilityModelStash();
		                            abilityStash.Ability = selectedAbility;
		                            abilityStash.Target = enemy;
		                            abilityStash.DropIt = drop;
	                            }
	                            else
	                            {
		                            UseAbility(enemy, selectedAbility, drop);
	                            }
                            }
                        }

                        hitCounter++;
                    }
                }
            }

            base.Update();
        }

        private void OnDisable()
        {
           
        }


        private void OnEnable()
        {
	      
        }

        /// <summary>
        /// Plays the holographer particles when the model has them, then camouflages.
        /// </summary>
        public override void CamouflageMe()
        {
            if (runtimeModel.HolographerPFX != null)
            {
                myHolographerPFX.Play();
            }
            base.CamouflageMe();
        }

        public override void UnCamouflageMe()
        {
            base.UnCamouflageMe();
        }

        /// <summary>
        /// Unsubscribes from the static events so they keep no reference to a destroyed view.
        /// </summary>
        public override void OnDestroy()
        {
            SwipeDetection.OnSwipe -= OnSwipe;
            SwipeDetection.OnTap -= OnTap;
            GameController.OnGameStateChanged -= onGameStateChanged;
            UIMethods.OnSettingsChanged -= onSettingsChanged;

            base.OnDestroy();
        }

       
        /// <summary>
        /// A pending ability use: which ability, on which target, whether to drop the selection
        /// afterwards and whether it has already fired.
        /// </summary>
        private struct AbilityModelStash
        {
            public AbilityModel Ability;
            public IActor Target;
	        public bool DropIt;
            public bool Used ;
        }
    }
}
