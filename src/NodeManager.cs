/*
 * Keeps the list of INode objects in the current scene and a running discovery counter. Nodes join
 * through RegisterNode, which ignores duplicates, and leave through UnregisterNode. The list and
 * the counter are both cleared when any scene unloads. The status properties recount the list on
 * every read. The separate discoveredNodes counter changes only through TriggerNodeFoundEvent and
 * UndoNodeFound, and each change is sent to the static OnNodeDiscovered. The class also hands out
 * new node IDs and returns cameras, sentinels and drones to their start state.
 */
using Evdarel;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public class HelperRing
{
    public string Label;
    public float Radius;
    public Color Color;
    public NodeView.NodeAlignmentEnum Alignment;
    public NodeView.InsideOutsideEnum InsideOutside;
    public NodeView.PathPositionEnum PathPosition;
}

public class NodeManager : MonoListener
{
    public static NodeManager Instance;
    public static Action<int> OnNodeDiscovered;

    List<INode> allNodes;
    int discoveredNodes = 0;

    /// <summary>
    /// Public, so Unity still serializes it even though it is hidden. The counter therefore keeps
    /// its value between sessions.
    /// </summary>
    [HideInInspector]
    public int highestNodeID = 0;
    [Range(0, 100)]
    public int NodeIDFontSize = 30;
    public float AutoConnectRadius = 4.0f;

    [Header("Editor Settings")]
    public List<HelperRing> HelperRings;
    public KeyCode AutoConnectKey;
    public bool IdentityVisible;
    /// <summary>
    /// Static, so every NodeManager shares the same value.
    /// </summary>
    static bool editorIdentityVisible = false;
    public static bool EditorIdentityVisible
    {
        set
        {
            editorIdentityVisible = value;
        }
        get
        {
            return editorIdentityVisible;
        }
    }

    //get a new node id for creation
    public int GetLatestNodeID()
    {
        // Increments before returning, so starting from 0 the first ID is 1 and no ID is repeated
        // while the counter is kept.
        highestNodeID++;
        return highestNodeID;
    }

    #region node status
    public int TotalNodes
    {
        get
        {
            return allNodes.Count;
        }
    }

    public int TotalReachableNodes
    {
        get
        {
            // Rebuilds the filtered set on every read, which costs one pass over allNodes.
            return allNodes.Where(n => !n.IsUnreachable).ToArray().Length;
        }
    }

    public int DiscoveredNodes
    {
        get
        {
            // Counts from the nodes' own flags, so the result can differ from the discoveredNodes
            // counter sent with OnNodeDiscovered.
            return allNodes.Where(n => !n.IsUnreachable && n.NodeFound).ToArray().Length;
        }
    }
    #endregion

    public override void ResetMe(bool hardreset)
    {
        base.ResetMe(hardreset);
    }

    public override void GameStart()
    {
        base.GameStart();
    }

    public void ResetAllActors()
    {
        // Resources.FindObjectsOfTypeAll also returns inactive objects, so those are reset as
        // well.
        CameraView[] allCameras = Resources.FindObjectsOfTypeAll(typeof(CameraView)) as CameraView[];
        SentinelView[] allSentinels = Resources.FindObjectsOfTypeAll(typeof(SentinelView)) as SentinelView[];
        DroneView[] allDrones = Resources.FindObjectsOfTypeAll(typeof(DroneView)) as DroneView[];

        foreach (CameraView c in allCameras)
        {
            c.SetToStart();
        }
        foreach (SentinelView s in allSentinels)
        {
            s.SetToStart();
        }
        foreach (DroneView d in allDrones)
        {
            d.SetToStart();
        }
    }

    public void UndoNodeFound()
    {
        // Has no lower bound, so more undos than discoveries drive the counter below zero.
        discoveredNodes--;
        if (OnNodeDiscovered != null)
            OnNodeDiscovered(discoveredNodes);
    }
    public void TriggerNodeFoundEvent()
    {
        discoveredNodes++;
        if (OnNodeDiscovered != null)
            OnNodeDiscovered(discoveredNodes);
    }
    public void DiscoverAllReachableNodes()
    {
        foreach (INode n in allNodes)
        {
            if (n.IsUnreachable)
            {
                continue;
            }
            (n as NodeView).Discover();
        }
    }

    void UpdateAllNodeIdentities()
    {
        foreach (INode n in allNodes)
        {
            n.UpdateNodeIDVisualisation();
        }
    }

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        // allNodes is null until this runs, so registering a node before Awake would throw.
        allNodes = new List<INode>();

        SceneManager.sceneUnloaded += onLevelUnloaded;
    }

    private void OnDestroy()
    {
        SceneManager.sceneUnloaded -= onLevelUnloaded;
    }

    public void RegisterNode(INode n)
    {
        if (!allNodes.Contains(n))
        {
            allNodes.Add(n);
        }
    }

    public void UnregisterNode(INode n)
    {
        if (allNodes.Contains(n))
        {
            allNodes.Remove(n);
        }
    }

    /// <summary>
    /// Runs on every scene unload, including additively loaded scenes, and drops all nodes and the
    /// count.
    /// </summary>
    void onLevelUnloaded(Scene s)
    {
        allNodes.Clear();
        discoveredNodes = 0;
    }

}
