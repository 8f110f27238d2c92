/*
 * Fills the loading screen from LevelLoader's static events: progress drives the logo fill and the
 * slider, and the start of a level load sets the localized title and text from the level's keys.
 */
using Evdarel;
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreenController : MonoBehaviour
{
    public Text MainTitle;
    public Text MainText;
    public Text IntelText;
    public Text DiscoveredText;
    public Transform AbilityContainer;

    public Image Logo;
    public Slider loadingSlider;

    void Clear()
    {
        MainText.text = string.Empty;
        IntelText.text = string.Empty;
        DiscoveredText.text = string.Empty;

        // Destroy takes effect at the end of the frame, so childCount and GetChild(i) stay stable
        // while the loop runs.
        for (int i = 0; i < AbilityContainer.childCount; i++)
        {
            Destroy(AbilityContainer.GetChild(i).gameObject);
        }
    }

    void Awake()
    {
        // Subscribing in Awake and removing in OnDestroy keeps the static events from calling into
        // a destroyed screen.
        LevelLoader.OnProgressUpdate += onProgressUpdate;
        LevelLoader.OnStartLevelLoading += onStartLevelLoading;
    }

	private void OnDestroy()
	{
		LevelLoader.OnProgressUpdate -= onProgressUpdate;
		LevelLoader.OnStartLevelLoading -= onStartLevelLoading;
	}

	void onProgressUpdate(float progress)
    {
        // Logo and slider are each optional.
        if(Logo != null)
        {
            Logo.fillAmount = progress;
        }
        if (loadingSlider != null)
        {
            loadingSlider.value = progress;
        }
    }

    void clearIcons()
    {
        for (int i = 0; i < AbilityContainer.childCount; i++)
        {
            Destroy(AbilityContainer.GetChild(i).gameObject);
        }
    }

    private void onStartLevelLoading(LevelModel level)
    {
        if (level != null)
        {
            MainText.text = Lang.Instance.GetText(level.LoadingText);
            MainTitle.text = Lang.Instance.GetText(level.LevelName);
        }
        else
        {
            // A null level blanks both texts instead of leaving the previous level's.
            MainText.text = string.Empty;
            MainTitle.text = string.Empty;
        }
    }
}
