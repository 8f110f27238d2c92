/*
 * Tracks per-level statistics for the active scene: detection, checkpoint and secret counts, a
 * node percentage, and lists of found secrets, solved secrets and seen tutorial hints. Awake
 * allocates the lists. GameStart counts checkpoints and secrets in the scene, then overwrites the
 * counters and lists from the saved LevelInfo entry, after which gameplay code raises counters or
 * adds entries. Secret and hint additions go to PlayerProgress at once, and SaveToProgress pushes
 * counters and lists and then writes the save. LevelInfo is read at buildIndex - 1, while
 * PlayerProgress update calls receive the raw buildIndex.
 */
using Evdarel;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelStatisticsManager : MonoListener
{
    /// <summary>
    /// Set by the first instance to wake; any later instance leaves it pointing at the first.
    /// </summary>
    static public LevelStatisticsManager Instance;
    List<int> foundSecretTexts;
    List<string> seenTutorialHints;
    List<int> solvedSecretTexts;

    int detectionCount;
    int foundSecrets;
    int totalSecretsInLevel;
    int foundCheckpoints;
    int totalCheckpointsInLevel;
    float nodePercentage;

    /// <summary>
    /// Build index 1 maps to LevelInfo[0], so the active scene must sit at build index 1 or higher.
    /// The list setters keep the references they are handed rather than copies, so later Add and
    /// Clear calls act on those same list objects.
    /// </summary>
    void retrieveStatsFromSaveGame()
    {
        int curLevel = SceneManager.GetActiveScene().buildIndex - 1;

        SetDetectionCount(PlayerProgress.CurrentProgress.LevelInfo[curLevel].DetectedCount);
        SetFoundCheckpoints(PlayerProgress.CurrentProgress.LevelInfo[curLevel].FoundCheckpoints);
        SetFoundSecrets(PlayerProgress.CurrentProgress.LevelInfo[curLevel].FoundSecretTexts);
        SetSolvedSecrets(PlayerProgress.CurrentProgress.LevelInfo[curLevel].SolvedSecretTexts);
        SetSeenHints(PlayerProgress.CurrentProgress.LevelInfo[curLevel].SeenTutorialHints);
    }
    public int DetectionCount { get { return detectionCount; } }
    public int FoundSecrets { get { return foundSecrets; } }
    public int FoundCheckpoints { get { return foundCheckpoints; } }
    public float NodePercentage { get { return nodePercentage; } }

    public List<int> FoundSecretTexts { get { return foundSecretTexts; } }
    public List<int> SolvedSecretTexts { get { return solvedSecretTexts; } }
    public List<string> SeenTutorialHints { get { return seenTutorialHints; } }

    public void IncreaseDetectionCount()
    {
        detectionCount++;
    }

    public void SetDetectionCount(int count)
    {
        detectionCount = count;
    }

    public void IncreaseFoundSecrets()
    {
        foundSecrets++;
    }

    public void SetFoundSecrets(int count)
    {
        foundSecrets = count;
        
    }

    public void IncreaseFoundCheckpoints()
    {
        foundCheckpoints++;
    }

    public void SetFoundCheckpoints(int count)
    {
        foundCheckpoints = count;
    }

    public void SetNodePercentage(float percentage)
    {
        nodePercentage = percentage;
    }

    /// <summary>
    /// A duplicate index is not added again, but the whole list is still passed to PlayerProgress
    /// for the current build index on every call.
    /// </summary>
    public void AddFoundSecret(int secretIndex)
    {
        if(!foundSecretTexts.Contains(secretIndex))
            foundSecretTexts.Add(secretIndex);

        int curLevel = SceneManager.GetActiveScene().buildIndex;
        PlayerProgress.UpdateFoundSecretTexts(curLevel, foundSecretTexts);
    }

    public void AddSeenTutorial(string tut_key)
    {
        if (!seenTutorialHints.Contains(tut_key))
        {
            seenTutorialHints.Add(tut_key);
        }
        int curLevel = SceneManager.GetActiveScene().buildIndex;
        PlayerProgress.UpdateSeenTutorialHints(curLevel, seenTutorialHints);
    }

    /// <summary>
    /// Reads the saved entry for the active scene rather than the local seenTutorialHints list.
    /// </summary>
    public bool HasSeenHint(string tut_key)
    {
        LevelStats levelInfo = PlayerProgress.CurrentProgress.LevelInfo[
            SceneManager.GetActiveScene().buildIndex - 1
            ];
        if (levelInfo.SeenTutorialHints.Contains(tut_key))
            return true;
        return false;
    }
    public void SetFoundSecrets(List<int> secrets)
    {
        foundSecretTexts = secrets;
    }
    public void SetSolvedSecrets(List<int> secrets)
    {
        solvedSecretTexts = secrets;
    }
    public void SetSeenHints(List<string> hints)
    {
        seenTutorialHints = hints;
    }
    /// <summary>
    /// Unlike AddFoundSecret, the update is keyed by the LevelModel passed in, not by the active
    /// scene.
    /// </summary>
    public void AddSolvedSecret(int secretIndex, LevelModel lm)
    {
        if (!solvedSecretTexts.Contains(secretIndex))
            solvedSecretTexts.Add(secretIndex);

        PlayerProgress.UpdateSolvedSecretTexts(lm, solvedSecretTexts);
    }

    private void Awake()
    {
        if (Instance == null)
            Instance = this;
        foundSecretTexts = new List<int>();
        solvedSecretTexts = new List<int>();
        seenTutorialHints = new List<string>();
    }
    /// <summary>
    /// FindObjectsOfType returns only active objects, so inactive collectables are not counted; a
    /// collectable counts as a secret when its model's SecreteText is non-null.
    /// </summary>
    int getTotalSecrets()
    {
        CollectableView[] collectables = FindObjectsOfType<CollectableView>();

        CollectableView[] mySecrets = collectables.Where(s => s.Model.SecreteText != null).ToArray();
        return mySecrets.Length;
    }
    

    public override void GameStart()
    {
        // Totals are counted before the saved values load; the save restores only found counts and
        // lists.
        totalCheckpointsInLevel = FindObjectsOfType(typeof(CheckPointNodeEffect)).Length;
        totalSecretsInLevel = getTotalSecrets();

        retrieveStatsFromSaveGame();

        base.GameStart();
    }

    public override void ResetMe(bool hardreset)
    {
        // A hard reset zeroes the counters, recounts the scene and empties the found and solved
        // lists but keeps seenTutorialHints; a soft reset changes nothing here before the base
        // call.
        if(hardreset)
        {
            detectionCount = 0;
            foundSecrets = 0;
            foundCheckpoints = 0;
            nodePercentage = 0;

            totalCheckpointsInLevel = FindObjectsOfType(typeof(CheckPointNodeEffect)).Length;
            totalSecretsInLevel = getTotalSecrets();

            foundSecretTexts.Clear();
            solvedSecretTexts.Clear();
        }
        base.ResetMe(hardreset);
    }

    /// <summary>
    /// lvlIndex is a build index, -1 meaning the active scene, and it is shifted down by one into
    /// LevelInfo, so build index 3 checks LevelInfo[2].
    /// </summary>
    public bool IsSecretSolved(int secret, int lvlIndex = -1)
    {
        bool val = false;

        if(lvlIndex == -1)
            lvlIndex = SceneManager.GetActiveScene().buildIndex;

        if(PlayerProgress.CurrentProgress.LevelInfo[lvlIndex-1].SolvedSecretTexts.Contains(secret))
        {
            val = true;
        }

        return val;
    }
    /// <summary>
    /// Solved secrets are not written here; they reach PlayerProgress only through AddSolvedSecret.
    /// The update calls come before Save so the written file holds them.
    /// </summary>
    public void SaveToProgress()
    {
        int curLevel = SceneManager.GetActiveScene().buildIndex;
        PlayerProgress.UpdateDetectedCount(curLevel, DetectionCount);
        PlayerProgress.UpdateFoundCheckpoints(curLevel, FoundCheckpoints);
        PlayerProgress.UpdateSeenTutorialHints(curLevel, seenTutorialHints);
        PlayerProgress.UpdateFoundSecretTexts(curLevel, foundSecretTexts);
        PlayerProgress.UpdateNodePercentage(curLevel, NodePercentage);
        Debug.Log("SAVED GAME!");
        Debug.Log("%: "+ PlayerProgress.CurrentProgress.LevelInfo[curLevel-1].NodePercentage);
        PlayerProgress.Save();
    }
}
