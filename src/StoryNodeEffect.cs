/*
 * Shows a story when a node effect fires. An ability-dependent alternative can replace the default
 * story. getStory checks StorySwitches in list order, and the first ability the player holds
 * decides the result. A matching entry without a story means nothing is shown; with no match,
 * MyStory is used. If the game is not on the game screen, the story is passed to OnStashStory
 * instead of being shown. The events are static, so listeners receive them from every instance.
 */
using Evdarel;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AbilityStorySwitch
{
    public AbilityModel Ability;
    public StoryView Story;
}

public class StoryNodeEffect : NodeEffect
{
    public static Action<StoryView, bool> OnStory;
    public static Action<StoryView> OnStashStory;
    public static Action<StoryNodeEffect> OnNewStoryNodeEffect;

    public StoryView MyStory;
    public List<AbilityStorySwitch> StorySwitches;
    private bool triggeredOutsideGame;

    public override void Awake()
    {
        base.Awake();
    }

    public void Start()
    {

    }

    public override string GetName
    {
        get
        {
            return "StoryNodeEffect";
        }
    }

    /// <summary>
    /// Lets other code raise OnStory directly, without a node effect.
    /// </summary>
    public static void ManualStorytrigger(StoryView sv, bool show = false)
    {
        if (OnStory != null)
        {
            OnStory(sv, show);
        }
    }

    private StoryView getStory()
    {
        if (StorySwitches != null && StorySwitches.Count > 0)
        {
            foreach (AbilityStorySwitch a in StorySwitches)
            {
                if (GameView.Instance.Player.HasAbility(a.Ability))
                {
                    if (a.Story == null)
                    {
                        Debug.Log("Has Ability but no alternate Story defined.");
                        // Returning null here makes ReallyDoEffect show nothing. It does not fall
                        // back to MyStory.
                        return null;
                    }
                    Debug.Log("Has Ability. Showing alternate Story.");
                    return a.Story;
                }
            }
        }
        return MyStory;
    }


    public override void ReallyDoEffect(IActor actor)
    {
        StoryView s = getStory(); 
        if(s == null)
        {
            return;
        }

        // Outside the game screen, the story is only stashed, and OnNewStoryNodeEffect is not
        // raised.
        if (GameView.Instance.CurrentState != GameController.State.GAME_SCREEN)
        {
            if (OnStashStory != null && s != null)
            {
                OnStashStory(s);
            }
        }
        else
        {
            if (OnStory != null && s != null)
            {
                OnStory(s, false);
            }
            if(OnNewStoryNodeEffect != null)
            {
                OnNewStoryNodeEffect(this);
            }
        }
    }

    public override void ReallyUndoEffect(IActor actor)
    {
    }
}
