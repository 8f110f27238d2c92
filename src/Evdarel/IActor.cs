/*
 * Describes an actor that moves across a graph of INode targets. It exposes its transform,
 * animator, current and last node, and current and original speed. It reports visibility, hack,
 * distraction and use flags, and takes commands for hiding, fading, marking, hacking, distraction,
 * collecting and resetting. The interface holds no state; implementations carry it.
 */
using UnityEngine;

namespace Evdarel
{
    public interface IActor
    {
        Transform MyTransform { get; }
        Animator MyAnimator { get; }
        INode CurrentPosition { get; }
        float CurrentSpeed { get; }

        float OriginalSpeed { get; }

        void GoTo(INode node);

        void OnTriggerEnter(Collider col);

        void OnCollisionEnter(Collision col);

        /// <summary>
        /// Takes a scaling factor rather than an absolute speed, unlike the speed getters above.
        /// </summary>
        void SetSpeed(float factor);

        void ResetSpeed();

        INode LastNode { get; }

        bool NodeReached { get; }

        bool CanBeSeenByHuman { get; }
        bool CanBeSeenByMachine { get; }
        bool CanBeHacked { get; }
        bool CanBeDistracted { get; }
        bool CanBeUsed { get; }
        bool IsInRange(Vector3 refPos, float maxRange);

        bool IsMarked { get; }
        bool IsHacked { get; }
        float TimeBeingStunned { get; }

        /// <summary>
        /// hardReset defaults to false when the argument is omitted.
        /// </summary>
        void ResetMe(bool hardReset = false);

        void Hide();
        void Unhide();
        void UpdateVisuals();

        void SetActorParent(IActor actor);

        void SetManualLookDir(Quaternion rot);

        /// <summary>
        /// Overloads distract toward a moving Transform or a fixed world position, each for the
        /// given duration.
        /// </summary>
        void Distract(Transform attraction, float duration);
        void Distract(Vector3 attraction, float duration);
        void Undistract(float transitionTime);

        void Collect(CollectableModel collectingItem);

        void DetectActor(Collider col);

        void FadeIn();
        void FadeOut();

        /// <summary>
        /// byPassMarker defaults to false when the argument is omitted.
        /// </summary>
        void HackMe(bool byPassMarker = false);
        void UnhackMe();
        void RunMe();
        void UseTerminalMe();
        void UnRunMe();
        void WarpMe();
        void CamouflageMe();
        void UnCamouflageMe();
        void ShowMarker(Color col);
        void HideMarker();
        void SetToStart();
        Transform _ScanOrigin { get; set; }
    }
}
