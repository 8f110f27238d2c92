using UnityEngine;
using Evdarel;

/// <summary>
/// Shows 0 to 3 stars from a level's node percentage.
/// </summary>
public class LevelRatingController : MonoBehaviour
{
    public Star Star1;
    public Star Star2;
    public Star Star3;

    public LevelModel Level;

    /// <summary>
    /// Each star has an outline (Locked) and a fill (Unlocked) drawn over it.
    /// </summary>
    [System.Serializable]
    public struct Star
    {
        public GameObject Locked;
        public GameObject Unlocked;
    }

    void Awake()
    {
        PlayerProgress.OnProgressLoaded += updateRating;
        PlayerProgress.OnProgressSaved += updateRating;
    }

    private void OnEnable()
    {
        updateRating();
    }

    void OnDestroy()
    {
        PlayerProgress.OnProgressLoaded -= updateRating;
        PlayerProgress.OnProgressSaved -= updateRating;
    }

    private void updateRating()
    {
        // Uses the scene's build index minus 1, which assumes level scenes come straight after
        // build index 0.
        LevelStats stats = PlayerProgress.CurrentProgress.LevelInfo[Level.UnityScene.BuildIndex - 1];

        // An unplayed level, or 0%, shows no stars at all, not even outlines.
        if (stats == null || stats.NodePercentage <= 0)
        {
            Star1.Locked.SetActive(false);
            Star1.Unlocked.SetActive(false);
            Star2.Locked.SetActive(false);
            Star2.Unlocked.SetActive(false);
            Star3.Locked.SetActive(false);
            Star3.Unlocked.SetActive(false);
        }
        else if (stats.NodePercentage > 0 && stats.NodePercentage < 50)
        {
            Star1.Locked.SetActive(true);
            Star1.Unlocked.SetActive(false);
            Star2.Locked.SetActive(true);
            Star2.Unlocked.SetActive(false);
            Star3.Locked.SetActive(true);
            Star3.Unlocked.SetActive(false);
        }
        else if (stats.NodePercentage >= 50 && stats.NodePercentage < 75)
        {
            Star1.Locked.SetActive(true);
            Star1.Unlocked.SetActive(true);
            Star2.Locked.SetActive(true);
            Star2.Unlocked.SetActive(false);
            Star3.Locked.SetActive(true);
            Star3.Unlocked.SetActive(false);
        }
        else if (stats.NodePercentage >= 75 && stats.NodePercentage < 100)
        {
            Star1.Locked.SetActive(true);
            Star1.Unlocked.SetActive(true);
            Star2.Locked.SetActive(true);
            Star2.Unlocked.SetActive(true);
            Star3.Locked.SetActive(true);
            Star3.Unlocked.SetActive(false);
        }
        else
        {
            Star1.Locked.SetActive(true);
            Star1.Unlocked.SetActive(true);
            Star2.Locked.SetActive(true);
            Star2.Unlocked.SetActive(true);
            Star3.Locked.SetActive(true);
            Star3.Unlocked.SetActive(true);
        }
    }
}
