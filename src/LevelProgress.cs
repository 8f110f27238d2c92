using System;
using System.IO;
using System.Linq;
using Utils.Helpers;
using UnityEngine;
using UnityEngine.SceneManagement;



/// <summary>
/// Per-level save store; files are keyed by scene build index and slot.
/// </summary>
public static class LevelProgress
{
    public static int CurrentSaveGameVersion = 1;    // Save the current save game version in a public static prop

    
    private static string saveGameFileName = "levelProgress";

    static int currentSlot { get { return PlayerProgress.CurrentSlot; } }
    // Slot the game should save to and read from
    public static int CurrentSlot
    {
        get
        {
            return currentSlot;
        }
    }

    public static LevelProgressData CurrentProgress; // Initialize the empty CurrentProgress data

    // Callbacks for other classes to listen to
    public static System.Action OnProgressSaved;
    public static System.Action OnProgressLoaded;

    static int currentSceneIndex
    {
        get
        {
            return SceneManager.GetActiveScene().buildIndex;
        }
    }

    // The path save game method for any given slot
    static string pathToSaveGame(int index)
    {
        // Example: scene 3, slot 0 gives ".../levelProgress_3_0.sg". The index argument is the
        // scene, not the slot.
        return Application.persistentDataPath + "/" + saveGameFileName + "_" + index + "_" + currentSlot + ".sg";
    }

    /// <summary>
    /// Saves the game for current scene and slot to file.
    /// </summary>
    public static void Save()
    {
        // The file gets the stored total plus the time since this scene loaded; the total in
        // memory is taken back after, so saving twice in one load counts that span once.
        CurrentProgress.SetLevelTime(Time.timeSinceLevelLoad);
        BinaryFileHelper.WriteToFile(pathToSaveGame(currentSceneIndex), CurrentProgress);
        CurrentProgress.SetLevelTime(-Time.timeSinceLevelLoad);

        if (OnProgressSaved != null)
            OnProgressSaved();
    }

    public static void ClearAll()
    {
        // Built with the player save version, not this class's own version number.
        CurrentProgress = new LevelProgressData(PlayerProgress.CurrentSaveGameVersion);
    }

    public static void Clear()
    {
        if (File.Exists(pathToSaveGame(currentSceneIndex)))
        {
            File.Delete(pathToSaveGame(currentSceneIndex));
        }
    }

    /// <summary>
    /// Deletes the file for a given scene index in the current slot; a missing file is ignored.
    /// </summary>
    public static void Clear(int index)
    {
        if (File.Exists(pathToSaveGame(index)))
        {
            File.Delete(pathToSaveGame(index));
        }
    }

    /// <summary>
    /// Creates a new game for the current scene when no save file exists. This is a new fresh save.
    /// </summary>
    public static void CreateNew(int index)
    {
        // Only build indices 1 to 6 get fresh data; elsewhere CurrentProgress keeps its previous
        // value, which may be null.
        int currentLevel = SceneManager.GetActiveScene().buildIndex;

        if (currentLevel >= 1 && currentLevel <= (int)SceneIndex.ScrapLegAndSS)
        {
            // Create a new save game data for the current scene
            CurrentProgress = new LevelProgressData(CurrentSaveGameVersion);
        }
    }

    /// <summary>
    /// Loads the level progress of the current scene from file.
    /// </summary>
    /// <returns>Level progress save game data</returns>
    public static LevelProgressData Load(int index)
    {
        
        int currentLevel = SceneManager.GetActiveScene().buildIndex;

        // Reads the active scene's file; the index argument is only passed on to CreateNew, which
        // ignores it.
        LevelProgressData _saveGame = BinaryFileHelper.ReadFromFile(pathToSaveGame(currentSceneIndex)) as LevelProgressData;
        if (_saveGame != null)
        {
            CurrentProgress = _saveGame;
            if (OnProgressLoaded != null)
            {
                OnProgressLoaded();
            }

        }

        else
            CreateNew(index);



        return CurrentProgress;

        

    }

    public static void UpdateFadeController(BuildingFadeController buildingFadeController, bool isVisible)
    {
        CurrentProgress.UpdateFadeController(buildingFadeController, isVisible);
    }


}
