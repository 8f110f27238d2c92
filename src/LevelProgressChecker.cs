using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Evdarel;

/// <summary>
/// Shows, locks or hides a level button according to save progress, found secret texts, or dev
/// mode.
/// </summary>
public class LevelProgressChecker : MonoBehaviour
{
    public int LevelIndex;
    public Button MyButton;
    public bool CheckForSaveGame;
    public bool CheckForSecretText;
    public bool CompletelyDisable;
    public bool handleLockIcon;

    private GameObject lockIcon;

    void Awake()
    {
        PlayerProgress.OnProgressSaved += onProgressSaved;
        PlayerProgress.OnProgressLoaded += onProgressLoaded;
        SceneManager.sceneLoaded += onLevelLoaded;

        // With handleLockIcon set, MyButton must have a second child, which is the lock icon.
        if(handleLockIcon)
        {
            lockIcon = MyButton.gameObject.transform.GetChild(1).gameObject;
        }
    }

    // Use this for initialization
    void Start()
    {
        checkLevel();
    }

    void OnEnable()
    {
        checkLevel();
    }

    void OnDestroy()
    {
        PlayerProgress.OnProgressSaved -= onProgressSaved;
        PlayerProgress.OnProgressLoaded -= onProgressLoaded;
        SceneManager.sceneLoaded -= onLevelLoaded;
    }

    private void onLevelLoaded(Scene s, LoadSceneMode loadMode)
    {
        onProgressSaved();
    }

    private void onProgressSaved()
    {
        checkLevel();
    }

    private void onProgressLoaded()
    {
        checkLevel();
    }

    private void checkLevel()
    {
        // A "devmode" pref above 0 unlocks every button, whatever the progress.
        int devMode = BFPlayerPrefs.GetInt("devmode", 0);

        bool devModeEnabled = devMode > 0 ? true : false;
        if (!devModeEnabled)
        {
            // The modes are checked in order: secret text first, then save game, then level
            // reached; only the first one that is set applies.
            if (CheckForSecretText)
            {
                // Level >= 0 is used as the sign that a save exists; with no save the button stays
                // locked.
                if (PlayerProgress.CurrentProgress != null && PlayerProgress.CurrentProgress.Level >= 0)
                {
                    // LevelIndex starts at 1; the button unlocks once at least one secret text has
                    // been found in that level.
                    if (PlayerProgress.CurrentProgress.LevelInfo[LevelIndex - 1].FoundSecretTexts != null && PlayerProgress.CurrentProgress.LevelInfo[LevelIndex - 1].FoundSecretTexts.Count > 0)
                    {
                        // CompletelyDisable hides the whole button; otherwise the button stays
                        // visible but is not interactable.
                        if (CompletelyDisable)
                        {
                            MyButton.gameObject.SetActive(true);
                        }
                        else
                        {
                            MyButton.interactable = true;
                        }
                    }
                    else
                    {
                        if (CompletelyDisable)
                        {
                            MyButton.gameObject.SetActive(false);
                        }
                        else
                        {
                            MyButton.interactable = false;
                        }
                    }
                }
                else
                {
                    if (CompletelyDisable)
                    {
                        MyButton.gameObject.SetActive(false);
                    }
                    else
                    {
                        MyButton.interactable = false;
                    }
                }
            }
            else if (CheckForSaveGame)
            {
                if (PlayerProgress.CurrentProgress != null && PlayerProgress.CurrentProgress.Level >= 0)
                {
                    if (CompletelyDisable)
                    {
                        MyButton.gameObject.SetActive(true);
                    }

                    MyButton.interactable = true;

                    if(lockIcon != null)
                    {
                        lockIcon.SetActive(false);
                    }
                }
                else
                {
                    if (CompletelyDisable)
                    {
                        MyButton.gameObject.SetActive(false);
                    }

                    MyButton.interactable = false;

                    if(lockIcon != null)
                    {
                        lockIcon.SetActive(true);
                    }
                }
            }
            else
            {

                // Unlocks level N once the saved Level is at least N. Unlike the other modes, this
                // one does not check CurrentProgress for null.
                if (PlayerProgress.CurrentProgress.Level >= LevelIndex)
                {
                    if (CompletelyDisable)
                    {
                        MyButton.gameObject.SetActive(true);
                    }

                    MyButton.interactable = true;

                    if(lockIcon != null)
                    {
                        lockIcon.SetActive(false);
                    }
                }
                else
                {
                    if (CompletelyDisable)
                    {
                        MyButton.gameObject.SetActive(false);
                    }

                    MyButton.interactable = false;

                    
                    if(lockIcon != null)
                    {
                        lockIcon.SetActive(true);
                    }
                }
            }
        }
        else
        {
            if (CompletelyDisable)
            {
                MyButton.gameObject.SetActive(true);
            }

            MyButton.interactable = true;
         
            if(lockIcon != null)
            {
                lockIcon.SetActive(false);
            }
        }
    }
}
