/*
 * A level terminal that, when used, moves or rotates every linked movable and rotatable object in
 * the direction its runtime model names. Awake spawns the activation particles, adds pausing,
 * marks driven objects as not resetting for single-use terminals, and tints the group. ShowMarker
 * draws a TerminalVisualizer line to each driven object, and HideMarker removes them. A
 * TrueInformationModel ability can gate both marking and use; using the terminal consumes that
 * ability and may start a story. An end-game terminal also saves progress and starts the outro.
 */
using Utils.Behaviours;
using Utils.Helpers;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Evdarel
{
    public class TerminalView : ActorView<TerminalModel, TerminalController<TerminalModel>>
    {
        #region FIELDS

        /// <summary>
        /// Tint shared by the terminal and the objects it drives. Pure white or black means no
        /// tint, and zero alpha is reset to white in Awake.
        /// </summary>
        public Color GroupColor = Color.white;

        /// <summary>
        /// Null entries are allowed in both lists and are skipped wherever the lists are walked.
        /// </summary>
        public List<MovableObjectView> ControllingMovable;
        public List<RotatableObjectView> ControllingRotatable;

        /// <summary>
        /// Holds one visualizer per driven object while the marker is shown. A non-empty list stops
        /// ShowMarker from drawing again.
        /// </summary>
        private List<TerminalVisualizer> TerminalViz;

        public bool SingleUseTerminal;

        /// <summary>
        /// When set, the player must hold this ability to mark or use the terminal.
        /// </summary>
        public AbilityModel TrueInformationModel;
        public StoryView StoryOnTrueInfo;

        private ParticleSystem myPFX;

        [Header("END TERMINAL SETTINGS")]
        public bool IsGameEndTerminal;
        /// <summary>
        /// Static event raised by an end-game terminal with StoryToShow and false.
        /// </summary>
        public static System.Action<StoryView, bool> OnEndGameStory;
        public Animator AnimatorToActivate;
        public StoryView StoryToShow;
        public GameObject VirtualCameraToShow;
        public List<GameObject> ThingsToEnable;

        /// <summary>
        /// Set after the first use of a single-use terminal, so later uses skip the movement.
        /// </summary>
        private bool used = false;

        //############################################
        //##
        //##   MONOBEHAVIOR
        //##
        //############################################
        public override void Awake()
        {
            base.Awake();

            if (GroupColor.a <= 0)
            {
                GroupColor = Color.white;
            }

            // The particle system is read from the first child of the spawned prefab, so that
            // prefab must have a child with a ParticleSystem.
            var go = Instantiate(runtimeModel.ActivationParticleSystem, transform.position, transform.rotation);
            go.transform.SetParent(transform);
            go.transform.localRotation = Quaternion.identity;
            myPFX = go.transform.GetChild(0).gameObject.GetComponent<ParticleSystem>();

            // Animator, audio and rigidbody pause with the game, but this view's own scripts keep
            // running.
            var pausable = gameObject.AddComponent<Pausable>();
            pausable.PauseAnimator = true;
            pausable.PauseAudioSource = true;
            pausable.PauseRigidbody = true;
            pausable.PauseMonoBehaviours = false;

            TerminalViz = new List<TerminalVisualizer>();

            // A single-use terminal moves its objects only once, so they are told not to reset
            // back.
            if (SingleUseTerminal)
            {
                foreach (var mov in ControllingMovable)
                {
                    if (mov == null)
                        continue;

                    mov.DontReset = true;
                }

                foreach (var rot in ControllingRotatable)
                {
                    if (rot == null)
                        continue;

                    rot.DontReset = true;
                }
            }

            // White and black are the untinted colors, so colorizing is skipped for them.
            if (GroupColor != Color.black && GroupColor != Color.white)
            {
                ColorizeMovablesAndRotatables();
            }
        }

        void ColorizeMovablesAndRotatables()
        {
            // Terminal Self
            var terminalMesh = transform.GetChild(0).gameObject.GetComponent<MeshRenderer>();
            // Material slot 5 of the first child's renderer is the group-color slot, so that mesh
            // needs at least six materials.
            var groupMaterial = terminalMesh.materials[5];
            groupMaterial.color = GroupColor;
            // The emission color is set too, so the slot glows in the group color, not just its
            // base color.
            groupMaterial.SetColor("_EmissionColor", GroupColor);

            foreach (var mov in ControllingMovable)
            {
                if (mov == null)
                    continue;

                mov.Colorize(GroupColor);
            }

            foreach (var rot in ControllingRotatable)
            {
                if (rot == null)
                    continue;

                rot.Colorize(GroupColor);
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        public override void Update()
        {
            base.Update();
        }

        public void OnDetectActor()
        {

        }

        public override void DetectActor(Collider col)
        {
        }

        public override void OnCollisionEnter(Collision col)
        {
        }

        public override void OnTriggerEnter(Collider col)
        {
        }

        #region REST OF MONOBEHAVIORS

        //############################################
        //##
        //##   REST OF MONOBEHAVIORS
        //##
        //############################################
        public override void UpdateVisuals()
        {
        }

        public override void ShowMarker(Color col)
        {
            // Without the required ability the marker and its lines stay hidden.
            if (TrueInformationModel != null && !GameView.Instance.Player.HasAbility(TrueInformationModel))
            {
                return;
            }

            base.ShowMarker(col);

            // A line from the terminal to each object it drives, once per marking, torn down again
            // in HideMarker.
            if (TerminalViz.Count > 0)
                return;

            // Movables and rotatables are joined into one Component list so a single loop can draw
            // a line to each.
            var driven = new List<Component>();
            driven.AddRange(ControllingMovable);
            driven.AddRange(ControllingRotatable);
            foreach (var target in driven)
            {
                if (target == null)
                    continue;

                // Each line is its own component on the terminal, drawn from the terminal to the
                // target and raised by VizLineHeight.
                var viz = gameObject.AddComponent<TerminalVisualizer>();
                viz.SetUp(transform.position, target.transform.position, runtimeModel.VizLineHeight, this);
                TerminalViz.Add(viz);
            }
        }

        public override void HideMarker()
        {
            // Clearing after tear-down lets the next ShowMarker draw fresh lines.
            foreach (var tv in TerminalViz)
            {
                tv.TearDown();
            }
            TerminalViz.Clear();

            base.HideMarker();
        }

        public override void UseTerminalMe()
        {
            // Fails silently, with no sound or particles.
            if (TrueInformationModel != null && !GameView.Instance.Player.HasAbility(TrueInformationModel))
            {
                return;
            }

            // Double Function for 1-Time True Information Collectable for Story
            if (TrueInformationModel != null && GameView.Instance.Player.HasAbility(TrueInformationModel))
            {
                // The ability is consumed after the story, so the story plays once. On the next
                // use the player lacks the ability and the check above returns.
                if (StoryOnTrueInfo != null)
                {
                    StoryNodeEffect.ManualStorytrigger(StoryOnTrueInfo, false);
                }

                GameView.Instance.Player.RemoveAbility(TrueInformationModel);
            }


            // The sound plays before the used check, so a spent single-use terminal still sounds
            // but does nothing else.
            AudioObject.Play(SFXManager.SFXGroup, runtimeModel.TerminalActivateSound);

            if (SingleUseTerminal && used)
            {
                return;
            }

            // The model's direction picks which relay runs. Any other value moves nothing, but the
            // particles below still play.
            switch (runtimeModel.Direction)
            {
                case TerminalModel.DirectionEnum.FORWARD:
                    GoNext();
                    break;
                case TerminalModel.DirectionEnum.BACKWARDS:
                    GoPrevious();
                    break;
                case TerminalModel.DirectionEnum.PINGPONG:
                    GoPingPong();
                    break;
                case TerminalModel.DirectionEnum.LOOP:
                    GoLoop();
                    break;
                case TerminalModel.DirectionEnum.SWITCH:
                    SwitchIt();
                    break;
                default:
                    break;
            }

            if (SingleUseTerminal)
            {
                used = true;
            }

            myPFX.Play();

            if (IsGameEndTerminal)
            {
                // The progress slot is the build index minus one. For build index 3, index is 2,
                // level 3 is saved as reached, and the time goes to LevelInfo[2].
                var index = SceneManager.GetActiveScene().buildIndex - 1;
                PlayerProgress.SaveLevelReached(index + 1);
                LevelStatisticsManager.Instance.SaveToProgress();
                LevelProgress.Clear();

                // The outro state is set before the level time is written and saved.
                GameView.Instance.SetGameState(gameObject.name, GameController.State.LEVEL_OUTRO_SCREEN);
                PlayerProgress.CurrentProgress.LevelInfo[index].LevelTime = Time.timeSinceLevelLoad;
                PlayerProgress.Save();

                if (OnEndGameStory != null)
                    OnEndGameStory(StoryToShow, false);

                // An end-game terminal needs AnimatorToActivate and VirtualCameraToShow assigned,
                // or these lines throw.
                AnimatorToActivate.enabled = true;

                VirtualCameraToShow.SetActive(true);

                foreach (var thing in ThingsToEnable)
                {
                    thing.SetActive(true);
                }

                // Progress is saved a second time so the finished-game flag is written as well.
                PlayerProgress.CurrentProgress.FinishedGame = true;
                PlayerProgress.Save();
                LevelFinishedNodeEffect.TriggerLevelEndEvent();
            }
        }
        #endregion

        #region MOVEMENT
        /// <summary>
        /// Each movement relay calls the same method on every non-null movable, then on every
        /// non-null rotatable.
        /// </summary>
        private void SwitchIt()
        {
            foreach (var mov in ControllingMovable)
            {
                if (mov != null)
                    mov.SwitchIt();
            }

            foreach (var rot in ControllingRotatable)
            {
                if (rot != null)
                    rot.SwitchIt();
            }
        }

        private void GoNext()
        {
            foreach (var mov in ControllingMovable)
            {
                if (mov != null)
                    mov.GoNext();
            }

            foreach (var rot in ControllingRotatable)
            {
                if (rot != null)
                    rot.GoNext();
            }
        }

        private void GoPrevious()
        {
            foreach (var mov in ControllingMovable)
            {
                if (mov != null)
                    mov.GoPrevious();
            }

            foreach (var rot in ControllingRotatable)
            {
                if (rot != null)
                    rot.GoPrevious();
            }
        }

        private void GoPingPong()
        {
            foreach (var mov in ControllingMovable)
            {
                if (mov != null)
                    mov.GoPingPong();
            }

            foreach (var rot in ControllingRotatable)
            {
                if (rot != null)
                    rot.GoPingPong();
            }
        }

        private void GoLoop()
        {
            foreach (var mov in ControllingMovable)
            {
                if (mov != null)
                    mov.GoLoop();
            }

            foreach (var rot in ControllingRotatable)
            {
                if (rot != null)
                    rot.GoLoop();
            }
        }

        #endregion

        #region HACK
        /// <summary>
        /// Empty overrides without base calls, so hacking and unhacking do nothing to a terminal.
        /// </summary>
        public override void HackMe(bool byPassMarker = false)
        {

        }

        public override void UnhackMe()
        {

        }

        /// <summary>
        /// Editor-only cyan links to every driven object. Unlike ShowMarker, they are drawn without
        /// any ability check.
        /// </summary>
        private void OnDrawGizmos()
        {
            foreach (var rot in ControllingRotatable)
            {
                if (rot == null)
                    continue;

                Gizmos.color = Color.cyan;
                Gizmos.DrawLine(transform.position, rot.transform.position);
            }

            foreach (var mov in ControllingMovable)
            {
                if (mov == null)
                    continue;

                Gizmos.color = Color.cyan;
                Gizmos.DrawLine(transform.position, mov.transform.position);
            }
        }

        #endregion
        #endregion
    }
}
