/*
 * Keeps the main-menu buttons in line with saved progress, re-evaluating whenever the object is
 * enabled or started, progress is saved or loaded, or a scene loads. New Game and Continue are
 * opposites in every branch, and Secrets follows whether the player has played.
 */
using Evdarel;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NewGameLoadChecker : MonoBehaviour
{
    public Button NewGameMyButton;
    public Button ContinueButton;
    public Button SecretsButton;
    private void Awake()
    {
        // Handlers stay subscribed while the object is disabled and are removed only in OnDestroy.
        PlayerProgress.OnProgressSaved += onProgressSaved;
        PlayerProgress.OnProgressLoaded += onProgressLoaded;
        SceneManager.sceneLoaded += onLevelLoaded;
    }

    void Start()
    {
        checkButton();
    }

    private void OnEnable()
    {
        checkButton();
    }

    private void OnDestroy()
    {
        PlayerProgress.OnProgressSaved -= onProgressSaved;
        PlayerProgress.OnProgressLoaded -= onProgressLoaded;
        SceneManager.sceneLoaded -= onLevelLoaded;
    }

    void onLevelLoaded(Scene s, LoadSceneMode loadMode)
    {
        onProgressSaved();
    }

    void onProgressSaved()
    {
        checkButton();
    }

    void onProgressLoaded()
    {
        checkButton();
    }

    void checkButton()
    {
        bool val = PlayerProgress.HasSaveGame(0);
        // Visibility rests on the in-memory HasPlayed flag.
        val = PlayerProgress.CurrentProgress.HasPlayed;
        SecretsButton.gameObject.SetActive(val);

        NewGameMyButton.gameObject.SetActive(!val);
        // Before the game is finished, Continue appears once the player has played; afterwards it
        // depends on which level was last visited.
        if (!PlayerProgress.CurrentProgress.FinishedGame)
        {
            ContinueButton.gameObject.SetActive(val);
            NewGameMyButton.gameObject.SetActive(!val);
        }
        else
        {
            if (PlayerProgress.CurrentProgress.LastVisitedLevel == (int)SceneIndex.ScrapLegAndSS)
            {
                //last played level has been 6, so the game has been finished
                ContinueButton.gameObject.SetActive(false);
                NewGameMyButton.gameObject.SetActive(true);
            }
            else
            {
                //last played level wasnt 6, so it has not been finished yet
                ContinueButton.gameObject.SetActive(true);
                NewGameMyButton.gameObject.SetActive(false);
            }
        }
    }
}
