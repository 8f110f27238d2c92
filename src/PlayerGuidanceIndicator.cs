/*
 * Shows ActiveIndicator when the scene's PlayerGuidance reports it is initiated and hides it
 * otherwise, checking once in Start, after UI transitions that end on the pause screen, and
 * whenever Check is called.
 */
using Evdarel;
using UnityEngine;
using UnityEngine.UI;

public class PlayerGuidanceIndicator : MonoBehaviour {

    private Button myButton;
    private UICanvas myCanvas;

#pragma warning disable 649
    public Image ActiveIndicator;
#pragma warning restore 649

    private void Start() {

        UICanvas.OnTransitionOver += onTransitionOver;

        check();

    }

    private void OnDestroy() {
        UICanvas.OnTransitionOver -= onTransitionOver;
    }

    private void onTransitionOver() {

        if (GameView.Instance.CurrentState == GameController.State.PAUSE_SCREEN) {
            check();
        }

    }

    public void Check() {
        check();
    }

    private void check() {

        PlayerGuidance pg = FindObjectOfType<PlayerGuidance>();

        // With no PlayerGuidance in the scene the indicator keeps whatever state it had.
        if (pg == null) {
            return;
        }

        if (pg.Initiated) {
            ActiveIndicator.gameObject.SetActive(true);
        } else {
            ActiveIndicator.gameObject.SetActive(false);
        }

    }

}
