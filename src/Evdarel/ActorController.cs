/*
 * Tracks an actor's visibility flags, the graph node it stands on and its facing, and picks
 * animator parameters for moving to another node. SetUpTransform must be called before
 * GetAnimatorParameterSet or GoTo, since both read the stored transform. SetUpAnimatorDecisions
 * supplies the rule table; without it no parameter set is chosen. GoTo asks
 * GetAnimatorParameterSet for the set to play and stores it in NextSet, then updates LookDir and
 * CurrentPosition if the move is accepted.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evdarel
{
    public class ActorController<M> : BaseController<M> where M : ActorModel
    {
        public Quaternion LookDir;
        public bool CanBeSeenByHuman = true;
        public bool CanBeSeenByMachine = true;

        /// <summary>
        /// Rule table searched in list order, so the first entry whose condition matches wins.
        /// </summary>
        private AnimatorDecisionModel ADM;
        private AnimatorParameterSet nextSet;
        private AnimatorParameterSet currentSet;


        private Transform myTransform;
        /// <summary>
        /// Node the actor stands on; GoTo refuses moves while it is null unless rules are
        /// overridden, and it changes only when a move is accepted.
        /// </summary>
        public INode CurrentPosition;

        public AnimatorParameterSet NextSet { get { return nextSet; } set { nextSet = value; } }
        public AnimatorParameterSet CurrentSet { get { return currentSet; } set { currentSet = value; } }

        public void HideFromHuman() {    CanBeSeenByHuman = false;   }


        public void UnhideFromHuman() { CanBeSeenByHuman = true;  }


        public void HideFromMachine()
        {
            CanBeSeenByMachine = false;
        }

        public void UnhideFromMachine() { CanBeSeenByMachine = true; }

        public void Hide()
        {
            CanBeSeenByHuman = false;
            CanBeSeenByMachine = false;
        }

        public void Unhide()
        {
            CanBeSeenByHuman = true;
            CanBeSeenByMachine = true;
        }

        public override void Setup(M originalModel, M runtimeModel) {
            base.Setup(originalModel, runtimeModel);

        }

        public virtual void SetUpAnimatorDecisions(AnimatorDecisionModel _ADM)
        {
            ADM = _ADM;
        }

        public virtual void SetUpTransform(Transform myTrans)
        {
            myTransform = myTrans;
        }
    
        /// <summary>
        /// Compares the target node with this actor in local space and by world height, then takes
        /// the first matching rule; returns null when no decision table is set or no rule matches.
        /// </summary>
        public AnimatorParameterSet GetAnimatorParameterSet(INode node)
        {
            NodeView.VerticalNodeDirection vertDir;
            AnimatorParameterSet set = null;
            Vector3 connectionDirection = node.MyTransform.position - myTransform.position;

            float localClimbDir = 0;
            float localVertClimbDir = 0;

            // Local offsets set the climb direction ints: a target at local (0.8, -2.5) gives
            // PlanarClimbDir 1 and VerticalClimbDir -1, while (0.3, 0.9) gives 0 for both.
            float input_dir_x = myTransform.InverseTransformDirection(connectionDirection).x;
            float input_dir_y = myTransform.InverseTransformDirection(connectionDirection).y;

            if (input_dir_x > 0.5f || input_dir_x < -0.5f)
                localClimbDir = Mathf.Sign(input_dir_x);
            if (input_dir_y > 1 || input_dir_y < -1)
                localVertClimbDir = Mathf.Sign(input_dir_y);

            // A node at exactly the same world height counts as UPWARDS.
            if (node.MyTransform.position.y < myTransform.position.y)
            {
                vertDir = NodeView.VerticalNodeDirection.DOWNWARDS;
            }
            else
            {
                vertDir = NodeView.VerticalNodeDirection.UPWARDS;
            }

            if (ADM != null)
            {
                if (node.NodeAlignment == NodeView.NodeAlignmentEnum.VERTICAL)
                {
                    // Vertical nodes also match on vertical direction; other alignments ignore it.
                    AnimatorDecision decision = ADM.AnimatorDecisionConfiguration.Find(ad => (ad.Condition.NodeAlignment == node.NodeAlignment) && (ad.Condition.IsSafeNode == node.IsSafeNode) && (ad.Condition.VerticalDirection == vertDir));
                    if(decision != null)
                    { 
                        set = decision.Decision;
                        // The rule's parameter list is copied into a new set, so appending the two
                        // climb parameters leaves the stored decision unchanged.
                        AnimatorParameterSet outs = new AnimatorParameterSet();
                        outs.Parameters = new List<AnimatorParameterPair>(set.Parameters);
                        AnimatorParameterPair p = new AnimatorParameterPair("PlanarClimbDir", AnimatorParameterSet.ParameterType.INT, Mathf.RoundToInt(localClimbDir));
                        outs.Parameters.Add(p);
                        AnimatorParameterPair p1 = new AnimatorParameterPair("VerticalClimbDir", AnimatorParameterSet.ParameterType.INT, Mathf.RoundToInt(localVertClimbDir));
                        outs.Parameters.Add(p1);
                        return outs;
                    }
                }
                else
                {
                    // When no entry matches, the method returns null.
                    set = ADM.AnimatorDecisionConfiguration.Find(ad => (ad.Condition.NodeAlignment == node.NodeAlignment) && (ad.Condition.IsSafeNode == node.IsSafeNode))?.Decision;
                }
            }

            return set;
        }

        /// <summary>
        /// overrideRules skips both the null-position check and the connection check, which lets an
        /// actor be placed on a node while it has no current position.
        /// </summary>
        public virtual void GoTo(INode node, bool overrideRules = false)
        {
            if (!overrideRules && CurrentPosition == null)
            { 
                return;
            }

            // Assigned before the move is validated, so NextSet holds the set for the requested
            // node even when the move is rejected.
            nextSet = GetAnimatorParameterSet(node);

            // A move is accepted only along a passable connection to the target, unless
            // overrideRules is set; without a current node the facing is taken from this actor's
            // own position.
            if(overrideRules || CurrentPosition.Connections.Find(n => n.targetNode.Equals(node) && n.Passable) != null)
            {
                Vector3 goalPosition = node.MyTransform.position;
                Vector3 currentPosition = CurrentPosition != null ? CurrentPosition.MyTransform.position : myTransform.position;
                // Heights are zeroed so the facing is a pure yaw; identical flattened positions
                // fall back to the identity rotation, since LookRotation needs a non-zero
                // direction.
                goalPosition.y = 0;
                currentPosition.y = 0;

                if (goalPosition - currentPosition == Vector3.zero)
                {
                    LookDir = Quaternion.Euler(0, 0, 0);
                }
                else
                {
                    LookDir = Quaternion.LookRotation(goalPosition - currentPosition, Vector3.up);
                }

                if (node.NodeAlignment == NodeView.NodeAlignmentEnum.VERTICAL)
                { 
                    // Vertical nodes replace the computed facing with a yaw of NodeNormalAngle
                    // degrees about the up axis.
                    LookDir = Quaternion.Euler(0,node.NodeNormalAngle, 0); 
                }

                CurrentPosition = node;
            }
        }
    }
}
