/*
 * Data-only types for an asset that lists animator decisions. Each decision pairs a condition on
 * node alignment, vertical direction and node safety with a set of named animator parameters and
 * values. The classes are serializable, so Unity edits and saves them inside the asset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evdarel
{
    [CreateAssetMenu(fileName = "AnimatorDecisionModel_", menuName = "Model/Actor/Animator DecisionModel Model", order = 1)]
    public class AnimatorDecisionModel : BaseModel
    {
        public List<AnimatorDecision> AnimatorDecisionConfiguration;
    }

    [System.Serializable]
    public class AnimatorDecision
    {
        public string DecisionLable;
        public AnimatorCondition Condition;
        public AnimatorParameterSet Decision;
    }

    [System.Serializable]
    public class AnimatorCondition
    {
        public NodeView.NodeAlignmentEnum NodeAlignment;
        public NodeView.VerticalNodeDirection VerticalDirection;
        public bool IsSafeNode;
    }

    [System.Serializable]
    public class AnimatorParameterSet
    {
        public enum ParameterType
        {
            FLOAT,
            INT,
            BOOL,
            TRIGGER
        }

        public List<AnimatorParameterPair> Parameters;


        /// <summary>
        /// Starting with an empty list means sets built in code never hold a null Parameters list.
        /// </summary>
        public AnimatorParameterSet()
        {
            Parameters = new List<AnimatorParameterPair>();
        }
    }

    [System.Serializable]
    public class AnimatorParameterPair
    {
        public string ParameterName;
        public AnimatorParameterSet.ParameterType Type;
        /// <summary>
        /// One float holds the value whatever Type says, whether FLOAT, INT, BOOL or TRIGGER.
        /// </summary>
        public float Value;

        public AnimatorParameterPair(string _parameterName, AnimatorParameterSet.ParameterType _type, float _value)
        {
            ParameterName = _parameterName;
            Type = _type;
            Value = _value;
        }
    }
}
