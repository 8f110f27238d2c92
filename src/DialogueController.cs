using UnityEngine;
using UnityEngine.UI;
using Evdarel;
using Utils.Helpers;

/// <summary>
/// Shows dialogue screens raised by StoryController, with the voice clip, and follows only the
/// first option.
/// </summary>
public class DialogueController : MonoBehaviour
{
    public Image MainImage;
    public Text TheText;
    public Button TheButton;

    private DialogueView currentView;
    private AudioObject AO;

    void Awake()
    {
        StoryController.OnDialogue += onDialogue;
    }

    void OnDestroy()
    {
        StoryController.OnDialogue -= onDialogue;
    }

    public void Next()
    {
        // Only the first option is ever followed; with no options the dialogue closes and the game
        // returns to GAME_SCREEN.
        if(currentView.DialogueOptions.Count > 0)
        {
            // The target is cast with as, so a TargetView that is not a DialogueView comes through
            // as null.
            onDialogue(currentView.DialogueOptions[0].DialogueAction.TargetView as DialogueView);
        } else
        {
            if(AO != null && AO.Source.isPlaying)
            {
                AO.Source.Stop();
            }
            GameView.Instance.SetGameState(name, GameController.State.GAME_SCREEN);
        }
    }

    private void onDialogue(DialogueView dv)
    {
        currentView = dv;
        GameView.Instance.SetGameState(name, GameController.State.DIALOGUE_SCREEN);
        TheText.text = Lang.Instance.GetText(dv.name);
        if(dv.DialogueOptions.Count > 0)
        {
            TheButton.transform.GetChild(0).GetComponent<Text>().text = Lang.Instance.GetText(dv.DialogueOptions[0].DialogueOptionText);
        }
        MainImage.sprite = dv.DialogueImage;

        // Stops the previous voice line before starting a new one, so lines never overlap.
        if(AO != null && AO.Source.isPlaying)
        {
            AO.Source.Stop();
        }

        AO = AudioObject.Create(SFXManager.VocalGroup, dv.Voice, Camera.main.transform);
        AO.Play(1.0f, 0f);
    }
}
