/*
 * Holds the editor-assigned list of LevelModel entries behind a static accessor. It also offers
 * progress shortcuts that unlock levels, abilities or everything, or erase all saved PlayerPrefs.
 * Levels reads through Instance, so a LevelManager must have run Awake before it is used.
 */
using Evdarel;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelManager : MonoBehaviour {
    public static LevelManager Instance;

    //editor settable pointers to all levels
    public List<LevelModel> levels;

    public static List<LevelModel> Levels {
        get {
            return Instance.levels;
        }
    }

    void Awake() {
        if (Instance == null) {
            Instance = this;
        }
    }

    public void ClearAllPlayerPrefs() {
        PlayerPrefs.DeleteAll();
    }

    public void UnlockAllLevels() {
        PlayerProgress.UnlockAllLevels();
    }

    public void UnlockAllEverything() {
        PlayerProgress.UnlockEverything();
    }

    public void UnlockAllAbilities() {
        // Resources.FindObjectsOfTypeAll also returns loaded assets and inactive objects, so every
        // AbilityModel in memory is collected.
        AbilityModel[] abilities = Resources.FindObjectsOfTypeAll(typeof(AbilityModel)) as AbilityModel[];
        foreach (AbilityModel ability in abilities) {
            GameView.Instance.CollectAbility(ability, false);
        }
    }

    /// <summary>
    /// List positions are matched to build indices. For example, build index 4 sets Level to 3 and
    /// collects the abilities of Levels[0] to Levels[2].
    /// </summary>
    public void UnlockUntilHere() {
        var index = SceneManager.GetActiveScene().buildIndex;
        PlayerProgress.CurrentProgress.Level = index - 1;//set to last level
        //collect all abilities up to here
        for (int i = 0; i < index - 1; i++) {
            foreach (AbilityModel ability in Levels[i].AbilitiesInThisLevel) {
                GameView.Instance.CollectAbility(ability, false);
            }
        }
    }

    /// <summary>
    /// Returns null when no entry has the active scene's build index.
    /// </summary>
    public LevelModel GetCurrentLevelModel() {
        return levels.Find(l => l.UnityScene.BuildIndex == SceneManager.GetActiveScene().buildIndex);
    }

}
