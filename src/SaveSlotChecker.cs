using Evdarel;
using UnityEngine;

/// <summary>
/// Child 0 is shown when MySlot has a save, child 1 when it does not.
/// </summary>
public class SaveSlotChecker : MonoBehaviour
{
    public int MySlot;

    void OnEnable()
    {
        check();
    }

    void check()
    {
        if (PlayerProgress.HasSaveGame(MySlot))
        {
            transform.GetChild(0).gameObject.SetActive(true);
            transform.GetChild(1).gameObject.SetActive(false);
        }
        else
        {
            transform.GetChild(1).gameObject.SetActive(true);
            transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    public void OnClickLoad()
    {
        if (PlayerProgress.HasSaveGame(MySlot))
        {
            // Both branches load the slot (fresh data when it holds no save) and go to the main menu.
            PlayerProgress.SetSlot(MySlot, true);
            GameView.Instance.SetGameState(name, GameController.State.MAINMENU_SCREEN);
        }
        else
        {
            PlayerProgress.SetSlot(MySlot, true);
            GameView.Instance.SetGameState(name, GameController.State.MAINMENU_SCREEN);
        }
        // The journal goes with the slot (Log_<slot>.bin).
        LogController.loadLog();
    }
}
