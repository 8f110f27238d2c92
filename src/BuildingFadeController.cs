/*
 * Restores a building's faded state from saved level progress and keeps a list of behaviours that
 * register themselves with it. When progress loads, a name found in VisibleFadeControllers makes
 * the registered FadeInObjectNodeEffect components fade in. A name found in
 * InvisibleFadeControllers makes the FadeOutObjectNodeEffect components fade out.
 * UpdateLevelProgress writes IsVisible back through LevelProgress. The load event is subscribed in
 * Awake and removed in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using Evdarel;
using UnityEngine.Rendering;

public class BuildingFadeController : MonoBehaviour
{
    private List<MonoBehaviour> behaviours;
    public bool IsVisible;

    [Header("Fadable Stuff")]
    public List<MeshRenderer> FadeMeshes;
    public List<MeshRenderer> TransparentFadeMeshes;
    public List<NodeView> FadeNodes;
    public List<SentinelView> FadeSentinels;
    public List<CameraView> FadeCameras;
    public List<DoorView> FadeDoors;
    public List<CollectableView> FadeCollectables;
    public List<SpriteRenderer> FadeSprites;

    void Awake()
    {
        // register can run before Awake, so both paths create the list on demand.
        if (behaviours == null)
        {
            behaviours = new List<MonoBehaviour>();
        }
        LevelProgress.OnProgressLoaded += onLevelProgressLoaded;
    }

    void OnDestroy()
    {
        LevelProgress.OnProgressLoaded -= onLevelProgressLoaded;
    }

    void onLevelProgressLoaded()
    {
        // The saved lists are keyed by the GameObject name, so two controllers that share a name
        // share saved state.
        if (LevelProgress.CurrentProgress.VisibleFadeControllers.Contains(gameObject.name))
        {
            IsVisible = false;
            Debug.Log("Fading in!");
            FadeIn();
        }

        // The two checks are independent, so a name in both lists fades in and then fades out.
        if (LevelProgress.CurrentProgress.InvisibleFadeControllers.Contains(gameObject.name))
        {
            IsVisible = true;
            Debug.Log("Fading out!");
            FadeOut();
        }
    }

    void FadeIn()
    {
        foreach (MonoBehaviour mb in behaviours)
        {
            if(mb is FadeInObjectNodeEffect)
            {
                ((FadeInObjectNodeEffect)mb).FadeIn();
            }
        }
    }

    void FadeOut()
    {
        foreach (MonoBehaviour mb in behaviours)
        {
            if (mb is FadeOutObjectNodeEffect)
            {
                ((FadeOutObjectNodeEffect)mb).FadeOut();
            }
        }
    }

    public void register(MonoBehaviour mb)
    {
        if (behaviours == null)
        {
            behaviours = new List<MonoBehaviour>();
        }
        behaviours.Add(mb);
    }

    public void StopAll()
    {
        // Stops every coroutine on each registered behaviour, including running fades.
        foreach (MonoBehaviour mb in behaviours)
        {
            mb.StopAllCoroutines();
        }
    }

    public void UpdateLevelProgress()
    {
        LevelProgress.UpdateFadeController(this, IsVisible);
    }

}
