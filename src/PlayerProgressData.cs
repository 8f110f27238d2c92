using System.Collections.Generic;
using Evdarel;

/// <summary>
/// Serialized whole by BinaryFileHelper; a field change needs a new version and a Migration class.
/// </summary>
[System.Serializable]
public class PlayerProgressData
{

	// Have they played the game before OR has the tutorial been completed
	public bool HasPlayed;

	// The version of the SaveGame struct, this is different from a version number
	// This allows us to track if we even need to care about this data
	// This is used to migrate the save files if the save file format changes
	int saveGameVersion;

	// Inventory Items collected
	public List<string> Abilities;

    public LevelStats[] LevelInfo;
    public int Level = 1;
    public bool SeenInitalTutorial;
    public bool SeenControlsTutorial;
    public bool SeenSecretTextTutorial;
    public bool FinishedGame;
    public bool RewardClaimed;


    // Used for testing more than anything
    public int LastVisitedLevel;

    public PlayerProgressData(int _saveGameVersion)
	{
		saveGameVersion = _saveGameVersion;
        Level = 1;
        Abilities = new List<string>();
        // One entry per level below ScrapLegAndSS; LevelInfo[i] holds level i+1.
        LevelInfo = new LevelStats[(int)SceneIndex.ScrapLegAndSS];
        LastVisitedLevel = 1;
        for (int i = 0; i < LevelInfo.Length; i++)
        {
            LevelInfo[i] = new LevelStats();
        }
    }

    public int SaveGameVersion
    {
        get
        {
            return saveGameVersion;
        }
    }
    public bool DecipheredAllSecrets
    {
        get
        {
            bool alldeciphered = true;
            // True only when every level has SolvedSecretsShown set.
            for (int i=0; i< (int)SceneIndex.ScrapLegAndSS; i++) {
                if (!LevelInfo[i].SolvedSecretsShown)
                {
                    alldeciphered = false;
                }
            }
            return alldeciphered;
        }
    }

    // We added this value
    // This is the only way currently to update the property after new files are migrated
    public void UpdateSaveFileVersion(int newVersion)
	{
        saveGameVersion = newVersion;
    }

    public void Reset()
    {
        HasPlayed = false;
        Level = 1;
        Abilities = new List<string>();
        // Leaves FinishedGame, RewardClaimed and the save version unchanged.
        LevelInfo = new LevelStats[(int)SceneIndex.ScrapLegAndSS];
        for (int i = 0; i < (int)SceneIndex.ScrapLegAndSS; i++)
        {
            LevelInfo[i] = new LevelStats();
        }
        SeenInitalTutorial = false;
        SeenControlsTutorial = false;
        SeenSecretTextTutorial = false;
        LastVisitedLevel = 1;
    }

}

[System.Serializable]
public class LevelStats
{
    public int LevelIndex;
    public float NodePercentage;
    public int DetectedCount;
    public int FoundCheckpoints;
    public List<int> FoundSecretTexts;
    public List<int> SolvedSecretTexts;
    public bool SolvedSecretsShown = false;
    public List<string> SeenTutorialHints;
    //Level time
    public float LevelTime = 0f;

    public LevelStats()
    {
        LevelTime = 0;
        LevelIndex = 0;
        NodePercentage = 0;
        DetectedCount = 0;
        FoundCheckpoints = 0;
        FoundSecretTexts = new List<int>();
        SolvedSecretTexts = new List<int>();
        SeenTutorialHints = new List<string>();
    }
}
