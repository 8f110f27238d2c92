/*
 * Holds a node's connections and the lines that draw them, and passes entry, leave and ability
 * checks on to lists of node effects, in list order. Setup builds an empty connection list,
 * LinkVisuals gives the node its transform and a child LineWrapper, and ConnectNode adds
 * connections. Forward connections from non-sky nodes get a LineRenderer parented under that
 * wrapper, so LinkVisuals must run before they are made. Each line's colour comes from the found
 * flag through CurrentColor.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Evdarel
{
    public class NodeController<M> : BaseController<M>
        where M : NodeModel
    {
        /// <summary>
        /// Forward and back connections share this one list and are told apart by isBackConnection.
        /// </summary>
        public List<NodeConnection> Connections;
        /// <summary>
        /// Targets listed here get a three-point line bending through HandlePos, but only when
        /// HandlePos is non-zero.
        /// </summary>
        public List<NodeView> NodesToUseByPass;

        private Transform myTransform;
        /// <summary>
        /// An offset from the node's position, not a world point; it gives the middle point of
        /// bypass lines.
        /// </summary>
        public Vector3 HandlePos;

        /// <summary>
        /// Sky nodes get no LineRenderer for their forward connections.
        /// </summary>
        public bool IsSkyNode;
        public bool found;
        /// <summary>
        /// The model's Discovered colour once found, otherwise Undiscovered; it is read when a line
        /// is created.
        /// </summary>
        public Color CurrentColor => found ? runtimeModel.Discovered : runtimeModel.Undiscovered;
        private Transform lineWrapper;

        public NodeController()
            : base()
        {
        }

        private void UpdateConnections()
        {
        }

        public override void Setup(M originalModel, M runtimeModel)
        {
            base.Setup(originalModel, runtimeModel);
            SetUpModel();
        }

        /// <summary>
        /// No linearTrigger is passed, so each effect gets the default of false.
        /// </summary>
        public void DoEffect(List<NodeEffect> effects, IActor targetActor)
        {
            foreach (NodeEffect ef in effects)
            {
                ef.DoEffect(targetActor);
            }
        }

        public void UndoEffect(List<NodeEffect> effects, IActor targetActor)
        {
            foreach (NodeEffect ef in effects)
            {
                ef.UndoEffect(targetActor);
            }
        }

        public void CheckNodeEffect(List<AbilityNodeEffect> effects, IActor targetActor)
        {
            foreach (AbilityNodeEffect ef in effects)
            {
                ef.CheckNodeEffect(targetActor);
            }
        }

        public void DoAbilityEffect(List<AbilityNodeEffect> effects, IActor targetActor)
        {
            foreach (AbilityNodeEffect ef in effects)
            {
                ef.DoEffect(targetActor);
            }
        }
        public void UndoAbilityEffect(List<AbilityNodeEffect> effects, IActor targetActor)
        {
            foreach (AbilityNodeEffect ef in effects)
            {
                ef.UndoEffect(targetActor);
            }
        }

        public void LinkVisuals(Transform t)
        {
            this.myTransform = t;
            // Each call makes a new wrapper placed at the node's origin, so line holders at local
            // zero share the node's position.
            lineWrapper = new GameObject("LineWrapper").transform;
            lineWrapper.transform.SetParent(myTransform);
            lineWrapper.transform.localPosition = Vector3.zero;
        }

        private void SetUpModel()
        {
            Connections = new List<NodeConnection>();
        }


        public void ConnectNode(INode node, bool isBackConnection = false, bool noVisual = false)
        {
            // Lets ConnectNode work even if Setup has not run yet.
            if (Connections == null)
            {
                SetUpModel();
            }
            CreateConnection(node, isBackConnection, noVisual);
        }

        private void CreateConnection(INode targ, bool isBackConnection, bool noVisual = false)
        {
            NodeConnection con = null;

            // Back connections carry only the target and flags, with no line, even on non-sky
            // nodes.
            if (!isBackConnection)
            {
                var grad = NodeView.GetGradientFromColor(CurrentColor);
                // noVisual keeps the line but paints it fully transparent white, so it still
                // exists and can be recoloured.
                if (noVisual)
                {
                    Color col = Color.white;
                    col.a = 0;
                    grad = NodeView.GetGradientFromColor(col);
                }

                LineRenderer myLine = null;
                if (!IsSkyNode)
                {
                    GameObject lineHolder = new GameObject("LineHolder");
                    lineHolder.transform.SetParent(lineWrapper);
                    lineHolder.transform.localPosition = Vector3.zero;

                    myLine = lineHolder.AddComponent<LineRenderer>();
                    myLine.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;
                    myLine.material = runtimeModel.LineMaterial;
                    // Reading a renderer's material in Unity makes a per-renderer copy, so lines
                    // don't share one colour.
                    myLine.material.color = CurrentColor;
                    myLine.colorGradient = grad;
                    

                    myLine.startWidth = runtimeModel.LineWidth;
                    myLine.endWidth = runtimeModel.LineWidth;
                   
                    myLine.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                    myLine.receiveShadows = false;

                    if (NodesToUseByPass != null && NodesToUseByPass.Contains(targ as NodeView) && HandlePos != Vector3.zero)
                    {
                        // A bypass line runs node, node + HandlePos, target, e.g. node (0,0,0),
                        // handle (0,2,0) and target (4,0,0) give the points (0,0,0), (0,2,0) and
                        // (4,0,0); these world positions are set once here.
                        myLine.positionCount = 3;
                        myLine.SetPosition(0, myTransform.position);
                        myLine.SetPosition(1, myTransform.position + HandlePos);
                        myLine.SetPosition(2, targ.MyTransform.position);
                    }
                    else
                    {
                        myLine.positionCount = 2;
                        myLine.SetPosition(0, myTransform.position);
                        myLine.SetPosition(1, targ.MyTransform.position);
                    }

                    var offset = lineHolder.AddComponent<OffsetAnimation>();
                    offset.AnimationSpeed = runtimeModel.VisualizedAnimationSpeed;

                    // The offset animation is added disabled and does nothing until it is enabled.
                    offset.enabled = false;

                    con = new NodeConnection(targ, myLine,true, isBackConnection);
                }
                else
                {

                    // Uses the overload without a renderer; isBackConnection is passed explicitly
                    // so that overload's default of true does not apply.
                    con = new NodeConnection(targ,true, isBackConnection);
                }

                Connections.Add(con);
            }
            else
            {
                con = new NodeConnection(targ, true, isBackConnection);
                Connections.Add(con);
            }


        }

    }
    /// <summary>
    /// A serializable link from a node to a target, with passability and an optional line.
    /// </summary>
    [System.Serializable]
    public class NodeConnection
    {
        public INode targetNode;
        public bool isBackConnection;
        public bool Passable;
        public LineRenderer MyLineRenderer;

        public NodeConnection(INode targ, LineRenderer myLine, bool passable = true, bool isBack = false)
        {
            targetNode = targ;
            Passable = passable;
            MyLineRenderer = myLine;
            isBackConnection = isBack;
        }
        /// <summary>
        /// Unlike the other overload, isBack defaults to true here and MyLineRenderer stays null.
        /// </summary>
        public NodeConnection(INode targ, bool passable = true, bool isBack = true)
        {
            targetNode = targ;
            Passable = passable;

            isBackConnection = isBack;
        }

        /// <summary>
        /// Does nothing for connections without a renderer, such as back and sky connections.
        /// </summary>
        public void UpdateColor(Color col)
        {
            if (MyLineRenderer != null)
            {
                MyLineRenderer.material.color = col;
                MyLineRenderer.colorGradient = NodeView.GetGradientFromColor(col);
            }
        }
    }
}
