using System.Collections.Generic;
using UnityEngine;
using Evdarel;

/// <summary>
/// Shows its first child as a hologram only while one of MyDialogues is on screen.
/// </summary>
public class HologramActivator : MonoBehaviour
{
    public List<DialogueView> MyDialogues;

    void Awake()
    {
        StoryController.OnDialogue += onDialogue;
        Evdarel.GameController.OnGameStateChanged += onGameStateChanged;
    }

    private void OnEnable()
    {
        adjustPosition();
    }

    void OnDestroy()
    {
        StoryController.OnDialogue -= onDialogue;
        Evdarel.GameController.OnGameStateChanged -= onGameStateChanged;
    }

    private void onDialogue(DialogueView dv)
    {
        if (MyDialogues.Contains(dv))
        {
            adjustPosition();
            transform.GetChild(0).gameObject.SetActive(true);
        }
        else
        {
            // Any other dialogue hides it, so only one matching activator is visible at a time.
            transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    private void onGameStateChanged(Evdarel.GameController.State e)
    {
        switch (e)
        {
            // Hidden again when play resumes or a level starts.
            case Evdarel.GameController.State.GAME_SCREEN:
            case Evdarel.GameController.State.LEVELSTART_SCREEN:
                transform.GetChild(0).gameObject.SetActive(false);
                break;
            default:
                break;
        }
    }

    private void adjustPosition()
    {
        Vector3 currentPos = transform.parent.position;
        // Viewport point 80% across and halfway up the screen, 3 units in front of the main
        // camera.
        Vector3 newPos = new Vector3(0.8f, 0.5f, 3);
        Vector3 screenPoint = Camera.main.ViewportToWorldPoint(newPos);
        transform.position = screenPoint;
    }
}
