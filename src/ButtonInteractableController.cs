/*
 * Sets the Button's interactable flag from the intro/outro state, once at Start and again whenever
 * a UI canvas transition ends while the game is on the pause screen.
 */
using Evdarel;
using UnityEngine;
using UnityEngine.UI;

public class ButtonInteractableController : MonoBehaviour {
    private UnityEngine.UI.Button myButton;

    public bool AllowInIntro;
    public bool AllowInOutro;
    UICanvas myCanvas;

    private void Start()
    {
        UICanvas.OnTransitionOver+= onTransitionOver;
        check();
    }

    private void OnDestroy()
    {
        // The event is static, so leaving the handler attached would keep calling into a destroyed
        // component.
        UICanvas.OnTransitionOver -= onTransitionOver;
    }

    private void onTransitionOver()
    {
        if(GameView.Instance.CurrentState == GameController.State.PAUSE_SCREEN)
        {
            check();
        }
    }

    private void check()
    {
        myButton = GetComponent<Button>();
        // Intro is checked first, so if both flags are set, AllowInIntro decides.
        if (IntroSkipController.InIntro)
        {
            myButton.interactable = AllowInIntro;
        }
        else if (IntroSkipController.InOutro)
        {
            myButton.interactable = AllowInOutro;
        }
        else
        {
            myButton.interactable = true;
        }
    }

}
