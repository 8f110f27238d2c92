/*
 * Describes a node in a graph that actors travel between. It stores identity, alignment,
 * reachability and safety, and keeps lists of forward, back and passable connections. It applies
 * effects to an IActor on arrival, immediately or through abilities, and each of those has a
 * matching undo method.
 */
using System.Collections.Generic;
using Evdarel;
using UnityEngine;

public interface INode
{
    bool IsUnreachable { get; }
    int NodeIdentity { get; }
    Transform MyTransform { get; }
    Color CurrentColor { get; }

    bool IsOneWay { get; }

    Vector3 HandlePos { get; set; }

    void AddConnectedNode(NodeView n);

    NodeView.NodeAlignmentEnum NodeAlignment { get; }

    float NodeNormalAngle { get; }

    bool IsSafeNode { get; }

    GameObject NodeIDCanvas { get; }

    bool NodeFound { get; }

    void UpdateNodeIDVisualisation();

    /// <summary>
    /// onlyVisual defaults to false when the argument is omitted.
    /// </summary>
    void ConnectNode(INode node, bool onlyVisual = false);

    NodeView WarpNode { get; set; }

    void ConnectBackNode(INode targ, bool onlyVisual = false);

    void Select();
    void Deselect();

    void Toggle();

    void SetUpNodes();

    void DoAllEffects(IActor actor);

    /// <summary>
    /// includeBackConnection defaults to false, so only the forward link is named unless asked.
    /// </summary>
    void RemoveConnectedNode(NodeView n, bool includeBackConnection = false);

    void DoEffectOnArrival(IActor actor);
    void UndoEffectOnArrival(IActor actor);
    void DoEffectImmediately(IActor actor);
    void UndoEffectImmediately(IActor actor);
    void CheckNodeEffect(IActor actor);

    void DoAbilityEffects(IActor actor);
    void UndoAbilityEffects(IActor actor);

    void SetNodeID(int id);

    bool Found { get; }

    /// <summary>
    /// Each of these three direction methods returns a map from every neighbouring node to a
    /// Vector3 direction.
    /// </summary>
    Dictionary<INode, Vector3> GetProjectedNodeDirections();

    Dictionary<INode, Vector3> GetNodeDirections();

    Dictionary<INode, Vector3> GetPlanarNodeDirections();

    List<NodeConnection> Connections { get; }

    List<NodeView> NodesToUseByPass { get; }

    List<NodeConnection> ForwardConnections { get; }

    List<NodeConnection> BackConnections { get; }

    List<NodeConnection> PassableConnections { get; }
}
