using UnityEngine;

namespace Evdarel
{
    public class MovableObjectController<M> : ActorController<M> where M : MovableObjectModel
    {
        Quaternion originalRot;

        public override void SetUpTransform(Transform t)
        {
            base.SetUpTransform(t);
            originalRot = t.rotation;
        }

        public override void GoTo(INode node, bool overrideRules = false)
        {
            if (CurrentPosition == null)
            {
                Debug.Log("An actor wants to move but as no CurrentPosition defined");
                return;
            }

            Vector3 nextPos = node.MyTransform.position;
            Vector3 curPos = CurrentPosition.MyTransform.position;

            // Set Ground Y pos to zero so we can look at each other while being on different Y positions
            nextPos.y = 0f;
            curPos.y = 0f;

            if (runtimeModel.AlignRotation)
            {
                // Do Not rotate if position is exact the same; new Quaternion will be identity 0,0,0,1; NaN is unpossible
                if (nextPos - curPos == Vector3.zero)
                {
                    // Identity rotation; LookRotation of a zero vector would log a warning and
                    // return identity anyway, so the check just avoids that.
                    LookDir = Quaternion.identity;
                }
                else
                {
                    LookDir = Quaternion.LookRotation(nextPos - curPos, Vector3.up);
                }
            }
            else
            {
                // Without AlignRotation the actor keeps the rotation it had at setup.
                LookDir = originalRot;
            }

            // Position changes logically right away; the LookDir set above is left for others to
            // apply.
            CurrentPosition = node;
        }
    }

    [CreateAssetMenu(fileName = "GameModel_", menuName = "Model/Actor/MovableObject Model", order = 1)]
    public class MovableObjectModel : ActorModel
    {
        [Header("MovableObject Settings")]
        public bool AutoMove;

        public float NodeWaitDuration;
        public bool AlignRotation = false;
        public float MaxDistanceForDynamicConnection;
        public LayerMask DynamicNodeLayerMask;
    }

}
