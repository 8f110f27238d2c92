using System;
using System.Collections.Generic;
using System.Linq;
using Utils.Helpers;
using UnityEngine;
using Evdarel;

/// <summary>
/// Overall player save for the current slot, with upgrades of older files on load.
/// </summary>
public class PlayerProgress
{
    /// <summary>
    /// Files below this version are migrated on load; with the value 2, only Migration2 stays
    /// unused.
    /// </summary>
    public static int CurrentSaveGameVersion = 2;    // Save the current save game version in a public static prop
    /// <summary>
    /// Example: slot 1 gives ".../SaveGameReformatZ_1.sg".
    /// </summary>
    static string saveGameFileName = "SaveGameReformatZ_";

    static int currentSlot;
    // Slot the game should save to and read from
    public static int CurrentSlot
    {
        get
        {
            return currentSlot;
        }
    }


    public static PlayerProgressData CurrentProgress; // Initialize the empty CurrentProgress data


    // Callbacks for other classes to listen to
    public static Action OnProgressSaved;
    public static Action OnProgressLoaded;

    System.Collections.IEnumerator[] migrations;

	/// <summary>
	/// Initializes a new instance of the <see cref="T:PlayerProgress"/> class.
	/// </summary>
	public PlayerProgress()
	{
		
		// Here you can add IEnumerators as migrations

		migrations = new System.Collections.IEnumerator[2];
        // These enumerators are created but never run; migrations actually go through
        // MigrateSaveFile.
        migrations[(int)SaveGameVersion.InitialVersion]  = migration0();
        migrations[(int)SaveGameVersion.Migration1] = migration1();

		for (int i=0; i<migrations.Length; i++) { 
			if (migrations [i] != null) {
			}
		}

        // Constructing an instance replaces the static CurrentProgress with the file contents.
        Load();
    }

	/// <summary>
	/// Paths to - persistantDataPath
	/// </summary>
	static string pathTo
    {
        get
        {
            return Application.persistentDataPath + "/";
        }
    }

	/// <summary>
	/// Paths to save game - {persistantDataPath + saveGameFileName + slot}
	/// </summary>
	static string pathToSaveGame
    {
        get
        {
            return Application.persistentDataPath + "/" + saveGameFileName + currentSlot + ".sg";
        }
    }
    /// <summary>
    /// Set clot and reload savegame.
    /// </summary>
    /// <param name="slot">Slot.</param>
    public static void SetSlot(int slot)
    {
        SetSlot(slot, true);
    }
    /// <summary>
    /// Set clot with optional reload savegame.
    /// </summary>
    /// <param name="slot">Slot.</param>
    /// <param name="reload">If set to <c>true</c> reload.</param>
    public static void SetSlot(int slot, bool reload)
    {
        currentSlot = slot;
        if (reload)
            Load();
    }
 
    /// <summary>
    /// Determines whether this instance has save game for the specified slot.
    /// </summary>
    /// <returns><c>true</c> if this instance has save game the specified slot; otherwise, <c>false</c>.</returns>
    /// <param name="slot">Slot.</param>
    public static bool HasSaveGame(int slot = 0)
    {
        bool doesExist = false;
        // Checks any slot without changing currentSlot or loading.
        if (System.IO.File.Exists(pathTo + saveGameFileName + slot + ".sg"))
        {
            doesExist = true;
        }
        return doesExist;
    }

    public static bool HasAbility(AbilityModel am)
    {
        bool hasAbility = false;
        if (CurrentProgress.Abilities.Contains(am.AbilityName))
        {
            hasAbility = true;

        return hasAbility;
        }
        return hasAbility;
    }
    

    /// <summary>
    /// Apply / Migration 0.
    /// </summary>
    System.Collections.IEnumerator migration0()
    {
		
        yield return null;
    }

    /// <summary>
    /// Apply / Migration 1.
    /// </summary>
    System.Collections.IEnumerator migration1()
    {
		

        yield return null;
    }

	/// <summary>
	/// Lightly not named clear progress which deletes the save game from memory.
	/// </summary>
	public static void ClearProgress()
    {
		// Wipes data in memory and then overwrites the slot's file.
		CurrentProgress.Reset();

        Save();
    }

    public static void SaveAbility(AbilityModel am)
    {
        // Reads CurrentProgress before the null check below, so a null save throws here.
        if (!CurrentProgress.HasPlayed)
        {
            CurrentProgress.HasPlayed = true;
        }

        if (CurrentProgress != null)
        {
            if (CurrentProgress.Abilities == null)
                CurrentProgress.Abilities = new List<string>();
            if (!CurrentProgress.Abilities.Contains(am.AbilityName))
            {
                CurrentProgress.Abilities.Add(am.AbilityName);
            }

        }
        Save();
    }


    public static void RemoveAbility(AbilityModel am)
    {
        if (CurrentProgress != null)
        {
            if (CurrentProgress.Abilities == null)
            return;

            if (CurrentProgress.Abilities.Contains(am.AbilityName))
            {
                CurrentProgress.Abilities.Remove(am.AbilityName);   
            }


        }
        Save();

    }

    public static void SaveLevelReached(int lvl) {
		if (!CurrentProgress.HasPlayed) {
			CurrentProgress.HasPlayed = true;
		}

        


        // Level only rises; a lower level is ignored but the save still happens.
        if (CurrentProgress != null && lvl>CurrentProgress.Level) {
			CurrentProgress.Level = lvl;
		}


        Save();

    }


    // cheat to unlock everything
    public static void UnlockEverything()
    {
        // Clears and saves, then replaces the data with a new object, so the cleared one is
        // discarded.
        ClearProgress();
        CurrentProgress = new PlayerProgressData(CurrentSaveGameVersion);
        if (!CurrentProgress.HasPlayed)
        {
            CurrentProgress.HasPlayed = true;
        }

        //unlock all abilities
        for (int i = 0; i < CurrentProgress.LevelInfo.Length-1; i++)
        {
            List<AbilityModel> thisLevelAbilities = LevelManager.Levels[i].AbilitiesInThisLevel;
            foreach (AbilityModel ability in thisLevelAbilities)
            {
                GameView.Instance.CollectAbility(ability, false);

            }
            //show all found maps
            CurrentProgress.LevelInfo[i].FoundSecretTexts.Add(i);

        }
        // Writes the file through SaveLevelReached, which always saves.
        SaveLevelReached((int)SceneIndex.ScrapLegAndSS);
    }

    public static void UnlockAllLevels()
    {
        ClearProgress();
        CurrentProgress = new PlayerProgressData(CurrentSaveGameVersion);
        if (!CurrentProgress.HasPlayed)
        {
            CurrentProgress.HasPlayed = true;
        }

        //show all found maps
        for (int i = 0; i < CurrentProgress.LevelInfo.Length-1; i++)
        {
            CurrentProgress.LevelInfo[i].FoundSecretTexts.Add(i);
        }

        SaveLevelReached((int)SceneIndex.ScrapLegAndSS);
    }

    /// <summary>
    /// Saves the game for current scene and slot.
    /// </summary>
    public static void Save()
	{
        BinaryFileHelper.WriteToFile(pathToSaveGame, CurrentProgress);

        if (OnProgressSaved != null)
            OnProgressSaved();
    }

	/// <summary>
	/// "Load" this instance from file
	/// </summary>
	public static PlayerProgressData Load()
	{
        PlayerProgressData _saveGame = BinaryFileHelper.ReadFromFile(pathToSaveGame) as PlayerProgressData;

		if (_saveGame != null)
        {
			// Migrate the save game if it's old
			// New save games will be created with the current version
			if (_saveGame.SaveGameVersion < CurrentSaveGameVersion)
			{
				_saveGame = MigrateSaveFile(_saveGame);
			}

			// Now the game data should be updated and we can use it
			CurrentProgress = _saveGame;
			// Any loaded file counts as played, even one saved after a reset.
			if (!CurrentProgress.HasPlayed)
            {
                CurrentProgress.HasPlayed = true;
            }
		}else{
			// Create a new save game for this slot
			CurrentProgress = new PlayerProgressData(CurrentSaveGameVersion);

		}

        // Fires for both a loaded file and a freshly created one.
        if (OnProgressLoaded != null)
        {
            OnProgressLoaded();
        }

        return CurrentProgress;
    }
    /// <summary>
    /// Updates the node percentage for a level
    /// </summary>
    /// <param name="lvlIndex">The level that should be updated</param>
    /// <param name="lvlPercentage">The percentage we updated to.</param>
    public static void UpdateNodePercentage(int lvlIndex, float lvlPercentage)
    {
        // Level indices are 1-based: level 1 uses LevelInfo[0]. Index 0 or above the array length
        // throws. These Update methods do not save; a later Save is needed.
        LevelStats thisLevelStat = CurrentProgress.LevelInfo[lvlIndex - 1];
        if (thisLevelStat == null)
        {
            CurrentProgress.LevelInfo[lvlIndex - 1] = new LevelStats();
        }
        CurrentProgress.LevelInfo[lvlIndex - 1].NodePercentage = lvlPercentage;

        if (!CurrentProgress.HasPlayed)
        {
            CurrentProgress.HasPlayed = true;
        }
    }

    public static void UpdateDetectedCount(int lvlIndex, int detectedCount)
    {
        LevelStats thisLevelStat = CurrentProgress.LevelInfo[lvlIndex - 1];
        if (thisLevelStat == null)
        {
            CurrentProgress.LevelInfo[lvlIndex - 1] = new LevelStats();
        }
        CurrentProgress.LevelInfo[lvlIndex - 1].DetectedCount = detectedCount;

        if (!CurrentProgress.HasPlayed)
        {
            CurrentProgress.HasPlayed = true;
        }
    }

    public static void UpdateFoundCheckpoints(int lvlIndex, int foundCheckpoints)
    {
        LevelStats thisLevelStat = CurrentProgress.LevelInfo[lvlIndex - 1];
        if (thisLevelStat == null)
        {
            CurrentProgress.LevelInfo[lvlIndex - 1] = new LevelStats();
        }
        CurrentProgress.LevelInfo[lvlIndex - 1].FoundCheckpoints = foundCheckpoints;

        if (!CurrentProgress.HasPlayed)
        {
            CurrentProgress.HasPlayed = true;
        }

    }

    public static void UpdateFoundSecretTexts(int lvlIndex, List<int> foundSecrets)
    {
        LevelStats thisLevelStat = CurrentProgress.LevelInfo[lvlIndex - 1];
        if (thisLevelStat == null)
        {
            CurrentProgress.LevelInfo[lvlIndex - 1] = new LevelStats();
        }
        // Stores the caller's list itself, so later changes to it change the save.
        CurrentProgress.LevelInfo[lvlIndex - 1].FoundSecretTexts = foundSecrets;

        if (!CurrentProgress.HasPlayed)
        {
            CurrentProgress.HasPlayed = true;
        }
    }

    public static void UpdateSolvedSecretTexts(LevelModel lm, List<int> solvedSecrets)
    {
        // The level's build index is the 1-based level number here.
        LevelStats thisLevelStat = CurrentProgress.LevelInfo[lm.UnityScene.BuildIndex - 1];
        if (thisLevelStat == null)
        {
            CurrentProgress.LevelInfo[lm.UnityScene.BuildIndex - 1] = new LevelStats();
        }
        CurrentProgress.LevelInfo[lm.UnityScene.BuildIndex - 1].SolvedSecretTexts = solvedSecrets;

        if (!CurrentProgress.HasPlayed)
        {
            CurrentProgress.HasPlayed = true;
        }
    }

    public static void UpdateSeenTutorialHints(int lvlIndex, List<string> hints)
    {
        LevelStats thisLevelStat = CurrentProgress.LevelInfo[lvlIndex - 1];
        if (thisLevelStat == null)
        {
            CurrentProgress.LevelInfo[lvlIndex - 1] = new LevelStats();
        }
        CurrentProgress.LevelInfo[lvlIndex - 1].SeenTutorialHints = hints;

        if (!CurrentProgress.HasPlayed)
        {
            CurrentProgress.HasPlayed = true;
        }
    }

    /// <summary>
    /// Migrates the save file. V1 to V2 etc just like a JS promise it migrates one by one
    /// </summary>
    /// <returns>The save file.</returns>
    /// <param name="unmigratedSaveFile">Unmigrated save file.</param>
    static PlayerProgressData MigrateSaveFile(PlayerProgressData unmigratedSaveFile)
    {
 
		// Migrates the same object in place, so on failure the returned "unmigrated" file may
		// already be partly changed.
		PlayerProgressData migratedSaveFile = unmigratedSaveFile;
		int unmigratedSaveVersion = unmigratedSaveFile.SaveGameVersion;
		int migratedSaveVersion = CurrentSaveGameVersion;

		IMigration fileMigration = null;
		bool failedMigration = false; 

		// Steps one version at a time; a missing class or failing step is logged, flagged and the
		// loop still continues to the target.
		while (unmigratedSaveVersion < migratedSaveVersion)
		{
			Debug.LogWarning (string.Format ("Apply SaveFile migration from version {0} to version {1}", unmigratedSaveVersion, migratedSaveVersion));
			try {
				// Loop through versions of files and apply the migration one at a time
				unmigratedSaveVersion++;
				// Uses C# reflection to create the object at runtime https://msdn.microsoft.com/en-us/library/System.Activator.aspx
				fileMigration = Activator.CreateInstance (System.Type.GetType (string.Format ("Migration{0}", unmigratedSaveVersion - 1))) as IMigration;
				migratedSaveFile = fileMigration.ApplyMigration (migratedSaveFile);

			} catch (Exception exc) {
				Debug.LogWarning (exc.Message);
				failedMigration = true;
			}

		}

		// Failed migration should keep the saveFile the same
		// This is a good place to handle this in the design of your migrations
		if (failedMigration) {
			Debug.LogError ("Migration failed!!! What now?");
			return unmigratedSaveFile;
		}
			
		return migratedSaveFile;
    }
}
