/*
 * Serializable cheat definition: a label, an ordered sequence of controller actions, a keyboard
 * key, a clip, and an event that ActivateCheat fires.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using Evdarel;

namespace Evdarel.Interfaces {

[System.Serializable]
public class SequenceCheat
{
    /// <summary>
    /// The values number a 3x3 grid column by column from the bottom left: column times 3 plus row
    /// counted from the bottom, so TOP_RIGHT is 2*3+2 = 8.
    /// </summary>
    public enum ControllerActions
    {
        TOP_LEFT = 2,
        TOP_CENTER = 5,
        TOP_RIGHT =8,

        MIDDLE_LEFT = 1,
        MIDDLE_CENTER = 4,
        MIDDLE_RIGHT = 7,

        BOTTOM_LEFT = 0,
        BOTTOM_CENTER = 3,
        BOTTOM_RIGHT = 6,
    }

    public string Lable = "Unknown Cheat";
    public UnityEvent OnCheatEntered;
    public List<ControllerActions> ActionSequence;

    public KeyCode KeyboardKey;
    public AudioClip Clip;

    public ControllerActions EnterAction
    {
        get{ return ActionSequence[0]; }
    }

    public ControllerActions ExitAction
    {
        get{ return ActionSequence[ActionSequence.Count-1]; }
    }

    public void ActivateCheat()
    {
        Debug.Log("Cheat activated");
        if(OnCheatEntered != null)
            OnCheatEntered.Invoke();
    }
}
}
