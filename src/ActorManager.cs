/*
 * Keeps a registry of scene actors that other code queries by kind, by node occupancy and by
 * distance. Actors join and leave through RegisterActor and UnregisterActor, and the list is
 * emptied whenever any scene unloads.
 */
using System;

using Evdarel;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.SceneManagement;


public class ActorManager : MonoBehaviour
{
    public static ActorManager Instance;

    public List<IActor> Actors;



    /// <summary>
    /// Each kind filter builds a new list from Actors by runtime type on every call, so callers can
    /// change the result without touching the registry.
    /// </summary>
    public List<IActor> Sentinels
    {
        get{
            return Actors.Where(a => a is SentinelView).ToList();
        }
    }
    public List<IActor> Cameras
    {
        get
        {
            return Actors.Where(a => a is CameraView).ToList();
        }
    }

    public List<IActor> GrapplingNodes
    {
        get
        {
            return Actors.Where(a => a is GrapplingNode).ToList();
        }
    }

    public List<IActor> Pushables
    {
        get
        {
            return Actors.Where(a => a is PushableView).ToList();
        }
    }

    void Awake()
    {


        // Only the first instance becomes Instance; later ones still subscribe to scene events and
        // keep their own list.
        if (Instance == null)
        {
            Instance = this;
        }

        SceneManager.sceneLoaded += onSceneLoaded;
        SceneManager.sceneUnloaded += onSceneUnloaded;
        Actors = new List<IActor>();
    }
    public void HideAllMarkers()
    {
        foreach (IActor actor in Actors)
        {
            if (actor == null)
            {
                continue;
            }
            actor.HideMarker();
        }
    }

    public bool HasActorOnNode(INode n)
    {
        foreach (IActor actor in Actors)
        {
            // Both sides are cast to NodeView, so if n is not a NodeView, any actor whose position
            // is also not a NodeView counts as a match.
            if (actor.CurrentPosition as NodeView == n as NodeView)
            {
                return true;
            }
        }
        return false;
    }

    // Use this for initialization
    void Start ()
	{


	}

    void OnDestroy()
    {


        SceneManager.sceneLoaded -= onSceneLoaded;
        SceneManager.sceneUnloaded -= onSceneUnloaded;

    }


    void onSceneLoaded(Scene s, LoadSceneMode sceneLoadMode)
    {


    
    }

    void onSceneUnloaded(Scene s){
		Actors.Clear ();

		
	}

	/// <summary>
	/// This can be used to track movements of enemies that can be otherwise nondeterministic (e.g. movements with balls)
	/// </summary>
	public void RegisterActor(IActor a){
		
		// Duplicates and PlayerView instances are skipped.
		if (!Actors.Contains (a) && !(a is PlayerView))
			Actors.Add (a);
	}

    /// <summary>
   /// Gets the sentinels near the player's position. Used primarily for spider sentinel behaviour
   /// </summary>
   /// <returns>The nearby sentinels.</returns>
   /// <param name="radius">Radius.</param>
   /// <param name="origin">Origin.</param>
    public List<IActor> getNearbySentinels(float radius, Vector3 origin)
    {



        // Squared lengths avoid a square root: radius 3 gives 9, so a sentinel offset (2, 2, 0)
        // from origin (8) is kept.
        return Sentinels.Where(s => (s.MyTransform.position - origin).sqrMagnitude <= Mathf.Pow(radius,2)).ToList();
    }

    public void UnregisterActor(IActor a){
        if (Actors.Contains (a))
        {
            Actors.Remove(a);
        }
   
	}
}
