/*
 * Shows tutorial hints one at a time. A pack from TutorialHintNodeEffect records its first hint as
 * seen, shows that hint's localized text and switches to the tutorial screen. NextHint then steps
 * through the pack, hiding and reshowing the canvas for each hint, and returns to the game screen
 * after the last one.
 */
using Evdarel;
using UnityEngine;
using UnityEngine.UI;

public class TutorialHintController : MonoBehaviour
{
    UICanvas myCanvas;
    public Text HintText;

    private TutorialSet[] currentHints;
    private int currentHintIndex;

    // Use this for initialization
    void Awake()
    {
        myCanvas = GetComponent<UICanvas>();
        TutorialHintNodeEffect.OnHint += onHint;
    }

    void OnDestroy()
    {
        TutorialHintNodeEffect.OnHint -= onHint;
    }

    private void onHint(TutorialPack Hints)
    {
        if (LevelStatisticsManager.Instance != null)
        {
            // Only the first hint's key is recorded; an empty Pack throws here.
            LevelStatisticsManager.Instance.AddSeenTutorial(Hints.Pack[0].HintText);
        }
        currentHints = Hints.Pack;
        currentHintIndex = 0;
        HintText.text = Lang.Instance.GetText(currentHints[currentHintIndex].HintText);
        GameView.Instance.SetGameState(gameObject.name, GameController.State.TUTORIAL_SCREEN);
    }

    public void NextHint()
    {
        // Calls made while the canvas is transitioning are ignored.
        if (myCanvas.IsInTransition)
        {
            return;
        }

        // With a three-hint pack, two calls show indices 1 and 2, and the third call returns to
        // the game screen.
        if (currentHintIndex + 1 >= currentHints.Length)
        {
            GameView.Instance.SetGameState(gameObject.name, GameController.State.GAME_SCREEN);
            myCanvas.Hide();
        }
        else
        {
            currentHintIndex++;

            myCanvas.Hide();

            HintText.text = Lang.Instance.GetText(currentHints[currentHintIndex].HintText);

            myCanvas.Show();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
