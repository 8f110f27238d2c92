/*
 * Shows the player's route through the node graph with two line renderers and two spawned marker
 * objects, one for the current target node and one for the next node. The PlayerView's swipe and
 * node-reached events drive it, and so does the settings-changed event from UIMethods. Each
 * handler refills the shared currentNodes struct from the actor. Some handlers then clear its
 * CurrentNode before updateVisuals places markers and lines from it. Awake must run first, because
 * it gets the line renderers, subscribes to the events and creates the markers that every later
 * call uses.
 */
using System;
using UnityEngine;
using Evdarel;

public class NodeMovementVisualizer : MonoListener
{

    public PlayerView MyActor;

    /// <summary>
    /// A value copy filled by updateStruct. Handlers set CurrentNode to null afterwards to hide the
    /// current marker and lineA on the next redraw.
    /// </summary>
    private NodeVisualisationData currentNodes;

    public GameObject NodeVizPrefab;

    private GameObject nodeVizCurrent;
    private GameObject nodeVizNext;

    private SpriteRenderer nodeVizCurrentSprite;
    private SpriteRenderer nodeVizNextSprite;

    private bool showViz;

    public Action<NodeVisualisationData> onNodeVisualisationUpdate;

    private LineRenderer lineA, lineB;

    private void Awake()
    {
        // The "nodeviz" preference defaults to 1, so the visualisation is on unless the stored
        // value is 0 or below.
        int ns = BFPlayerPrefs.GetInt("nodeviz", 1);
        showViz = ns > 0 ? true : false;

        // The first two LineRenderers among the children become lineA and lineB, so the hierarchy
        // needs at least two.
        lineA = GetComponentsInChildren<LineRenderer>()[0];
        lineB = GetComponentsInChildren<LineRenderer>()[1];
        MyActor.OnSwiped += onSwiped;
        MyActor.OnNodeReached += onNodeReached;
        UIMethods.OnSettingsChanged += onSettingsChanged;

        // Both markers are spawned once, hidden, and reused by every later redraw.
        setUpNodeViz();
    }

    public void OnDestroy()
    {
        MyActor.OnSwiped -= onSwiped;
        MyActor.OnNodeReached -= onNodeReached;
        UIMethods.OnSettingsChanged -= onSettingsChanged;
    }

    public override void ResetMe(bool hardReset = false)
    {
        // Emptying both lines first means nothing stale remains where updateVisuals leaves a line
        // disabled.
        lineA.positionCount = 0;
        lineB.positionCount = 0;

        updateStruct();
        // After a reset, only the next-node marker can appear.
        currentNodes.CurrentNode = null;
        updateVisuals();

        base.ResetMe(hardReset);
    }

    #region non-UI node indications
    private void setUpNodeViz()
    {
        nodeVizCurrent = Instantiate(NodeVizPrefab, transform.position, Quaternion.identity);
        nodeVizNext = Instantiate(NodeVizPrefab, transform.position, Quaternion.identity);

        nodeVizCurrentSprite = nodeVizCurrent.GetComponentInChildren<SpriteRenderer>();
        nodeVizNextSprite = nodeVizNext.GetComponentInChildren<SpriteRenderer>();

        nodeVizCurrent.SetActive(false);
        nodeVizNext.SetActive(false);
    }

    private void updateStruct()
    {
        currentNodes.CurrentNode = MyActor.CurrentPosition as NodeView;
        currentNodes.NextNode = MyActor.NextNode as NodeView;
    }

    private void onSwiped()
    {
        // Skips drawing when the visualisation is off or the actor has a ParentActor. The lines
        // are hidden, but the markers are left as they were.
        if (!showViz || MyActor.ParentActor != null)
        {
            lineA.enabled = false;
            lineB.enabled = false;
            return;
        }

        updateStruct();
        updateVisuals();
    }

    private void onNodeReached(INode node)
    {
        if (!showViz || MyActor.ParentActor != null)
        {
            lineA.enabled = false;
            lineB.enabled = false;
            return;
        }

        updateStruct();
        // On arrival the current node is dropped, so its marker is hidden and lineA is not
        // redrawn. Only the next-node marker stays.
        currentNodes.CurrentNode = null;
        updateVisuals();
    }

    private void onSettingsChanged()
    {
        int ns = BFPlayerPrefs.GetInt("nodeviz", 1);
        showViz = ns > 0 ? true : false;
        // Turning the setting off hides the markers at once. Turning it back on shows nothing
        // until the next swipe or arrival.
        if (!showViz || MyActor.ParentActor != null)
        {
            nodeVizCurrent.SetActive(false);
            nodeVizNext.SetActive(false);
        }
    }

    public void UpdateVisuals()
    {
        updateVisuals();
    }
    private void updateVisuals()
    {
        // Lifts every line end along its node's up axis. For example, a node at (0,0,0) with up
        // (0,1,0) gives the point (0,0.15,0).
        float height = 0.15f;
        // lineB first links visualPosition to CurrentPosition. The branch below may overwrite it.
        if (MyActor.CurrentPosition != null)
        {
            lineB.enabled = true;
            lineB.positionCount = 2;
            lineB.SetPosition(0, (MyActor.visualPosition as NodeView).transform.position + (MyActor.visualPosition as NodeView).transform.up * height);
            lineB.SetPosition(1, (MyActor.CurrentPosition as NodeView).transform.position + (MyActor.CurrentPosition as NodeView).transform.up * height);
        }
        else
        {
            lineB.enabled = false;
        }

        // The current marker and lineA appear only when CurrentNode was kept and NextNextNode
        // differs from NextNode.
        if (currentNodes.CurrentNode != null && MyActor.NextNextNode != MyActor.NextNode)
        {
            nodeVizCurrent.transform.position = currentNodes.CurrentNode.transform.position;
            nodeVizCurrent.transform.rotation = currentNodes.CurrentNode.transform.rotation;
            // Parenting to the node makes the marker follow it if the node moves.
            nodeVizCurrent.transform.SetParent(currentNodes.CurrentNode.transform);
            nodeVizCurrentSprite.color = currentNodes.CurrentNode.CurrentColor;
            nodeVizCurrent.SetActive(true);

            if (currentNodes.CurrentNode != null && currentNodes.NextNode != null)
            {
                lineA.enabled = true;
                lineA.positionCount = 2;
                lineA.SetPosition(0, currentNodes.CurrentNode.transform.position + currentNodes.CurrentNode.transform.up * height);
                lineA.SetPosition(1, currentNodes.NextNode.transform.position + currentNodes.NextNode.transform.up * height);

                // When a LastNode exists, lineB starts there instead of at visualPosition.
                if (MyActor.LastNode != null)
                {

                    lineB.enabled = true;
                    lineB.positionCount = 2;
                    lineB.SetPosition(0, (MyActor.LastNode as NodeView).transform.position + (MyActor.LastNode as NodeView).transform.up * height);
                    lineB.SetPosition(1, (MyActor.CurrentPosition as NodeView).transform.position + (MyActor.CurrentPosition as NodeView).transform.up * height);
                }
                else
                {
                    lineB.enabled = false;
                }
            }
            else
            {
                lineA.enabled = false;
            }
        }
        else
        {
            nodeVizCurrent.SetActive(false);
        }
        // Handled apart from the branch above, so the next marker shows whenever NextNode is set.
        if ( currentNodes.NextNode != null)
        {
            nodeVizNext.transform.position = currentNodes.NextNode.transform.position;
            nodeVizNext.transform.rotation =currentNodes.NextNode.transform.rotation;
            nodeVizNext.transform.SetParent(currentNodes.NextNode.transform);
            nodeVizNextSprite.color = currentNodes.NextNode.CurrentColor;
            nodeVizNext.SetActive(true);
        }
        else
        {
            nodeVizNext.SetActive(false);
        }
    }
    #endregion

    public struct NodeVisualisationData
    {
        public NodeView CurrentNode;
        public NodeView NextNode;
    }
}
