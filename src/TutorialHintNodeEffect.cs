/*
 * Shows tutorial hints when a node effect fires. The list of TutorialSets is wrapped in a
 * TutorialPack and raised through the static OnHint event, and a highlighter is placed on the
 * first hint's target. The hint is skipped if its first text was already seen or if the actor
 * lacks any required ability. If the game is not on the game or story screen, the hint is
 * deferred. onGameStateChanged then raises it on the next switch to GAME_SCREEN and moves to the
 * tutorial screen. Highlighters are world prefabs for Transform targets or canvas markers for UI
 * elements found by name. Awake loads both prefabs and subscribes to state changes, and OnDestroy
 * unsubscribes.
 */
using Evdarel;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class TutorialPack
{
    /// <summary>
    /// A TutorialPack wraps the array of TutorialSets that OnHint delivers.
    /// </summary>
    public TutorialSet[] Pack;
}

[Serializable]
public class TutorialSet
{
    public Transform Target;
    public string GameObjectName;
    public Vector3 WorldOffset;
    public float DisplayDuration;
    public string HintText;
}

public class TutorialHintNodeEffect : NodeEffect
{
    public List<AbilityModel> RequiredAbilities;
    public List<TutorialSet> Hints;
    private bool triggeredOutsideGame;
    public static Action<TutorialPack> OnHint;

    public Vector2 UIAdjustmentOffset;

    private GameObject highlighterPrefab;
    private GameObject uiHighlighterPrefab;
    private bool initalized;
    private GameObject currentHighlight;

    public List<TutorialHintNodeEffect> SyncedHintNodeEffects;

    /// <summary>
    /// Fills in missing Targets by looking up each GameObjectName. Names that match nothing are
    /// skipped, and the initalized flag limits this to one pass.
    /// </summary>
    private void Ini()
    {
        if (!initalized)
        {
            foreach (var h in Hints)
            {
                if (h.Target == null && h.GameObjectName != string.Empty )
                {
                    if(GameObject.Find(h.GameObjectName) == null)
                    {
                        continue;
                    }
                    h.Target = GameObject.Find(h.GameObjectName).transform;
                }
            }

            initalized = true;
        }
    }

    public override void Awake()
    {
        highlighterPrefab = Resources.Load("TutorialHighlighter", typeof(GameObject)) as GameObject;
        uiHighlighterPrefab = Resources.Load("CanvasMarker", typeof(GameObject)) as GameObject;
        GameController.OnGameStateChanged += onGameStateChanged;
        // Forced on here, whatever was set in the inspector.
        OnlyTriggerOnce = true;
        
        base.Awake();
    }

    public override void GameStart()
    {
        base.GameStart();
    }

    public override string GetName
    {
        get
        {
            return "TutorialHintNodeEffect";
        }
    }

    public override void ReallyDoEffect(IActor actor)
    {
        // The first hint's text serves as the key for "already seen", so Hints must not be empty.
        if (LevelStatisticsManager.Instance.HasSeenHint(Hints[0].HintText))
        {
            return;
        }

        PlayerView PV = actor as PlayerView;

        if(RequiredAbilities != null && RequiredAbilities.Count > 0)
        {
            // If the actor, taken as a PlayerView, lacks any one of the listed abilities, the
            // whole hint is abandoned.
            foreach (AbilityModel am in RequiredAbilities)
            {
                if(!PV.HasAbility(am))
                {
                    return;
                }
            }
        }

        if (GameView.Instance.CurrentState != GameController.State.GAME_SCREEN && GameView.Instance.CurrentState != GameController.State.STORY_SCREEN)
        {
            //Callback later on - wait until we are in the game to exucute this hint
            triggeredOutsideGame = true;
        }
        else
        {
            TutorialPack tp = new TutorialPack();
            tp.Pack = Hints.ToArray();

            // Only the first hint gets a highlighter. A direct Target takes priority over a name
            // lookup.
            if (tp.Pack[0].Target != null)
            {
                PlaceHighlighter(tp.Pack[0].Target);
            }
            else if (tp.Pack[0].GameObjectName != string.Empty)
            {
                PlaceHighlighter(tp.Pack[0].GameObjectName);
            }

            if (OnHint != null)
            {
                OnHint(tp);
            }

            // Sets the inherited triggered flag on every synced effect once this hint has been
            // shown.
            foreach (var n in SyncedHintNodeEffects)
            {
                n.triggered = true;
            }
        }
    }

    private void PlaceHighlighter(Transform _trans)
    {
        currentHighlight = Instantiate(highlighterPrefab, _trans.position, highlighterPrefab.transform.rotation);
        Debug.Log("Highlighter Placed");
    }

    /// <summary>
    /// Works only for UI elements. It converts the element's screen rect centre into canvas units
    /// and places a marker in the HintMarkerCanvas container.
    /// </summary>
    private void PlaceHighlighter(string transformName)
    {
        GameObject highlight = GameObject.Find(transformName);
        if (highlight !=null && highlight.GetComponent<RectTransform>() != null)
        {
            // For example, corners (100,50) and (300,150) give a centre of (200,100), which
            // becomes (100,50) at scale factor 2.
            Vector2 hlPos = GetScreenCoordinates(highlight.GetComponent<RectTransform>()).center / HintMarkerCanvas.Instance.MyCanvas.scaleFactor;
            Debug.Log("Highlighter Placed");
            currentHighlight = Instantiate(uiHighlighterPrefab, Vector3.zero, Quaternion.identity);
            currentHighlight.transform.SetParent(HintMarkerCanvas.Instance.Container);
            currentHighlight.GetComponent<RectTransform>().anchoredPosition = hlPos;
        }
        else
        {
            Debug.Log("Could not place highlighter");
        }
        
    }

    private Rect GetScreenCoordinates(RectTransform uiElement)
    {
        var worldCorners = new Vector3[4];
        uiElement.GetWorldCorners(worldCorners);
        // Builds the rect from corner 0 (bottom-left) and corner 2 (top-right) of the four world
        // corners.
        return new Rect(worldCorners[0].x, worldCorners[0].y, worldCorners[2].x - worldCorners[0].x, worldCorners[2].y - worldCorners[0].y);
    }

    private Vector2 getScreenPosition(Transform t)
    {
        return CanvasExtensions.WorldToCanvas(HintMarkerCanvas.Instance.MyCanvas, transform.position, Camera.main) / HintMarkerCanvas.Instance.MyCanvas.scaleFactor + UIAdjustmentOffset;
    }

    void DestroyHighlighter()
    {
        if (currentHighlight != null)
        {
            Destroy(currentHighlight);
        }
    }

    public override void ReallyUndoEffect(IActor actor)
    {
    }

    public void OnDestroy()
    {
        GameController.OnGameStateChanged -= onGameStateChanged; 
    }

    private void onGameStateChanged(GameController.State e)
    {
        // The deferred path raises the hint again but places no highlighter.
        if (e == GameController.State.GAME_SCREEN && triggeredOutsideGame)
        {
            triggeredOutsideGame = false;
            TutorialPack tp = new TutorialPack();
            tp.Pack = Hints.ToArray();

            if (OnHint != null)
            {
                OnHint(tp);
            }
            GameView.Instance.SetGameState(gameObject.name, GameController.State.TUTORIAL_SCREEN);
        }else if( e == GameController.State.GAME_SCREEN && currentHighlight != null)
        {
            // When the game screen returns with no deferred hint, a highlight that is still
            // showing is passed to its WorldMarker to be removed.
            currentHighlight.GetComponent<WorldMarker>().DestroyMe(2);
        }
    }
}
