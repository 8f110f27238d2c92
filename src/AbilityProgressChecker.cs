using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Evdarel;

/// <summary>
/// Enables or locks a button depending on whether the player owns AbilityToCheck, and refreshes on
/// save, load, scene load and enable.
/// </summary>
public class AbilityProgressChecker : MonoBehaviour
{
    public AbilityModel AbilityToCheck;
    public Button MyButton;

    private bool colorSet;

    void Awake()
    {
        PlayerProgress.OnProgressSaved += onProgressSaved;
        PlayerProgress.OnProgressLoaded += onProgressLoaded;
        SceneManager.sceneLoaded += onLevelLoaded;
    }

    // Use this for initialization
    void Start()
    {
        // Runs the check again in Start because OnEnable can fire before progress is ready on the
        // first frame.
        onProgressSaved();
    }

    void OnEnable()
    {
        onProgressSaved();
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
        checkAbility();
    }

    private void onProgressLoaded()
    {
        checkAbility();
    }

    private void checkAbility()
    {
        // KEYCARD buttons are tinted on their own Image; every other ability tints the first
        // child's Image and fades the button's own Image.
        Image btnImage = MyButton.GetComponent<Image>();

        // colorSet is never set to true, so the tint is applied again on every check.
        if (!colorSet)
        {
            if (AbilityToCheck.MyAbility != AbilityModel.AbilityTypeEnum.KEYCARD)
            {
                btnImage = MyButton.gameObject.transform.GetChild(0).GetComponent<Image>();
            }

            btnImage.color = AbilityToCheck.AbilityColor;
        }

        // Abilities are matched by name, so AbilityName has to match the string stored in the save
        // exactly.
        if (PlayerProgress.CurrentProgress.Abilities.Contains(AbilityToCheck.AbilityName))
        {
            MyButton.interactable = true;

            if (AbilityToCheck.MyAbility != AbilityModel.AbilityTypeEnum.KEYCARD)
            {
                btnImage = MyButton.GetComponent<Image>();
                Color col = btnImage.color;
                col.a = 1.0f;
                btnImage.color = col;
            }
        }
        else
        {
            MyButton.interactable = false;

            if (AbilityToCheck.MyAbility != AbilityModel.AbilityTypeEnum.KEYCARD)
            {
                btnImage = MyButton.GetComponent<Image>();
                Color col = btnImage.color;
                // Locked non-keycard buttons drop to 20% alpha, so they stay visible but look
                // faded.
                col.a = 0.2f;
                btnImage.color = col;
            }
        }
    }
}
