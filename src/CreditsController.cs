using System.Collections.Generic;
using UnityEngine;
using Evdarel;

/// <summary>
/// Credits slideshow: turns one camera on at a time, moves forward automatically after
/// StayDuration, and can be swiped either way.
/// </summary>
public class CreditsController : MonoBehaviour
{
    public List<GameObject> Cameras;
    public float StayDuration = 5;
    private int currentCamIndex = 0;
    private float lastChange;
    private bool initiated;
    private float ownTimer;

    void Awake()
    {
        GameController.OnGameStateChanged += onGameStateChanged;
        // Swiping right goes back and swiping left goes forward.
        SwipeDetection.OnSwipeRight += previous;
        SwipeDetection.OnSwipeLeft += next;
    }

    void OnDestroy()
    {
        GameController.OnGameStateChanged -= onGameStateChanged;
        SwipeDetection.OnSwipeRight -= previous;
        SwipeDetection.OnSwipeLeft -= next;
    }

    private void onGameStateChanged(GameController.State e)
    {
        if (e == GameController.State.CREDITS_SCREEN)
        {
            initiate();
        }
        else
        {
            initiated = false;
            // Turns off whichever camera is showing when the game leaves the credits, so a later
            // visit starts clean.
            Cameras[currentCamIndex].gameObject.SetActive(false);
            currentCamIndex = 0;
        }
    }

    private void initiate()
    {
        Cameras[0].gameObject.SetActive(true);
        // Measures from ownTimer rather than Time.time, so the dwell timer can pause.
        lastChange = ownTimer;
        initiated = true;
    }

    void Update()
    {
        if(initiated)
        {
            // The timer stops while a key or touch is held, so holding keeps the current shot on
            // screen.
            if(!Input.anyKey)
            {
                ownTimer += Time.deltaTime;
            } 

            if(ownTimer >= lastChange + StayDuration)
            {
                next();
            }
        }
    }

    public void next()
    {
        if (!initiated)
        {
            return;
        }

        // Stepping past the last camera goes back to the main menu instead of wrapping around.
        Cameras[currentCamIndex].gameObject.SetActive(false);
        currentCamIndex++;
        if (currentCamIndex < Cameras.Count)
        {
            Cameras[currentCamIndex].gameObject.SetActive(true);
        }
        else
        {
            goToMainMenu();
        }

        lastChange = ownTimer;
    }

    public void previous()
    {
        if (!initiated)
        {
            return;
        }

        Cameras[currentCamIndex].gameObject.SetActive(false);
        // Stepping back from the first camera (index goes to -1) also exits to the main menu.
        currentCamIndex--;
        if (currentCamIndex >= 0)
        {
            Cameras[currentCamIndex].gameObject.SetActive(true);
        }
        else
        {
            goToMainMenu();
        }

        lastChange = ownTimer;
    }

    private void goToMainMenu()
    {
        ownTimer = 0;
        lastChange = 0;
        initiated = false;
        currentCamIndex = 0;
        GameView.Instance.SetGameState(name, GameController.State.MAINMENU_SCREEN);
    }
}
