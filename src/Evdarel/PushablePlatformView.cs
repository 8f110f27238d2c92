/*
 * A pushable actor: when another actor enters its trigger, it slides to the neighbouring node on
 * the far side from that actor. If no node lies in that direction, or another actor already stands
 * on the target node, a pushing player is sent back to its last node and the fail sound plays.
 * Awake adds a Pausable that pauses audio and rigidbody but not scripts, and puts a HoverEffect on
 * the first child. The move sound fades in when a push starts and fades out once the target node
 * is almost reached.
 */
using UnityEngine;
using Utils.Helpers;

namespace Evdarel
{
    [CreateAssetMenu(fileName = "GameModel_", menuName = "Model/Actor/Pushable Model", order = 1)]
    public class PushableModel : ActorModel
    {
        [Header("SFX")]
        public AudioClip MoveFail;
    }

    public class PushableView : ActorView<PushableModel, PushableController<PushableModel>>
    {
        HoverEffect hoverEffect;

        #region MonoBehaviour
        public override void Awake()
        {
            base.Awake();
            var pausable = gameObject.AddComponent<Utils.Behaviours.Pausable>();
            pausable.PauseAudioSource = true;
            pausable.PauseRigidbody = true;
            pausable.PauseMonoBehaviours = false;

            // The object must have at least one child transform, because GetChild(0) throws when
            // there is none.
            hoverEffect = gameObject.transform.GetChild(0).gameObject.AddComponent<HoverEffect>();
        }

        private void OnDisable()
        {
        }

        private void OnEnable()
        {

        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
        #endregion

        public override void ResetMe(bool hardReset = false)
        {
            base.ResetMe(hardReset);
        }

        public override void OnCollisionEnter(Collision other)
        {
            
        }

        public override void TriggerNodeAlmostReached()
        {
            fadeSFXOut();
            base.TriggerNodeAlmostReached();
        }

        public override void OnTriggerEnter(Collider other)
        {
            // Only colliders that carry an IActor push the object; any other trigger contact is
            // ignored.
            if (other.GetComponent<IActor>() != null)
            {
                // The vector points from the pushing actor toward this object, which is the push
                // direction; a player at (0,0,-1) and this object at (0,0,0) give (0,0,1), so the
                // object moves away from the player.
                Vector3 dir = -1 * (other.transform.position - MyTransform.position);
                var paths = CurrentPosition.GetPlanarNodeDirections();
                // targetNode is null when no planar connection of the current node fits dir.
                var targetNode = getNearest3DConnection(paths, dir);
                if (targetNode == null ) 
                {
                    //ist kein Node in Richtung in den Metadaten verzeichnet
                    if (other.GetComponent<PlayerView>() != null)
                    {
                        // Only a player is bounced back to its last node and hears the fail sound;
                        // other actors blocked this way get no response.
                        other.GetComponent<PlayerView>().GoTo(other.GetComponent<PlayerView>().LastNode);
                        AudioObject.Play(SFXManager.SFXGroup, runtimeModel.MoveFail);
                    }
                    return;
                }
                // An occupied target blocks the push in the same way as a missing node.
                if (ActorManager.Instance.HasActorOnNode(targetNode))
                {
                    if (other.GetComponent<PlayerView>() != null)
                    {
                        other.GetComponent<PlayerView>().GoTo(other.GetComponent<PlayerView>().LastNode);
                        AudioObject.Play(SFXManager.SFXGroup, runtimeModel.MoveFail);
                    }
                    //schon ein actor auf dem Path unterwegs
                    return;
                }
                GoTo(targetNode);
                fadeSFXIn();
            }

        }
    }

}
