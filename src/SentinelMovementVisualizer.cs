/*
 * Previews a sentinel's upcoming route with two line segments: current node to next node, and next
 * node to the node after it. The positions are read from the sentinel's CurrentPosition, NextNode
 * and NextNextNode. It redraws on every node-reached event of the sentinel and clears the lines on
 * ResetMe. FadeOut and FadeIn on the sentinel toggle the lines through DisableNodeViz and
 * EnableNodeViz.
 */
using System;
using UnityEngine;

public class SentinelMovementVisualizer : Evdarel.MonoListener
{
    public Evdarel.SentinelView MyActor;
    NodeVisualisationData currentNodes;
    public GameObject NodeVizPrefab;


    GameObject nodeVizCurrent;
    GameObject nodeVizNext;

    SpriteRenderer nodeVizCurrentSprite;
    SpriteRenderer nodeVizNextSprite;

    bool showViz = true;

     LineRenderer lineA;
     LineRenderer lineB;

    public Action<NodeVisualisationData> onNodeVisualisationUpdate;


    public struct NodeVisualisationData
    {
        public Evdarel.NodeView CurrentNode;
        public Evdarel.NodeView NextNode;
    }

    public void DisableNodeViz()
    {
        lineA.gameObject.SetActive(false);
        lineB.gameObject.SetActive(false);
    }

    public void EnableNodeViz()
    {
        lineA.gameObject.SetActive(true);
        lineB.gameObject.SetActive(true);
    }

    private void Awake()
    {
        if (MyActor == null)
        {
            MyActor = GetComponentInParent<Evdarel.SentinelView>();
        }
        // Needs at least two LineRenderers on this object or its children. The first two found are
        // used, in hierarchy order.
        lineA = GetComponentsInChildren<LineRenderer>()[0];
        lineB = GetComponentsInChildren<LineRenderer>()[1];
        // Awake subscribes and OnDestroy unsubscribes, so MyActor must still exist when this
        // object is destroyed.
        MyActor.OnNodeReached += onNodeReached;
        setUpNodeViz();
    }

    public void OnDestroy()
    {
        MyActor.OnNodeReached -= onNodeReached;
    }

    public override void ResetMe(bool hardReset = false)
    {
        // Zero points empties both lines here, because updateVisuals only ever sets lines and
        // never clears them.
        lineA.positionCount = 0;
        lineB.positionCount = 0;
        updateStruct();
        currentNodes.CurrentNode = null;
        updateVisuals();
        base.ResetMe(hardReset);
    }

    void setUpNodeViz()
    {
        // Both marker objects are created at this object's position and left inactive.
        nodeVizCurrent = Instantiate(NodeVizPrefab, this.transform.position, Quaternion.identity);
        nodeVizNext = Instantiate(NodeVizPrefab, this.transform.position, Quaternion.identity);

        nodeVizCurrentSprite = nodeVizCurrent.GetComponentInChildren<SpriteRenderer>();
        nodeVizNextSprite = nodeVizNext.GetComponentInChildren<SpriteRenderer>();

        nodeVizCurrent.SetActive(false);
        nodeVizNext.SetActive(false);
    }

    void updateStruct()
    {
        currentNodes.CurrentNode = MyActor.CurrentPosition as Evdarel.NodeView;
        currentNodes.NextNode = MyActor.NextNode as Evdarel.NodeView;
    }

    void onSwiped()
    {
        updateStruct();
        updateVisuals();
    }

    void onNodeReached(INode node)
    {
        updateStruct();
        currentNodes.CurrentNode = null;
        updateVisuals();
    }

    void updateVisuals()
    {
        float height = 0.15f;

        // Each end is raised 0.15 along that node's up axis. Both positions are cast to NodeView.
        if (MyActor.NextNode != null)
        {
            lineA.enabled = true;
            lineA.positionCount = 2;
            lineA.SetPosition(0, (MyActor.CurrentPosition as Evdarel.NodeView).transform.position + ((MyActor.CurrentPosition as Evdarel.NodeView).transform.up * height));
            lineA.SetPosition(1, (MyActor.NextNode as Evdarel.NodeView).transform.position + ((MyActor.NextNode as Evdarel.NodeView).transform.up * height));
        }

        // The second segment needs both the next node and the one after it. Otherwise it keeps
        // whatever it last showed.
        if (MyActor.NextNode != null && MyActor.NextNextNode != null)
        {
            lineB.enabled = true;
            lineB.positionCount = 2;
            lineB.SetPosition(0, (MyActor.NextNode as Evdarel.NodeView).transform.position + ((MyActor.NextNode as Evdarel.NodeView).transform.up * height));
            lineB.SetPosition(1, (MyActor.NextNextNode as Evdarel.NodeView).transform.position + ((MyActor.NextNextNode as Evdarel.NodeView).transform.up*height));
        }
    }
}
