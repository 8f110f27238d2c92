/*
 * Holds an actor's editable tuning data as an asset created from the editor's Create menu under
 * Model/Actor: movement speeds and easing curves, ability flags and prefabs, and sound settings.
 * ActorController<M> accepts only this type or a subclass as its model and receives an original
 * and a runtime instance of it in Setup.
 */
using UnityEngine;

namespace Evdarel
{
    [CreateAssetMenu(fileName = "GameModel_", menuName = "Model/Actor/Base Actor Model", order = 1)]
    public class ActorModel : BaseModel {

        public float NodeMoveSpeed;
        public float NodeRunSpeed;
        public AnimationCurve NodeMoveEasing;
        public AnimationCurve NodeClimbMoveEasingHorizontal;
        public AnimationCurve NodeClimbMoveEasingUp;
        public AnimationCurve NodeClimbMoveEasingDown;
        public AnimationCurve NodeDefaultJumpEasing;
        public AnimationCurve NodeDefaultRollEasing;
        public AnimationCurve ClimbUpToStandEasing;
        public AnimationCurve StandToClimbDownEasing;
        public AnimationCurve FadeEasing;
        public float FadeDuration;
        /// <summary>
        /// Header attributes only group the following fields in the inspector; they change no
        /// values.
        /// </summary>
        [Header("Actor Movement Settings")]
        public float VisualUpdateFrequency = 0.2f;
        public bool RotateIntoDirection = true;
        public float ClimbOffset = 1;
        public float TimeBeingStunned = 4;

        [Header("Ability Properties")]
        public bool CanBeHacked = true;
        public bool CanBeDistracted = true;
        public bool CanBeUsed;
        public bool IsBeingMarked = true;
        public GameObject EffectCanvas;
        public GameObject ReplacementHologram;
        public float TransitionToUndergroundDuration = 3f;
        public Vector3 UndergroundOffset;

        [Header("SFX")]
        public AudioClip FadableSound;
        /// <summary>
        /// The inspector limits this volume to the range 0 to 1, but values set from code are not
        /// clamped by the attribute.
        /// </summary>
        [Range(0f, 1f)]
        public float SFXVolume = 1f;
        public float SFXFadeDuration;
        public float SFXMinDistance;
        public float SFXMaxDistance;
        public AudioRolloffMode RolloffMode;
        public AudioClip EnterQTransport;
        public AudioClip ActiveQTransport;
        public AudioClip ExitQTransport;
    }
}
