/*
 * Holds one level's saved progress: discovered node ids, the last checkpoint and camera ids,
 * accumulated play time, and which building fade controllers were last set visible or invisible.
 * LevelProgress creates, loads and writes instances, and gameplay code changes them through the
 * Add, Set and Update methods. The getters return the live lists, so changes made through them
 * also reach the next save.
 */
using System.Collections.Generic;

/// <summary>
/// Marked serializable so instances can be written to and read back from the save files.
/// </summary>
[System.Serializable]
public class LevelProgressData
{


	// Saved nodes as Id
	List<string> nodeData;

    // Saved visible fadecontrollers as id
    List<string> visibleFadeControllers;

    // Saved invisible fadecontrollers as id
    List<string> invisibleFadeControllers;

    // Last Checkpoint as ID save this in nodeManager
    string lastCheckPoint;

    // Last used Camera
    string lastCamera;

    float levelTime;
    /// <summary>
    /// Update this number when you add more level info!!! Make sure the save game migrates correctly
    /// </summary>
    int saveGameVersion;


    /// <summary>
    /// Initializes a new instance of the <see cref="LevelProgressData"/> class.
    /// </summary>
    /// <param name="_saveGameVersion">Save game version.</param>
    public LevelProgressData(int _saveGameVersion)
    {
        // The lists start empty and the strings start empty rather than null, so Contains and Add
        // work on a fresh record.
        lastCheckPoint = string.Empty;
        lastCamera = string.Empty;
        levelTime = 0;
        nodeData = new List<string>();
        visibleFadeControllers = new List<string>();
        invisibleFadeControllers = new List<string>();

    }


    public List<string> NodeData
    {
        get
        {
            return nodeData;
        }
    }


    public List<string> VisibleFadeControllers
    {
        get
        {
            return visibleFadeControllers;
        }
    }
    public List<string> InvisibleFadeControllers
    {
        get
        {
            return invisibleFadeControllers;
        }
    }

    public string LastCheckPoint
    {
        get
        {
            return lastCheckPoint;
        }
    }

    public string LastCamera
    {
        get
        {
            return lastCamera;
        }
    }

    public float LevelTime
    {
        get
        {
            return levelTime;
        }
    }

	/// <summary>
	/// Duplicates are ignored, so each id is stored once.
	/// </summary>
	public void AddDiscoveredNode(string instanceID) {
		if (!nodeData.Contains (instanceID)) {
			nodeData.Add (instanceID);
		}
	}

    public void SetLastCheckPoint(string instanceID)
    {
        lastCheckPoint = instanceID;
    }

    /// <summary>
    /// Adds rather than sets: with 100 stored, LevelProgress.Save passes 30 to write 130 to the
    /// file, then passes -30 to return to 100.
    /// </summary>
    public void SetLevelTime(float _time)
    {
        levelTime += _time;
    }

    public void SetLastCamera(string instanceID)
    {
        lastCamera = instanceID;
    }

    public void UpdateSaveFileVersion(int newVersion)
    {
        saveGameVersion = newVersion;
    }

    /// <summary>
    /// Moves the name into one list and out of the other, so a name sits in at most one of them.
    /// Entries are keyed by gameObject.name, so controllers that share a name share one entry, and
    /// the log line prints only when the name was not already in the target list.
    /// </summary>
    public void UpdateFadeController(BuildingFadeController buildingFadeController, bool isVisible)
    {
        if (isVisible)
        {
            if (invisibleFadeControllers.Contains(buildingFadeController.gameObject.name))
            {
                invisibleFadeControllers.Remove(buildingFadeController.gameObject.name);
            }
            if (!visibleFadeControllers.Contains(buildingFadeController.gameObject.name))
            {
                visibleFadeControllers.Add(buildingFadeController.gameObject.name);

                UnityEngine.Debug.Log("Controller updated as VISIBLE");
            }

        }
        else
        {
            if (visibleFadeControllers.Contains(buildingFadeController.gameObject.name))
            {
                visibleFadeControllers.Remove(buildingFadeController.gameObject.name);
            }

            if (!invisibleFadeControllers.Contains(buildingFadeController.gameObject.name))
            {
                invisibleFadeControllers.Add(buildingFadeController.gameObject.name);
                UnityEngine.Debug.Log("Controller updated as INVISIBLE");
            }

        }

    }
}
