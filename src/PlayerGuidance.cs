/*
 * Watches the player's progress and offers a path of markers through the level when the player
 * seems stuck. A private timer advances only during play. Repeated deaths within a time window, or
 * too long without discovering a node, make GameView open a guidance modal. SetUpGuidance picks
 * the LevelGuide the player stands on and spawns a chain of markers along its Path. After that,
 * every node-reached event moves the markers forward, shows ability icons above them and links
 * them with lines. Timer and death counting pause while guidance is set up, and TearDownGuidance
 * removes the markers and resumes them.
 */
using System.Collections.Generic;
using System.Linq;
using Evdarel;
using UnityEngine;
using static Evdarel.AbilityModel;
using static Evdarel.GameController;
using Predicate = System.Predicate<LevelGuide>;

public class PlayerGuidance : MonoBehaviour
{
    /// <summary>
    /// Deaths, counted within MaxTimeWindow, after which the next return to the game screen opens
    /// the guidance modal.
    /// </summary>
    public int MaxGameOverTillHelp = 3;
    /// <summary>
    /// Seconds of ownTimer without a node discovery before FixedUpdate requests the
    /// "NoNewNodeFound" modal.
    /// </summary>
    public float MaxNoNewNodeTime = 120;
    /// <summary>
    /// Largest gap, in ownTimer seconds, between counted deaths that still adds to the count
    /// instead of restarting it at one.
    /// </summary>
    public float MaxTimeWindow = 120;

    //assembled in unity editor
    private LevelGuide currentGuide;
    public LevelModel MyModel;
    public List<LevelGuide> Guides;

    public System.Action OnCorrectNodeReached;
    //visual settings
    [Header("Visual Settings")]
    public GameObject SingleStepPrefab;
    private GameObject firstStep;
    /// <summary>
    /// Marker i stands on currentGuide.Path[currentPosition + i]; SetUpGuidance creates
    /// GuidanceDistance + 1 of them.
    /// </summary>
    private List<GameObject> Steps;
    /// <summary>
    /// Markers shown ahead of the player's node; the marker count is one more, because marker 0
    /// sits on the node itself.
    /// </summary>
    public int GuidanceDistance;
    private bool initiated;

    /// <summary>
    /// Index in currentGuide.Path of the latest guide node the player reached; onNodeReached
    /// updates it even before guidance is set up.
    /// </summary>
    private int currentPosition;
    private bool usePlayerGuidance;
    /// <summary>
    /// Latest guide entry the player stood on; SetUpGuidance falls back to it when the player's
    /// node is on no guide.
    /// </summary>
    private GuidanceNode lastValidNode;
    public bool Initiated
    {
        get { return initiated; }
    }

    private float lastGameOverTime;
    private float lastNewNodeTime;
    private int currentGameOverCount;
    /// <summary>
    /// Set when enough deaths are counted, so the modal opens on the next GAME_SCREEN state rather
    /// than at the death itself.
    /// </summary>
    private bool enableOnNextStart;
    /// <summary>
    /// Game time that advances only while the player is in game state and guidance is off; every
    /// time limit here compares against it.
    /// </summary>
    private float ownTimer;

    public void Migrate()
    {
        return;
    }

    private void Start()
    {
        // Start needs a non-empty Guides list whose first guide has a non-empty Path.
        currentGuide = Guides.First();
        // These three subscriptions are removed in OnDestroy.
        GameView.Instance.Player.OnNodeReached += onNodeReached;
        GameController.OnGameStateChanged += onGameStateChanged;
        NodeManager.OnNodeDiscovered += onNewNodeDiscovered;
        lastValidNode = currentGuide.Path.First();
        lastGameOverTime = ownTimer;
        lastNewNodeTime = ownTimer;
    }

    private void OnDestroy()
    {
        GameView.Instance.Player.OnNodeReached -= onNodeReached;
        GameController.OnGameStateChanged -= onGameStateChanged;
        NodeManager.OnNodeDiscovered -= onNewNodeDiscovered;
    }

    private void FixedUpdate()
    {
        // While guidance is set up, neither the timer nor the no-new-node check runs.
        if (initiated)
        {
            return;
        }

        if (GameView.Instance.Player.isInGameState())
        {
            // Inside FixedUpdate, Time.deltaTime returns the fixed step length.
            ownTimer += Time.deltaTime;
        }


        // This stays true on every fixed step until lastNewNodeTime moves, through
        // onNewNodeDiscovered or ResetTime, or until guidance is set up.
        if (ownTimer >= lastNewNodeTime + MaxNoNewNodeTime)
        {
            GameView.Instance.SetGameState("NoNewNodeFound", State.PLAYERGUIDANCE_MODAL);
        }
    }

    private void onNewNodeDiscovered(int e)
    {
        lastNewNodeTime = ownTimer;
    }

    private void onGameStateChanged(GameController.State e)
    {
        // A death within one second of the last counted death is ignored and does not move
        // lastGameOverTime.
        float specialWindow = 1f;
        if (initiated)
        {
            return;
        }
        switch (e)
        {
            case State.DIE_SCREEN:
                // With MaxTimeWindow 120, deaths at 10, 50 and 100 count 1, 2 and 3, and a death
                // at 250 after one at 100 restarts the count at 1.
                if (ownTimer >= lastGameOverTime + specialWindow)
                {
                    if (ownTimer <= lastGameOverTime + MaxTimeWindow)
                    {
                        currentGameOverCount += 1;
                    }
                    else
                    {
                        currentGameOverCount = 1;
                    }
                    lastGameOverTime = ownTimer;
                }

                // The count is not cleared here, so once it reaches the threshold, every later
                // counted death within the window sets the flag again.
                if (currentGameOverCount >= MaxGameOverTillHelp && initiated == false)
                {
                    enableOnNextStart = true;
                }

                break;
            case State.GAME_SCREEN:
                if (enableOnNextStart)
                {
                    enableOnNextStart = false;
                    // Opens the same modal state as FixedUpdate, but under this object's name.
                    GameView.Instance.SetGameState(gameObject.name, State.PLAYERGUIDANCE_MODAL, 1f);
                }

                break;

        }

    }

    /// <summary>
    /// Clearing initiated restarts the timer and death counting. Steps keeps the destroyed
    /// references until the next SetUpGuidance replaces the list.
    /// </summary>
    public void TearDownGuidance()
    {
        initiated = false;
        foreach (GameObject step in Steps)
        {
            Destroy(step);
        }

    }


    /// <summary>
    /// Returns true when any guide, absolved or not, holds the node; the first search can only
    /// succeed where the second would too.
    /// </summary>
    public bool hasNodeInGuide(NodeView nodeView)
    {
        LevelGuide nodeInGuide = Guides.Find(l => l.hasNode(nodeView) && l.Absolved == false);
        if (nodeInGuide != null)
        {
            return true;
        }
        nodeInGuide = Guides.Find(l => l.hasNode(nodeView));
        if (nodeInGuide != null)
        {
            return true;
        }
        return false;
}



    public void SetUpGuidance()
    {
        if (initiated == true)
        {
            return;
        }

        NodeView currentPlayerPos = (GameView.Instance.Player.CurrentPosition as NodeView);

        LevelGuide newGuide;
        if (hasNodeInGuide(currentPlayerPos))
        {
            // A node held only by absolved guides takes the first guide that holds it.
            newGuide = Guides.Find(ll => ll.hasNode(currentPlayerPos) && ll.Absolved == false) ?? Guides.Find(ll => ll.hasNode(currentPlayerPos));
        }
        else
        {
            // GuidanceNode defines no equality, so Contains looks for the very entry object stored
            // in lastValidNode.
            newGuide = Guides.Find(g => g.Path.Contains(lastValidNode));
            Debug.Log("Using last valid node for guidance");
        }
        currentGuide = newGuide;

        Steps = new List<GameObject>();
        // Because i starts at -1, marker k = i + 1 is spawned on Path[k], so Path needs at least
        // GuidanceDistance + 1 entries.
        for (int i = -1; i < GuidanceDistance; i++)
        {
            GameObject guidanceMarker = Instantiate(SingleStepPrefab, currentGuide.Path[i + 1].Node.transform.position, currentGuide.Path[i + 1].Node.transform.rotation);
            guidanceMarker.name = "GuidanceMarker_" + i;
            if (i == -1)
            {
                // Marker 0 draws no line, because updateLines only draws from each later marker
                // back to the one before it.
                Destroy(guidanceMarker.GetComponentInChildren<LineRenderer>());
            }

            Steps.Add(guidanceMarker);
        }
        initiated = true;
        // currentPosition is not reset here, so the markers start from the index onNodeReached
        // last stored.
        updateGuidance();
    }

    /// <summary>
    /// The lines join marker positions, so they must be drawn after updatePositions has moved the
    /// markers.
    /// </summary>
    private void updateGuidance()
    {
        updatePositions();
        updateAbilityIndications();
        updateLines();
    }

    private void updatePositions()
    {
        bool isEnterPortal = false;
        // Nodes left from the current position. With 10 nodes, position 8 and distance 3, two
        // markers show and two are hidden. With no guide left, all are hidden.
        int numberOfGuidanceElements = currentGuide != null ? currentGuide.Path.Count - currentPosition : 0;
        int markerDistance = GuidanceDistance + 1;
        if (numberOfGuidanceElements < GuidanceDistance + 1)
        {
            markerDistance = Mathf.Min(numberOfGuidanceElements, GuidanceDistance + 1);
        }

        // Markers from markerDistance onward are hidden, and the rest are shown and lifted 0.2
        // units above their node along its up axis.
        for (int i = 0; i < GuidanceDistance + 1; i++)
        {
            if (i >= markerDistance)
            {
                Steps[i].SetActive(false);
            }
            else if (Steps != null && Steps[i] != null)
            {
                Steps[i].SetActive(true);

                if (currentGuide != null && currentPosition + i <= currentGuide.Path.Count - 1)
                {
                    if (currentGuide.Path[currentPosition + i] != null && currentGuide.Path[currentPosition + i].Node != null)
                    {
                        float offsetHeight = 0.2f;
                        Vector3 offset = currentGuide.Path[currentPosition + i].Node.transform.up * offsetHeight;
                        Steps[i].transform.position = currentGuide.Path[currentPosition + i].Node.transform.position + offset;

                    }

                }

            }

        }
    }

    private void updateAbilityIndications()
    {
        for (int i = 0; i < GuidanceDistance + 1; i++)
        {
            if (currentGuide != null && currentPosition + i < currentGuide.Path.Count)
            {
                float offsetHeight = 0.8f;
                Vector3 offset = currentGuide.Path[currentPosition + i].Node.transform.up * offsetHeight;
                // Child 2 of a marker holds the icons, in order HACK, CAMOUFLAGE, TERMINAL_ACCESS,
                // WARP, GRAPPLINGHOOK, TRUEINFORMATION.
                if (currentGuide.Path[currentPosition + i].AbilityIndications.Count > 0)
                {
                    // Icons of the node this marker stood on before are hidden first.
                    foreach (Transform icon in Steps[i].transform.GetChild(2))
                    {
                        icon.gameObject.SetActive(false);
                    }
                    float heightOffset = 1.2f;
                    // counter advances for every indication, including STEALTH and HIDE, which
                    // show no icon. For [STEALTH, HACK], the HACK icon sits at height 1.2 above an
                    // empty slot.
                    int counter = 0;
                    foreach (var a in currentGuide.Path[currentPosition + i].AbilityIndications)
                    {
                        switch (a)
                        {
                            case AbilityTypeEnum.STEALTH:
                                break;
                            case AbilityTypeEnum.HIDE:
                                break;
                            case AbilityTypeEnum.HACK:
                                Steps[i].transform.GetChild(2).transform.GetChild(0).transform.localPosition = new Vector3(0, heightOffset * counter, 0);
                                Steps[i].transform.GetChild(2).transform.GetChild(0).gameObject.SetActive(true);
                                break;
                            case AbilityTypeEnum.CAMOUFLAGE:
                                Steps[i].transform.GetChild(2).transform.GetChild(1).transform.localPosition = new Vector3(0, heightOffset * counter, 0);
                                Steps[i].transform.GetChild(2).transform.GetChild(1).gameObject.SetActive(true);
                                break;
                            case AbilityTypeEnum.TERMINAL_ACCESS:
                                Steps[i].transform.GetChild(2).transform.GetChild(2).transform.localPosition = new Vector3(0, heightOffset * counter, 0);
                                Steps[i].transform.GetChild(2).transform.GetChild(2).gameObject.SetActive(true);
                                break;
                            case AbilityTypeEnum.WARP:
                                Steps[i].transform.GetChild(2).transform.GetChild(3).transform.localPosition = new Vector3(0, heightOffset * counter, 0);
                                Steps[i].transform.GetChild(2).transform.GetChild(3).gameObject.SetActive(true);
                                break;
                            case AbilityTypeEnum.GRAPPLINGHOOK:
                                Steps[i].transform.GetChild(2).transform.GetChild(4).transform.localPosition = new Vector3(0, heightOffset * counter, 0);
                                Steps[i].transform.GetChild(2).transform.GetChild(4).gameObject.SetActive(true);
                                break;
                            case AbilityTypeEnum.TRUEINFORMATION:
                                Steps[i].transform.GetChild(2).transform.GetChild(5).transform.localPosition = new Vector3(0, heightOffset * counter, 0);
                                Steps[i].transform.GetChild(2).transform.GetChild(5).gameObject.SetActive(true);
                                break;

                        }
                        counter += 1;
                    }


                }
                else
                {
                    // A node without indications hides every icon. Markers beyond the path's end
                    // are skipped and keep whatever icons they had.
                    if (Steps != null)
                    {
                        for (int j = 0; j < Steps[i].transform.GetChild(2).transform.childCount; j++)
                        {
                            if (Steps[i] == null)
                            {
                                continue;
                            }
                            Steps[i].transform.GetChild(2).transform.GetChild(j).gameObject.SetActive(false);
                        }
                    }


                }

            }
        }
    }


    /// <summary>
    /// Restarts the no-new-node countdown, so the modal is not requested again until another
    /// MaxNoNewNodeTime of ownTimer passes.
    /// </summary>
    public void ResetTime()
    {
        lastNewNodeTime = ownTimer;
    }

    private void updateLines()
    {
        // Runs from the last marker down to marker 1, drawing the line on child 1 of marker i to
        // marker i - 1, with both ends lifted 0.2. Hidden markers still get lines, but being
        // inactive, they do not render them.
        for (int i = GuidanceDistance; i > 0; i--)
        {
            var line = Steps[i].transform.GetChild(1).GetComponent<LineRenderer>();

            float offsetHeight = 0.2f;
            Vector3 offset = Steps[i].transform.up * offsetHeight;
            Vector3 previousOffset = Steps[i - 1].transform.up * offsetHeight;

            line.positionCount = 2;
            line.SetPosition(0, Steps[i].transform.position + offset);
            line.SetPosition(1, Steps[i - 1].transform.position + previousOffset);
        }
    }

    private void onNodeReached(INode node)
    {
        // The position is tracked even before guidance is set up, so SetUpGuidance starts from the
        // latest node reached on this guide.
        if (currentGuide != null && currentGuide.hasNode(node as NodeView))
        {
            lastValidNode = currentGuide.getGuidanceNode(node as NodeView);
            currentPosition = currentGuide.getGuidanceIndex(node as NodeView);
        }

        if (!initiated || currentGuide == null)
        {
            return;
        }


        // Reaching the last node completes the guide and moves to the first unabsolved one, from
        // its start; it is null if none remain.
        if ((node as NodeView).Equals(currentGuide.Path.Last().Node))
        {
            currentGuide.Absolved = true;
            currentGuide = Guides.Find(g => g.Absolved == false);
            currentPosition = 0;
        }
        else if (currentGuide.hasNode(node as NodeView))
        {
            currentPosition = currentGuide.getGuidanceIndex(node as NodeView);
            lastValidNode = currentGuide.getGuidanceNode(node as NodeView);
        }

        // When no guide is left, updatePositions hides every marker and no icons change.
        updateGuidance();
    }
}

[System.Serializable]
public class LevelGuide
{
    public List<GuidanceNode> Path;
    /// <summary>
    /// Shown code only ever sets this to true, which PlayerGuidance does when the player reaches
    /// the path's last node.
    /// </summary>
    public bool Absolved;

    /// <summary>
    /// Returns the first entry whose Node equals nodeView, or null if there is none.
    /// </summary>
    public GuidanceNode getGuidanceNode(NodeView nodeView)
    {
        foreach (var item in Path)
        {
            if (item.Node == nodeView)
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the index of the first matching entry, or -1 if there is none; PlayerGuidance calls
    /// it only after hasNode succeeds.
    /// </summary>
    public int getGuidanceIndex(NodeView nodeView)
    {
        for (int i = 0; i < Path.Count; i++)
        {
            if (Path[i].Node == nodeView)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Logs on every match, so each guide search in SetUpGuidance and hasNodeInGuide writes to the
    /// console.
    /// </summary>
    public bool hasNode(NodeView nodeView)
    {
        foreach (var item in Path)
        {
            if (item.Node == nodeView)
            {
                Debug.Log("Node found");
                return true;
            }
        }
        return false;
    }
}

[System.Serializable]
public class GuidanceNode
{
    public NodeView Node;
    /// <summary>
    /// Abilities whose icons appear above the marker on this node, stacked in list order.
    /// </summary>
    public List<AbilityTypeEnum> AbilityIndications;

    public GuidanceNode(NodeView node)
    {
        Node = node;
    }
}
