/*
 * Scene component for one node of a walkable graph. It keeps the designer's list of neighbour
 * nodes, turns that list into runtime connections held by its controller, and draws, colours,
 * fades and removes the line renderers of those connections. Lifecycle order matters: Awake
 * subscribes to level-progress and game-state events, sorts the attached effect components, spawns
 * prefab visuals and hides the node; Start registers it with NodeManager; the first GameStart
 * builds the connections once and fades the node in; OnDestroy undoes the registration and
 * subscriptions. Discovery state lives in Controller.found and picks the Discovered or
 * Undiscovered colours used by the fade, discover and reset paths. The remaining members serve
 * editor tools and movement code: elevator building, ID labels, list cleanup and per-neighbour
 * direction vectors.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.SceneManagement;
using System;
using Cinemachine;
using UnityEngine.UI;

namespace Evdarel
{
    /// <summary>
    /// Implements INode, so movement and manager code can reach connections, effects and transforms
    /// through the interface; node data comes from NodeModel and connection logic from
    /// NodeController.
    /// </summary>
    public class NodeView : BaseView<NodeModel, NodeController<NodeModel>>, INode
    {
        [Header("ProgressSettings")]
        public bool isUnreachable;
        public bool IsUnreachable { get { return isUnreachable; } }

        /// <summary>
        /// Written by SetNodeID and shown as "#id" on the ID canvas; hidden in the inspector so it
        /// is only set from code.
        /// </summary>
        [HideInInspector]
        public int nodeIdentity;
        public int NodeIdentity { get => nodeIdentity; set => nodeIdentity = value; }   

        [Header("Needs Sorting")]
        public bool NoVisuals = false;
        public Transform myTransform;
        public Transform MyTransform { get { return myTransform; } }
        /// <summary>
        /// Private and never reassigned in this class, so every node is hidden in Awake, and
        /// SetUpNodes passes true as onlyVisual for each connection.
        /// </summary>
        private bool HiddenOnStart = true;
        /// <summary>
        /// Private and never reassigned in this class, so Awake always calls setUpModelVisuals,
        /// which itself still honours NoVisuals.
        /// </summary>
        private bool UseModelVisuals = true;

        /// <summary>
        /// When set, LateUpdate rewrites this node's line endpoints every frame, for nodes whose
        /// transforms move at runtime.
        /// </summary>
        public bool AlwaysUpdateLineRenderer;

        /// <summary>
        /// Designer-authored neighbour list. It only becomes NodeConnection objects in
        /// Controller.Connections through SetUpNodes or UpdateAllConnections, so editing it at
        /// runtime changes nothing until one of those runs.
        /// </summary>
        public List<NodeView> ConnectedNodes;
        public Color CurrentColor { get { return Controller.CurrentColor; } }
        public bool IsOneWay { get { return runtimeModel.IsOneWay; } }

        /// <summary>
        /// Awake sets the partner's warpNode back to this node so the link works in both
        /// directions, and Start spawns the transport visual when it is set.
        /// </summary>
        public NodeView warpNode;
        public NodeView WarpNode { get { return warpNode; } set { warpNode = value; } }

        public List<NodeConnection> Connections { get { return Controller.Connections; } }
        /// <summary>
        /// Each of these filtered properties builds a new list on every call, so adding to or
        /// removing from the result leaves Connections unchanged; store the result rather than
        /// reading it repeatedly inside loops.
        /// </summary>
        public List<NodeConnection> ForwardConnections { get { return Connections.Where(c => c.isBackConnection == false).ToList(); } }
        public List<NodeConnection> BackConnections { get { return Connections.Where(c => c.isBackConnection == true).ToList(); } }
        public List<NodeConnection> PassableConnections { get { return Connections.Where(c => c.Passable == true).ToList(); } }

        /// <summary>
        /// Does nothing while already hidden, so repeated calls never restart the fade. Any running
        /// fade, in or out, is stopped first so that two coroutines never write colours to the same
        /// renderers in one frame.
        /// </summary>
        public void FadeOut(float duration)
        {
            if (hidden) return;
            if (fadeRoutine != null) StopCoroutine(fadeRoutine);
            hidden = true;
            fadeRoutine = fadeOutRoutine(duration);
            StartCoroutine(fadeRoutine);
        }
        /// <summary>
        /// Mesh renderers are switched off instead of faded. Line and sprite renderers are lerped
        /// from a start colour to the same colour with alpha 0. Every renderer of a kind fades from
        /// the colour sampled on the first renderer of that kind.
        /// </summary>
        private IEnumerator fadeOutRoutine(float duration)
        {
            float f = 0;
            float l = 0;
            MeshRenderer[] meshrenderers = MyTransform.gameObject.GetComponentsInChildren<MeshRenderer>();
            SpriteRenderer[] spriterenderers = MyTransform.gameObject.GetComponentsInChildren<SpriteRenderer>();
            LineRenderer[] connectedLines = getConnectedLineRenderers();
            Color originMeshCol = CurrentColor;
            // The mesh start colour is read only when the shader exposes _Color, because reading
            // material.color on a shader without it has no defined value.
            if (meshrenderers != null && meshrenderers.Length > 0 && meshrenderers[0].material.HasProperty("_Color"))
            {
                originMeshCol = meshrenderers[0].material.color;
            }
            Color originLineCol = CurrentColor;
            // Start colour for lines: _Tint first, then _TintColor. When neither exists, the
            // discovered or undiscovered model colour is used, chosen by the found state.
            if (connectedLines != null && connectedLines.Length > 0)
            {
                if (connectedLines[0].material.HasProperty("_Tint"))
                {
                    originLineCol = connectedLines[0].material.GetColor("_Tint");
                }
                else if (connectedLines[0].material.HasProperty("_TintColor"))
                {
                    originLineCol = connectedLines[0].material.GetColor("_TintColor");
                }
                else
                {
                    originLineCol = Controller.found ? Model.Discovered : Model.Undiscovered;
                }
            }

            Color originSpriteCol = Color.white;
            if (spriterenderers != null && spriterenderers.Length > 0)
            {
                originSpriteCol = spriterenderers[0].material.color;
            }

            Color targetSpriteCol = originSpriteCol;
            targetSpriteCol.a = 0;
            Color targetMeshCol = originMeshCol;
            targetMeshCol.a = 0;
            Color targetLineCol = originLineCol;
            targetLineCol.a = 0;

            // Example: with duration 0.5 and frames of 0.1 s, l takes 0, 0.2, 0.4, 0.6 and 0.8,
            // and the snap after the loop sets alpha to exactly 0. With the 0.01 used in Awake,
            // one frame usually passes at l = 0 before the snap.
            while (f < duration)
            {
                l = Mathf.InverseLerp(0, duration, f);

                if (meshrenderers != null)
                {
                    foreach (MeshRenderer mr in meshrenderers)
                    {
                        mr.enabled = false;
                    }
                }
                foreach (LineRenderer linerend in connectedLines)
                {
                    if (linerend == null) continue;
                    linerend.material.color = Color.Lerp(originLineCol, targetLineCol, l);
                    linerend.startColor = Color.Lerp(originLineCol, targetLineCol, l);
                    linerend.endColor = Color.Lerp(originLineCol, targetLineCol, l);
                }

                foreach (SpriteRenderer sr in spriterenderers)
                {
                    if (sr == null) continue;
                    sr.color = Color.Lerp(originSpriteCol, targetSpriteCol, l);
                    sr.material.color = Color.Lerp(originSpriteCol, targetSpriteCol, l);
                }

                // Time is advanced only after the yield, so the first frame always draws l = 0,
                // and a zero duration skips the loop and goes straight to the final colours.
                yield return null;
                f += Time.deltaTime;
            }
            // Writes the exact target colours, because the last l inside the loop is below 1 and
            // would leave lines and sprites faintly visible.
            foreach (LineRenderer linerend in connectedLines)
            {
                if (linerend == null) continue;
                linerend.material.color = targetLineCol;
                linerend.startColor = targetLineCol;
                linerend.endColor = targetLineCol;
            }

            foreach (SpriteRenderer sr in spriterenderers)
            {
                if (sr == null) continue;
                sr.color = targetSpriteCol;
                sr.material.color = targetSpriteCol;
            }

            yield return null;
        }

        /// <summary>
        /// Mirror of FadeOut: it runs only while hidden, clears the flag at once, and replaces any
        /// running fade coroutine.
        /// </summary>
        public void FadeIn(float duration)
        {
            if (!hidden) return;
            if (fadeRoutine != null) StopCoroutine(fadeRoutine);
            hidden = false;
            fadeRoutine = fadeInRoutine(duration);
            StartCoroutine(fadeRoutine);
        }
        /// <summary>
        /// Fades lines and sprites from their current colours at alpha 0 up to the model colour
        /// that matches the found state, and re-enables mesh renderers every frame.
        /// </summary>
        private IEnumerator fadeInRoutine(float duration)
        {
            float f = 0;
            float l = 0;

            MeshRenderer[] meshrenderers = MyTransform.gameObject.GetComponentsInChildren<MeshRenderer>();
            SpriteRenderer[] spriterenderers = MyTransform.gameObject.GetComponentsInChildren<SpriteRenderer>();
            // Defaults to an empty array so the length checks below still work when Connections is
            // null.
            LineRenderer[] connectedLines = new LineRenderer[0];
            if (Connections != null)
            {
                connectedLines = getConnectedLineRenderers();
            }

            Color originMeshCol = Color.white;
            if (meshrenderers.Length > 0 && meshrenderers[0].material.HasProperty("_Color"))
            {
                originMeshCol = meshrenderers[0].material.color;
            }
            Color originLineCol = Color.white;
            if (connectedLines.Length > 0)
            {
                if (connectedLines[0].material.HasProperty("_Tint"))
                {
                    originLineCol = connectedLines[0].material.GetColor("_Tint");
                }
                else if (connectedLines[0].material.HasProperty("_TintColor"))
                {
                    originLineCol = connectedLines[0].material.GetColor("_TintColor");
                }
                else if (connectedLines[0].material.HasProperty("_Color"))
                {
                    originLineCol = connectedLines[0].material.color;
                }
                else
                {
                    originLineCol = Controller.found ? Model.Discovered : Model.Undiscovered;
                }
            }

            Color originSpriteCol = Color.white;
            if (spriterenderers != null && spriterenderers.Length > 0)
            {
                originSpriteCol = spriterenderers[0].material.color;
            }

            // The start colours get alpha 0 while the targets keep the model colour's own alpha,
            // so everything appears from fully transparent.
            Color targetSpriteCol = Controller.found ? Model.Discovered : Model.Undiscovered;
            originSpriteCol.a = 0;
            Color targetMeshCol = Controller.found ? Model.Discovered : Model.Undiscovered;
            originMeshCol.a = 0;
            originLineCol.a = 0;

            while (f < duration)
            {
                l = Mathf.InverseLerp(0, duration, f);

                foreach (MeshRenderer mr in meshrenderers)
                {
                    if (mr == null) continue;
                    mr.enabled = true;
                }

                // A found node only recolours lines whose target is also found, which leaves lines
                // toward undiscovered neighbours as they are. An unfound node sets every line to
                // the undiscovered colour.
                if (found)
                {
                    foreach (NodeConnection conn in Connections)
                    {
                        if (conn.MyLineRenderer == null) continue;
                        if (conn.targetNode.Found)
                        {
                            conn.MyLineRenderer.material.color = Color.Lerp(originLineCol, runtimeModel.Discovered, l);
                            conn.MyLineRenderer.startColor = Color.Lerp(originLineCol, runtimeModel.Discovered, l);
                            conn.MyLineRenderer.endColor = Color.Lerp(originLineCol, runtimeModel.Discovered, l);
                        }
                    }
                }
                else
                {
                    foreach (NodeConnection conn in Connections)
                    {
                        if (conn.MyLineRenderer == null) continue;
                        conn.MyLineRenderer.material.color = Color.Lerp(originLineCol, runtimeModel.Undiscovered, l);
                        conn.MyLineRenderer.startColor = Color.Lerp(originLineCol, runtimeModel.Undiscovered, l);
                        conn.MyLineRenderer.endColor = Color.Lerp(originLineCol, runtimeModel.Undiscovered, l);
                    }
                }

                foreach (SpriteRenderer sr in spriterenderers)
                {
                    if (sr == null) continue;
                    sr.color = Color.Lerp(originSpriteCol, targetSpriteCol, l);
                    sr.material.color = Color.Lerp(originSpriteCol, targetSpriteCol, l);
                }

                yield return null;
                f += Time.deltaTime;
            }
            // Snaps to the final colours with the same found and target-found rules as the loop,
            // since the last lerp step stays below 1.
            if (found)
            {
                foreach (NodeConnection conn in Connections)
                {
                    if (conn.MyLineRenderer == null) continue;
                    if (conn.targetNode.Found)
                    {
                        conn.MyLineRenderer.material.color = runtimeModel.Discovered;
                        conn.MyLineRenderer.startColor = runtimeModel.Discovered;
                        conn.MyLineRenderer.endColor = runtimeModel.Discovered;
                    }
                }
            }
            else
            {
                foreach (NodeConnection conn in Connections)
                {
                    if (conn.MyLineRenderer == null) continue;
                    conn.MyLineRenderer.material.color = runtimeModel.Undiscovered;
                    conn.MyLineRenderer.startColor = runtimeModel.Undiscovered;
                    conn.MyLineRenderer.endColor = runtimeModel.Undiscovered;
                }
            }

            foreach (SpriteRenderer sr in spriterenderers)
            {
                if (sr == null) continue;
                sr.color = targetSpriteCol;
                sr.material.color = targetSpriteCol;
            }
        }


        /// <summary>
        /// Returns only connections that have a line renderer, so callers can index the result
        /// without null checks. An empty Connections list gives an empty array.
        /// </summary>
        private LineRenderer[] getConnectedLineRenderers()
        {
            List<LineRenderer> renderers = new List<LineRenderer>();
            foreach (NodeConnection nc in Connections)
            {
                if (nc.MyLineRenderer == null) continue;
                renderers.Add(nc.MyLineRenderer);
            }
            return renderers.ToArray();
        }

        public float NodeNormalAngle { get { return nodeNormalAngle; } }

        private void resetNodeVisualisations()
        {
        }

        /// <summary>
        /// Matches on the target's visual transform, not on the node object, and returns at the
        /// first hit. Back connections count as well.
        /// </summary>
        public bool HasConnection(Transform t)
        {
            foreach (NodeConnection c in Connections)
            {
                if (c.targetNode.MyTransform.Equals(t))
                {
                    return true;
                }
            }
            return false;
        }

        public enum VerticalNodeDirection
        {
            UPWARDS, DOWNWARDS
        }

        public enum NodeAlignmentEnum { PLANAR, VERTICAL }
        [Header("Animator Infos")]
        public NodeAlignmentEnum nodeAlignment;
        public NodeAlignmentEnum NodeAlignment { get { return nodeAlignment; } }
        public enum InsideOutsideEnum
        {
            OUTDOOR, INDOOR
        }
        public InsideOutsideEnum NodeLocation;
        public enum PathPositionEnum
        {
            NONE, BOTTOM, TOP
        }
        public PathPositionEnum PathPosition;
        /// <summary>
        /// Angle in degrees, limited to 0–359 in the inspector and read through NodeNormalAngle.
        /// </summary>
        [Range(0f, 359f)]
        public float nodeNormalAngle;
        private bool isSafeNode;

        [HideInInspector]
        public bool VisualizeConnections;
        [HideInInspector]
        public bool VisualizeNodeRings;
        [HideInInspector]
        public bool VisualizeNodeEffects;

        private RendererCollector RC;
 
        /// <summary>
        /// Skips lines whose start alpha is below 0.1, so hidden or faded connections keep their
        /// look. A positive dir picks the forward material, and zero or negative picks the backward
        /// one.
        /// </summary>
        private void Visualize(LineRenderer lr, int dir = 1)
        {
            if (lr == null || lr.startColor.a < 0.1f) return;
            if (dir > 0)
            {
                lr.material = runtimeModel.VisualizerLineMaterialForward;
            }
            else
            {
                lr.material = runtimeModel.VisualizerLineMaterialBackward;
            }
            lr.startWidth = runtimeModel.VisualizerLineWidth;
            lr.endWidth = runtimeModel.VisualizerLineWidth;
            lr.colorGradient = runtimeModel.VisualizerLineColorGradient;
        }

        /// <summary>
        /// Restores the normal material, colour, flat gradient and width. It expects an
        /// OffsetAnimation component on the line's GameObject and turns that animation off; lines
        /// below 0.1 alpha are skipped as in Visualize.
        /// </summary>
        private void DeVisualize(LineRenderer lr)
        {
            if (lr == null || lr.startColor.a < 0.1f) return;
            lr.GetComponent<OffsetAnimation>().enabled = false;
            lr.material = runtimeModel.LineMaterial;
            lr.material.color = CurrentColor;
            lr.colorGradient = GetGradientFromColor(CurrentColor);
            lr.startWidth = runtimeModel.LineWidth;
            lr.endWidth = runtimeModel.LineWidth;
        }

        /// <summary>
        /// Recolours the connection in both directions between this node and the player's previous
        /// node with the previous node's colour, so the path just walked takes that colour on both
        /// sides. It is skipped while this node is hidden or when the player has no previous node.
        /// </summary>
        private void CheckForlinesInbetween()
        {
            if (GameView.Instance.Player.LastNode != null && !hidden)
            {
                NodeConnection c = Connections.Find(nc => nc.targetNode.Equals(GameView.Instance.Player.LastNode));
                if (c != null)
                {
                    c.UpdateColor(GameView.Instance.Player.LastNode.CurrentColor);
                }
                NodeConnection b = GameView.Instance.Player.LastNode.Connections.Find(nc => nc.targetNode.Equals(this));
                if (b != null)
                {
                    b.UpdateColor(GameView.Instance.Player.LastNode.CurrentColor); 
                }
            }
        }

        /// <summary>
        /// Waits delay seconds, 0.5 by default, then runs Discover. The coroutine runs on this
        /// component, so disabling the GameObject before the delay ends cancels it.
        /// </summary>
        public void LateDiscover(float delay = 0.5f)
        {
            StartCoroutine(lateDiscoverRoutine(delay));
        }
        private IEnumerator lateDiscoverRoutine(float delay = 0.5f)
        {
            yield return new WaitForSeconds(delay);
            Discover();
        }

        public void Discover()
        {
            // Runs before the found check, so even a node that is already discovered recolours the
            // line toward the player's previous node.
            CheckForlinesInbetween();
            if (found) return;
            Controller.found = true;
            SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer sr in renderers)
            {
                // Sprites on GameObjects whose name contains "DontColorize" keep their own colour
                // on discovery.
                if (sr.gameObject.name.Contains("DontColorize")) continue;
                sr.color = CurrentColor;
                sr.material.color = CurrentColor;
            }

            // The found event and the progress entry are raised only on the first discovery,
            // because of the early return above. Progress stores the GameObject name, which
            // onLevelProgressLoaded later matches.
            NodeManager.Instance.TriggerNodeFoundEvent();
            LevelProgress.CurrentProgress.AddDiscoveredNode(gameObject.name);
        }

        /// <summary>
        /// Removes every connection from both ends. Each target removes its connection back to this
        /// node with includeBackConnection false, which only edits the target's own lists, so this
        /// node's Connections does not change while it is being looped over.
        /// </summary>
        public void ClearAllConnections()
        {
            foreach (NodeConnection nc in Connections)
            {
                nc.targetNode.RemoveConnectedNode(this);
                // A back connection has no line renderer.
                if (nc.MyLineRenderer == null) continue;
                // Destroy is deferred to the end of the frame, so reading
                // MyLineRenderer.gameObject right after it still works; the component and its
                // GameObject are both destroyed.
                Destroy(nc.MyLineRenderer);
                Destroy(nc.MyLineRenderer.gameObject);
            }
            // Clears both the authoring list and the runtime list, so a later SetUpNodes or
            // UpdateAllConnections on this node finds nothing to rebuild.
            ConnectedNodes.Clear();
            Controller.Connections.Clear();
        }

        /// <summary>
        /// Adds a controller connection for each non-null neighbour that has none yet; neighbours
        /// that already have a connection are left as they are.
        /// </summary>
        public void UpdateAllConnections()
        {
            foreach (NodeView n in ConnectedNodes)
            {
                if (n == null) continue;
                if (Controller.Connections.Find(nc => nc.targetNode.Equals(n)) == null)
                {
                    Controller.ConnectNode(n);
                }
            }
        }

        /// <summary>
        /// Builds a flat gradient: both colour keys and both alpha keys hold the same value.
        /// Example: (1, 0, 0, 0.5) gives a half-transparent red along the whole line.
        /// </summary>
        public static Gradient GetGradientFromColor(Color col)
        {
            Gradient grad = new Gradient();
            GradientColorKey[] gck = new GradientColorKey[2];
            gck[0] = new GradientColorKey(col, 0);
            gck[1] = new GradientColorKey(col, 1);

            GradientAlphaKey[] gak = new GradientAlphaKey[2];
            gak[0] = new GradientAlphaKey(col.a, 0);
            gak[1] = new GradientAlphaKey(col.a, 1);

            grad.SetKeys(gck, gak);
            return grad;
        }

        public DistanceShaderPlayerData DistanceAlpha { get { return DSPD; } }

        #region INode Interface Methods

        DistanceShaderPlayerData DSPD;

        /// <summary>
        /// Creates the list on first use so nodes made with AddComponent, whose list starts null,
        /// can still gain neighbours.
        /// </summary>
        public void AddConnectedNode(NodeView n)
        {
            if (ConnectedNodes == null)
            {
                ConnectedNodes = new List<NodeView>();
            }
            ConnectedNodes.Add(n);
        }

        /// <summary>
        /// Removes this node's connection to n: its line component and GameObject are destroyed,
        /// and the entries are removed from Connections and ConnectedNodes. The GameObject is
        /// cached before Destroy. With includeBackConnection the same cleanup runs on n's side for
        /// its connection back to this node. Nothing happens when n is null or this node's list is
        /// null.
        /// </summary>
        public void RemoveConnectedNode(NodeView n, bool includeBackConnection = false)
        {
            if (ConnectedNodes != null && n != null)
            {
                NodeConnection nc = Connections.Find(c => c.targetNode.Equals(n));
                if (nc != null && nc.MyLineRenderer != null)
                {
                    GameObject g = nc.MyLineRenderer.gameObject;
                    Destroy(nc.MyLineRenderer);
                    Destroy(g);
                }
                Connections.Remove(nc);
                ConnectedNodes.Remove(n);
            }
            if (includeBackConnection && ConnectedNodes != null && n != null)
            {
                NodeConnection nc = n.Connections.Find(c => c.targetNode.Equals(this));
                if (nc != null && nc.MyLineRenderer != null)
                {
                    GameObject g = nc.MyLineRenderer.gameObject;
                    Destroy(nc.MyLineRenderer);
                    Destroy(g);
                }
                n.Connections.Remove(nc);
                if (n.ConnectedNodes.Contains(this))
                {
                    n.ConnectedNodes.Remove(this);
                }
            }
        }

        #endregion

        public bool Found { get { return found; } }
        private bool found { get { return Controller.found; } }
        public bool NodeFound { get { return Controller.found; } }
        public List<NodeEffect> TimedEffectsList { get { return timedEffectsList; } }
        public List<NodeView> nodesToUseByPass;
        public List<NodeView> NodesToUseByPass { get { return nodesToUseByPass; } }
        [HideInInspector]
        public bool autoconnecting = false;
        private bool selectedNode = false;
       
        public Vector3 handlePos;
        public bool UseInBetweenHandle = false;

        public Vector3 HandlePos {
            get { return handlePos; }
            set { handlePos = value; }
        }

        public bool IsSafeNode { get { return isSafeNode; } set { isSafeNode = value; } }

        protected bool setUp = false;
        NodeManager nm;

        private bool hidden;
        public bool Hidden { get { return hidden; } }
        private IEnumerator fadeRoutine;

        private Animator warpAnimator;
        public Animator WarpAnimator { get { return warpAnimator; } }

        protected Color originalNodeColor = new Color();
        private List<AbilityNodeEffect> abilityNodeEffects;
        private List<NodeEffect> nodeEffects;
        private List<NodeEffect> nodeEffectsOnArrival;
        private List<NodeEffect> nodeEffectsImmediately;
        private List<NodeEffect> timedEffectsList;

        private GameObject nodeIDCanvas;
        public GameObject NodeIDCanvas { get { return nodeIDCanvas; } }

        public void SetNodeID(int id)
        {
            nodeIdentity = id;
        }

        public void SetUpNodeIDVisualisation()
        {
            GameObject toSpawn = Resources.Load("NodeIDCanvas", typeof(GameObject)) as GameObject;
            nodeIDCanvas = Instantiate(toSpawn, myTransform.position, myTransform.rotation);
            nodeIDCanvas.GetComponentInChildren<Text>().text = "#" + nodeIdentity.ToString();
            nodeIDCanvas.transform.SetParent(myTransform);
            UpdateNodeIDVisualisation();
        }

        public void UpdateNodeIDVisualisation()
        {
            nodeIDCanvas.SetActive(NodeManager.Instance.IdentityVisible);
        }

        #region Standard Events
        void onGameStateChanged(GameController.State e)
        {
         
        }
        #endregion

        /// <summary>
        /// Looks for the A to B connection first and falls back to B to A when that one is missing
        /// or has no line, so it returns the renderer from whichever side drew it. It returns null
        /// when neither side yields one.
        /// </summary>
        public static LineRenderer GetLineRenderer(NodeView nodeA, NodeView nodeB)
        {
            LineRenderer rend = null;
            NodeConnection nc = nodeA.Connections.Find(c => c.targetNode.Equals(nodeB));
            if (nc == null || nc.MyLineRenderer == null) nc = nodeB.Connections.Find(c => c.targetNode.Equals(nodeA));
            if (nc != null)
            {
                rend = nc.MyLineRenderer;
            }
            return rend;
        }

        /// <summary>
        /// Spawns model prefabs under the visual transform, one per attached effect type that has a
        /// matching prefab. Each prefab is reset to local scale one and identity rotation, and each
        /// first sprite is tinted undiscovered.
        /// </summary>
        void setUpModelVisuals()
        {
            if (!NoVisuals)
            {
                Vector3 placement = Vector3.zero;
                if (WarpNode != null)
                {
                    // Warp nodes lift every addition by 0.135 units so it sits above the transport
                    // visual placed in Start.
                    placement += new Vector3(0, 0.135f, 0);                   
                }

                if (runtimeModel.NodeBase != null)
                {
                    GameObject g1 = Instantiate(runtimeModel.NodeBase, this.transform.position, Quaternion.identity);
                    g1.transform.SetParent(myTransform);
                    g1.transform.localScale = Vector3.one;
                    g1.transform.localPosition = placement;
                    g1.transform.localRotation = Quaternion.identity;
                    if (g1.GetComponentInChildren<SpriteRenderer>() != null) g1.GetComponentInChildren<SpriteRenderer>().color = runtimeModel.Undiscovered;
                }

                if (GetComponent<CheckPointNodeEffect>() != null && runtimeModel.CheckpointAddition != null)
                {
                    GameObject g1CP = Instantiate(runtimeModel.CheckpointAddition, this.transform.position, Quaternion.identity);
                    g1CP.transform.SetParent(myTransform);
                    g1CP.transform.localScale = Vector3.one;
                    g1CP.transform.localPosition = placement;
                    g1CP.transform.localRotation = Quaternion.identity;
                    if (g1CP.GetComponentInChildren<SpriteRenderer>() != null) g1CP.GetComponentInChildren<SpriteRenderer>().color = runtimeModel.Undiscovered;

                }

                if (GetComponent<HideNodeEffect>() != null && runtimeModel.HideAddition != null)
                {
                    GameObject g2 = Instantiate(runtimeModel.HideAddition, this.transform.position, Quaternion.identity);
                    g2.transform.SetParent(myTransform);
                    g2.transform.localScale = Vector3.one;
                    g2.transform.localPosition = placement;
                    g2.transform.localRotation = Quaternion.identity;
                    if (g2.GetComponentInChildren<SpriteRenderer>() != null) g2.GetComponentInChildren<SpriteRenderer>().color = runtimeModel.Undiscovered;

                }
                // Because && binds tighter than ||, this reads as (ChangeSpeedNodeEffect with
                // AutoProceed and an AutoRunAddition prefab) or (AutoRunNodeEffect and an
                // AutoRunAddition prefab). Either case spawns the same auto-run prefab once.
                if (GetComponent<ChangeSpeedNodeEffect>()!=null  && GetComponent<ChangeSpeedNodeEffect>().AutoProceed && runtimeModel.AutoRunAddition != null || GetComponent<AutoRunNodeEffect>() != null && runtimeModel.AutoRunAddition != null)
                {
                    GameObject g3 = Instantiate(runtimeModel.AutoRunAddition, this.transform.position, Quaternion.identity);
                    g3.transform.SetParent(myTransform);
                    g3.transform.localScale = Vector3.one;
                    g3.transform.localPosition = placement;
                    g3.transform.localRotation = Quaternion.identity;
                    if (g3.GetComponentInChildren<SpriteRenderer>() != null) g3.GetComponentInChildren<SpriteRenderer>().color = runtimeModel.Undiscovered;
                }
                // The warp prefab's sprites are not tinted, unlike the other additions.
                if (WarpNode != null && runtimeModel.WarpAddition != null)
                {
                    GameObject warpElement = Instantiate(runtimeModel.WarpAddition, this.transform.position, Quaternion.identity);
                    warpElement.transform.SetParent(myTransform);
                    warpElement.transform.localScale = Vector3.one;
                    warpElement.transform.localPosition = placement;
                    warpElement.transform.localRotation = Quaternion.identity;
                }
            }
        }

        /// <summary>
        /// Sorts the attached NodeEffect components into lists. Effects needing arrival go to the
        /// arrival list. Effects with LinearTriggerPos 0 and no arrival need go to the immediate
        /// list. Effects whose LinearTriggerPos is neither 0 nor 1 go to the timed list. Example:
        /// 0.5 with NeedsArrivalToEnable true lands in both the arrival and timed lists, while 1
        /// with no arrival need lands in none.
        /// </summary>
        public void UpdateNodeEffects()
        {
            nodeEffects = GetComponents<NodeEffect>().ToList();
            abilityNodeEffects = GetComponents<AbilityNodeEffect>().ToList();
            nodeEffectsOnArrival = nodeEffects.Where(n => n.NeedsArrivalToEnable).ToList();
            nodeEffectsImmediately = nodeEffects.Where(n => !n.NeedsArrivalToEnable && n.LinearTriggerPos == 0).ToList();
            timedEffectsList = new List<NodeEffect>();
            foreach (NodeEffect n in nodeEffects)
            {
                if (n == null) continue;
                if (n.LinearTriggerPos != 0 && n.LinearTriggerPos != 1) timedEffectsList.Add(n);
            }
        }

        /// <summary>
        /// Builds an elevator from the ElevatorWrapper resource between this node (bottom) and the
        /// first connected node (top), with the platform starting at the top. It expects the prefab
        /// to have "upperNode" and "lowerNode" children, a MovableObjectView and a Path of at least
        /// two nodes.
        /// </summary>
        public void ReplaceWithElevatorTop()
        {
            if (ConnectedNodes == null || ConnectedNodes.Count < 1 || ConnectedNodes.First() == null)
            {
                Debug.Log("No Connected Nodes defined. Could not create Elevator");
                return;
            }

            GameObject g = Resources.Load("ElevatorWrapper", typeof(GameObject)) as GameObject;
            GameObject elevInst = Instantiate(g, transform.position, Quaternion.identity);
            // The true flag keeps the world position, so the wrapper stays on this node under the
            // new parent.
            elevInst.transform.SetParent(transform.parent, true);
            MovableObjectView mov = elevInst.GetComponentInChildren<MovableObjectView>();
            mov.AllowedNodes.Add(this);
            mov.AllowedNodes.Add(ConnectedNodes.First());

            GameObject upperParent = elevInst.transform.Find("upperNode").gameObject;
            GameObject lowerParent = elevInst.transform.Find("lowerNode").gameObject;

            upperParent.transform.position = ConnectedNodes.First().transform.position;
            // Moves the platform to the top and swaps the two path entries so the path, and
            // StartNode, begin at the upper end.
            mov.transform.position = upperParent.transform.position;          
            NodeView n = mov.Path[0];
            mov.Path[0] = mov.Path[1];
            mov.Path[1] = n;
            mov.StartNode = mov.Path[0];

            lowerParent.transform.position = transform.position;
        }

        /// <summary>
        /// Same as ReplaceWithElevatorTop, but the platform and the path order stay as the prefab
        /// has them.
        /// </summary>
        public void ReplaceWithElevatorBottom()
        {
            if (ConnectedNodes == null || ConnectedNodes.Count < 1 || ConnectedNodes.First() == null)
            {
                Debug.Log("No Connected Nodes defined. Could not create Elevator");
                return;
            }

            GameObject g = Resources.Load("ElevatorWrapper", typeof(GameObject)) as GameObject;
            GameObject elevInst = Instantiate(g, transform.position, Quaternion.identity);
            elevInst.transform.SetParent(transform.parent, true);
            MovableObjectView mov = elevInst.GetComponentInChildren<MovableObjectView>();
            mov.AllowedNodes.Add(this);
            mov.AllowedNodes.Add(ConnectedNodes.First());

            GameObject upperParent = elevInst.transform.Find("upperNode").gameObject;
            GameObject lowerParent = elevInst.transform.Find("lowerNode").gameObject;

            upperParent.transform.position = ConnectedNodes.First().transform.position;
            lowerParent.transform.position = transform.position;
        }

        /// <summary>
        /// Assembles an elevator by hand: two ObjectNodeView end points, a cube platform that
        /// carries its own NodeView, and a TerminalView driven by an AutoTerminalNodeEffect on that
        /// node. It expects at least one connected node, and finally clears this node's neighbour
        /// list.
        /// </summary>
        public void ReplaceWithElevator_Old()
        {
            GameObject go = new GameObject("Elevator System");
            go.transform.position = transform.position;

            GameObject go1 = new GameObject("Elevator Bottom");
            // New objects stay inactive until every field is assigned, because Unity delays Awake
            // on an inactive GameObject until it is activated.
            go1.SetActive(false);
            ObjectNodeView onv = go1.AddComponent<ObjectNodeView>();
            onv.myTransform = go1.transform;

            GameObject go2 = new GameObject("Elevator Top");
            go2.SetActive(false);
            ObjectNodeView onv2 = go2.AddComponent<ObjectNodeView>();
            onv2.myTransform = go2.transform;

            go2.transform.position = ConnectedNodes.First().myTransform.position;
            go1.transform.position = myTransform.position;

            onv.ConnectedNodes = new List<NodeView>();
            onv.ConnectedNodes.Add(onv2);

            GameObject platform = GameObject.CreatePrimitive(PrimitiveType.Cube);
            platform.name = "ElevatorPlatform";
            platform.transform.localScale = new Vector3(1f, 0.2f, 1f);
            platform.SetActive(false);
            platform.transform.position = go1.transform.position;          
            MovableObjectView mov = platform.AddComponent<MovableObjectView>();
            mov.StartNode = onv;
            mov.Path = new NodeView[2];
            mov.Path[0] = onv;
            mov.Path[1] = onv2;

            GameObject go4 = new GameObject("Elevator Node");
            go4.SetActive(false);
            go4.transform.SetParent(platform.transform, true);
            // The node riding on the platform sits 0.4 units above the platform's pivot and is
            // listed in DynamicNodesOnMovable so it moves with it.
            go4.transform.localPosition = new Vector3(0, 0.4f, 0);
            NodeView n = go4.AddComponent<NodeView>(); 
            n.myTransform = go4.transform;
            mov.DynamicNodesOnMovable = new List<NodeView>();
            mov.DynamicNodesOnMovable.Add(n);
            mov.AllowedNodes = new List<NodeView>();
            mov.AllowedNodes.Add(onv);
            mov.AllowedNodes.Add(onv2);
            mov.CheckOnStart = true;

            GameObject go3 = new GameObject("TerminalActor");
            go3.SetActive(false);
            go3.transform.SetParent(go.transform, true);
            TerminalView tv = go3.AddComponent<TerminalView>();
            if (tv.ControllingMovable == null) { tv.ControllingMovable = new List<MovableObjectView>(); }
            tv.ControllingMovable.Add(mov);
            // The terminal is placed 30 units below the system root.
            go3.transform.localPosition = new Vector3(0, -30f, 0);

            AutoTerminalNodeEffect ate = go4.AddComponent<AutoTerminalNodeEffect>();
            ate.TerminalToActivate = tv;  

            go1.transform.SetParent(go.transform, true);
            go2.transform.SetParent(go.transform, true);
            platform.transform.SetParent(go.transform, true);
            platform.transform.SetParent(go.transform, true);
            go1.SetActive(true);
            go2.SetActive(true);
            platform.SetActive(true);
            go4.SetActive(true);
            go3.SetActive(true);
          
            go.transform.SetParent(transform.parent);
            ConnectedNodes.Clear();         
        }

        /// <summary>
        /// The warp back-link is set before base.Awake, and Controller is first used only after
        /// base.Awake. The effect lists are built here, so the Do and Check methods below depend on
        /// Awake having run.
        /// </summary>
        public override void Awake()
        {
            LevelProgress.OnProgressLoaded += onLevelProgressLoaded;

            DSPD = gameObject.AddComponent<DistanceShaderPlayerData>();

            if (WarpNode != null)
            {
                WarpNode.WarpNode = this;
            }         
            base.Awake();
            Controller.HandlePos = handlePos;
            Controller.LinkVisuals(MyTransform);
            Controller.NodesToUseByPass = nodesToUseByPass;
            UpdateNodeEffects();
            // Nodes with a HideNodeEffect are marked safe.
            if (GetComponent<HideNodeEffect>() != null)
            {
                //this node should stay safe for reset
                isSafeNode = true;
            }
            GameController.OnGameStateChanged += onGameStateChanged;

            if (UseModelVisuals)
            {
                setUpModelVisuals();
            }
            //Hides Element on startup (so it can appear)
            if (HiddenOnStart)
            {
                // hidden starts false, so this first FadeOut always passes its guard. The short
                // duration makes the hide happen within about a frame.
                FadeOut(0.01f);
            }
        }

        private bool IntroOver = false;

        bool progressLoaded = false;
        /// <summary>
        /// Acts only when the saved checkpoint name contains "Node". It discovers this node if its
        /// name is in the saved node data, and if this node is the checkpoint itself it moves the
        /// player here, restarts the player's movement from here and aborts the running animation.
        /// </summary>
        private void onLevelProgressLoaded()
        {
            if (LevelProgress.CurrentProgress.LastCheckPoint.Contains("Node"))
            {
                if (LevelProgress.CurrentProgress.NodeData.Contains(gameObject.name))
                {
                    Discover();
                    Debug.Log("Discovered Node from Lode");
                }
                // Nodes are matched by GameObject name, so two nodes with the same name would both
                // react to the same checkpoint.
                if (LevelProgress.CurrentProgress.LastCheckPoint == gameObject.name)
                {
                    GameView.Instance.Player.StartNode = this;
                    GameView.Instance.Player.transform.position = this.transform.position;
                    GameView.Instance.Player.GoToOverride(this, true);
                    AnimationEventRelais aer = FindObjectOfType<AnimationEventRelais>();
                    aer.AbortFromLoad();
                }
                progressLoaded = true;
            }
        }

        /// <summary>
        /// Virtual so subclasses can extend registration. The warp visual is spawned here, after
        /// every Awake has set the mutual warp links.
        /// </summary>
        public virtual void Start()
        {
            NodeManager.Instance.RegisterNode(this);
            if (warpNode != null)
            {
                PlaceQTransportVisual();
            }
        }
        /// <summary>
        /// A hard reset clears discovery, undoes the manager's found count once, and recolours
        /// sprites and lines with the reset colour. Unlike Discover, it also recolours sprites
        /// named "DontColorize". The node is hidden again only while the intro has not yet ended.
        /// </summary>
        public override void ResetMe(bool hardreset = false)
        {
            if (hardreset)
            {
                if (Controller.found)
                {
                    NodeManager.Instance.UndoNodeFound();
                }

                Controller.found = false;
                SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();
                foreach (SpriteRenderer sr in renderers)
                {
                    sr.color = CurrentColor;
                    sr.material.color = CurrentColor;
                }

                foreach (NodeConnection nc in Connections)
                {
                    nc.UpdateColor(CurrentColor);
                }
            }
            if (HiddenOnStart && !IntroOver)
            {
                FadeOut(0.01f);
            }
            resetNodeVisualisations();
            base.ResetMe(hardreset);
        }

        /// <summary>
        /// Connections are built at most once, guarded by setUp. The fade-in happens only on the
        /// first GameStart, because IntroOver stays true afterwards, which also stops ResetMe from
        /// hiding the node again.
        /// </summary>
        public override void GameStart()
        {
            if (!setUp) SetUpNodes();
            
            //Hides Element on startup (so it can appear)
            if (HiddenOnStart && !IntroOver)
            {
                IntroOver = true;
                FadeIn(0.01f);
                // The fade coroutine keeps running over the next frames, so its final sprite and
                // line colours are written after these.
                SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();
                foreach (SpriteRenderer sr in renderers)
                {
                    sr.color = CurrentColor;
                    sr.material.color = CurrentColor;
                }
                // Lines are tinted by the neighbour's found state, not this node's.
                foreach (NodeConnection nc in Connections)
                {
                    if (nc.targetNode.Found)
                    {
                        nc.UpdateColor(runtimeModel.Discovered);
                    }
                    else
                    {
                        nc.UpdateColor(runtimeModel.Undiscovered);
                    }
                }
            }
            base.GameStart();
        }

        /// <summary>
        /// Runs the arrival effects first and the immediate effects second; empty or missing lists
        /// are skipped.
        /// </summary>
        public void DoAllEffects(IActor actor)
        {    
            if (nodeEffectsOnArrival != null && nodeEffectsOnArrival.Count > 0)
            {
                Controller.DoEffect(nodeEffectsOnArrival, actor);
            }
            if (nodeEffectsImmediately != null && nodeEffectsImmediately.Count > 0)
            {
                Controller.DoEffect(nodeEffectsImmediately, actor);
            }
        }

        public void DoEffectOnArrival(IActor actor)
        {
            if (nodeEffectsOnArrival != null && nodeEffectsOnArrival.Count > 0)
            {
                Controller.DoEffect(nodeEffectsOnArrival, actor);
            }
        }

        /// <summary>
        /// Unlike the Do methods, the two Undo methods pass their list to the controller without
        /// checking it.
        /// </summary>
        public void UndoEffectOnArrival(IActor actor)
        {
            Controller.UndoEffect(nodeEffectsOnArrival, actor);
        }

        public void DoEffectImmediately(IActor actor)
        {
            if (nodeEffectsImmediately != null && nodeEffectsImmediately.Count > 0)
            {
                Controller.DoEffect(nodeEffectsImmediately, actor);
            }
        }

        public void UndoEffectImmediately(IActor actor)
        {
            Controller.UndoEffect(nodeEffectsImmediately, actor);
        }
        public void CheckNodeEffect(IActor actor)
        {
            if (abilityNodeEffects != null && abilityNodeEffects.Count>0)
            {
                Controller.CheckNodeEffect(abilityNodeEffects, actor);
            }
        }
        public void DoAbilityEffects(IActor actor)
        {
            if (abilityNodeEffects != null && abilityNodeEffects.Count > 0)
            {
                Controller.DoAbilityEffect(abilityNodeEffects, actor);
            }
        }
        public void UndoAbilityEffects(IActor actor)
        {
            if (abilityNodeEffects != null && abilityNodeEffects.Count > 0)
            {
                Controller.UndoAbilityEffect(abilityNodeEffects, actor);
            }
        }
        /// <summary>
        /// Turns each non-null neighbour into a controller connection and, unless the node is
        /// one-way, asks the neighbour to add a back connection to this node. It expects
        /// ConnectedNodes to be non-null.
        /// </summary>
        public virtual void SetUpNodes()
        {
            setUp = true;
            
            if (ConnectedNodes.Count > 0)
            {
                foreach (NodeView nv in ConnectedNodes)
                {
                    if (nv != null)
                    {
                        ConnectNode(nv, HiddenOnStart);
                        if (!IsOneWay)
                        {
                            nv.ConnectBackNode(this);
                        }
                    }
                }
            }
            originalNodeColor = runtimeModel.Undiscovered;
        }

        /// <summary>
        /// Loads the Actor_Transport_Entrance resource, centres it on this node, and keeps its
        /// Animator for WarpAnimator.
        /// </summary>
        void PlaceQTransportVisual()
        {

            GameObject toSpawn = Resources.Load("Actor_Transport_Entrance", typeof(GameObject)) as GameObject;
            GameObject transportVisual = Instantiate(toSpawn, this.transform.position, this.transform.rotation);
            transportVisual.transform.SetParent(this.transform, true);
            transportVisual.transform.localPosition = Vector3.zero;
            this.warpAnimator = transportVisual.GetComponent<Animator>();
        }

        /// <summary>
        /// LateUpdate runs after every Update, so line endpoints follow transforms that were moved
        /// this frame.
        /// </summary>
        void LateUpdate()
        {
            if (AlwaysUpdateLineRenderer)
            {
                UpdateNodeLines();
                UpdateNode();
            }
        }

        #region Node Connectivity

        /// <summary>
        /// ConnectBackNode passes true where this passes false, and onlyVisual is handed to the
        /// controller unchanged.
        /// </summary>
        public void ConnectNode(INode node, bool onlyVisual = false)
        {
            Controller.ConnectNode(node, false, onlyVisual);
        }

        public void ConnectBackNode(INode targ, bool onlyVisual = false)
        {
            // A null target is only logged; the controller call still happens.
            if (targ == null)
            {
                Debug.Log(gameObject.name + " has a Nullref");
            }
            Controller.ConnectNode(targ, true, onlyVisual);
        }

        #endregion

        public void Select()
        {
            selectedNode = true;
        }
        public void Deselect()
        {
            selectedNode = false;
        }
        public void Toggle()
        {
            selectedNode = !selectedNode;
        }
        #region Update Methods
        void OnDisable()
        {

        }

        void OnEnable()
        {

        }

        /// <summary>
        /// Unsubscribes from both static events so destroyed nodes are no longer called back when
        /// progress loads or the game state changes.
        /// </summary>
        public void OnDestroy()
        {
            NodeManager.Instance.UnregisterNode(this);
            GameController.OnGameStateChanged -= onGameStateChanged;
            LevelProgress.OnProgressLoaded -= onLevelProgressLoaded;
        }

        public void UpdateNode()
        {
        }

        /// <summary>
        /// Rewrites endpoints of forward connections that have a line renderer. When the target is
        /// a bypass node and HandlePos is non-zero, a middle point is added at this node plus the
        /// offset. Example: node at (0,0,0), HandlePos (0,2,0), target at (4,0,0) gives (0,0,0),
        /// (0,2,0), (4,0,0). The line must already have enough positions.
        /// </summary>
        public virtual void UpdateNodeLines()
        {
            foreach (NodeConnection conn in Controller.Connections)
            {
                if (conn == null || conn.isBackConnection == true || conn.MyLineRenderer == null)
                    continue;

                if (NodesToUseByPass != null && NodesToUseByPass.Contains(conn.targetNode as NodeView) && HandlePos != Vector3.zero)
                {
                    conn.MyLineRenderer.SetPosition(0, MyTransform.position);
                    conn.MyLineRenderer.SetPosition(1, MyTransform.position + HandlePos);
                    conn.MyLineRenderer.SetPosition(2, conn.targetNode.MyTransform.position);
                }
                else
                {
                    conn.MyLineRenderer.SetPosition(0, MyTransform.position);
                    conn.MyLineRenderer.SetPosition(1, conn.targetNode.MyTransform.position);
                }
            }
        }
        #endregion
        #region Node Directions and Editor Helpers

        public Dictionary<INode, Vector3> GetNodeDirections()
        {
            return getConnectedNodeDirections();
        }

        public Dictionary<INode, Vector3> GetPlanarNodeDirections()
        {
            return getConnectedNodeDirections(true);
        }

        public Dictionary<INode, Vector3> GetProjectedNodeDirections()
        {
            return worldToScreenDirection(getConnectedNodeDirections());
        }

        /// <summary>
        /// Maps each connected node to the unit vector pointing from this node to it. A forward and
        /// a back connection to the same node collapse into one key, and the first one wins.
        /// </summary>
        Dictionary<INode, Vector3> getConnectedNodeDirections(bool planar = false)
        {
            Dictionary<INode, Vector3> dictionary = new Dictionary<INode, Vector3>();
            Vector3 direction;

            foreach (NodeConnection nc in Connections)
            {
                if (nc != null)
                {
                    direction = nc.targetNode.MyTransform.position - MyTransform.position;
                    if (!dictionary.Keys.Contains(nc.targetNode))
                    {
                        // Planar mode drops height before normalizing. Example: offset (3,4,0)
                        // gives (1,0,0) instead of (0.6,0.8,0). A node straight above or below
                        // gives the zero vector.
                        if (planar) direction.y = 0;
                        dictionary.Add(nc.targetNode, direction.normalized);
                    }
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Projects each direction into screen space with Camera.main, measured at the target
        /// node's position. The result is in pixels and not normalized, and z holds the change in
        /// camera depth.
        /// </summary>
        Dictionary<INode, Vector3> worldToScreenDirection(Dictionary<INode, Vector3> worldDirections)
        {
            Dictionary<INode, Vector3> screenDirections = new Dictionary<INode, Vector3>();
            Camera cam = Camera.main;

            foreach (KeyValuePair<INode, Vector3> kvpair in worldDirections)
            {
                Vector3 start = cam.WorldToScreenPoint(kvpair.Key.MyTransform.position);
                Vector3 end = cam.WorldToScreenPoint(kvpair.Key.MyTransform.position + kvpair.Value);

                Vector3 screenDirection = end - start;
                screenDirections.Add(kvpair.Key, screenDirection);
            }

            return screenDirections;
        }

        /// <summary>
        /// Loops over a copy because removing from the list being enumerated would throw. Every
        /// entry equal to this node is removed.
        /// </summary>
        public void ClearSelfConnection()
        {
            List<NodeView> tempNodes = new List<NodeView>(ConnectedNodes);
            foreach (NodeView node in tempNodes)
            {
                if (node == this) ConnectedNodes.Remove(node);
            }
        }

        public void DeleteChildren()
        {
            // Walks children from the last index down, because DestroyImmediate removes each child
            // at once and shifts the remaining indices.
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                transform.GetChild(i).gameObject.SetActive(true);
                DestroyImmediate(transform.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Replaces the list with a new one holding only non-null entries. Unity's null check also
        /// drops destroyed nodes, and the order is kept.
        /// </summary>
        public void CleanEmptySlots()
        {
            List<NodeView> newNodes = new List<NodeView>();
            foreach (NodeView node in ConnectedNodes)
            {
                if (node != null)
                {
                    newNodes.Add(node);
                }
            }
            ConnectedNodes = newNodes;
        }

        #endregion
    }
}
