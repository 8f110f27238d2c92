using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Writes the rounded completion percentage for a level, for example 66.6 becomes "67% complete".
/// </summary>
public class DisplayLevelProgress : MonoBehaviour
{
    private Text progress;
    private string suffix = "% complete";

    public int LevelIndex;

    void Awake()
    {
        progress = GetComponent<Text>();
    }

    // Use this for initialization
    void Start()
    {
        setLevelProgress(LevelIndex);
    }

    void OnEnable()
    {
        setLevelProgress(LevelIndex);
    }

    private void setLevelProgress(int level)
    {
        // LevelIndex starts at 1 while LevelInfo starts at 0; a LevelIndex of 0 would go out of
        // range.
        LevelStats stats = PlayerProgress.CurrentProgress.LevelInfo[level - 1];

        if (stats != null)
        {
            int intVal = Mathf.RoundToInt(stats.NodePercentage);
            string newText = intVal + suffix;
            progress.text = newText;
        }
        else
        {
            progress.text = "N/A";
        }
    }
}
