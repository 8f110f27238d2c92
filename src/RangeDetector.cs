/*
 * A trigger on the range sphere that shows a marker on each actor entering it, if the actor
 * qualifies for the current range type, and hides the marker when the actor leaves. The marker
 * color comes from the first loaded AbilityModel whose MyAbility equals the range type, otherwise
 * from the player's selected ability, and otherwise it is cyan.
 */
using Evdarel;
using System.Linq;
using UnityEngine;

public class RangeDetector : MonoBehaviour
{
    public enum RangeVizTypeEnum
    {
        DISTRACT,
        HACK,
        USE,
        HOOK,
        TERMINAL
    }
    /// <summary>
    /// This is set through SetRangeViz by the visualizer before the sphere is shown.
    /// </summary>
    private RangeVizTypeEnum RangeVizType;

    public void SetRangeViz(RangeVizTypeEnum viz)
    {
        RangeVizType = viz;
    }
    void OnTriggerEnter(Collider other)
    {

        IActor actor = other.GetComponent<IActor>();

        if (actor != null)
        {
            switch (RangeVizType)
            {
                case RangeVizTypeEnum.DISTRACT:
                    if (!actor.CanBeDistracted)
                        return;
                    break;
                case RangeVizTypeEnum.HACK:
                    if (!actor.CanBeHacked)
                        return;
                    break;
                case RangeVizTypeEnum.USE:
                    if (!actor.CanBeUsed)
                        return;
                    break;
                // HOOK and TERMINAL also land here, so actors entering those ranges get only a
                // warning and no marker.
                default:
                    Debug.LogWarning("No RangeType set....don't know what to mark");
                    return;
            }
            // FindObjectsOfTypeAll also returns loaded assets, not just scene objects, and this
            // search runs on every actor that enters.
            var Abilities = Resources.FindObjectsOfTypeAll(typeof(AbilityModel)).ToList();
            var abilityModel = Abilities.Find(c => (c as AbilityModel).MyAbility.Equals(RangeVizType)) as AbilityModel;
            if (abilityModel != null)
            {
                actor.ShowMarker(abilityModel.AbilityColor);
            }
            else if (GameView.Instance.Player.SelectedAbility != null)
            {
                actor.ShowMarker(GameView.Instance.Player.SelectedAbility.AbilityColor);
            }
            else
            {
                actor.ShowMarker(Color.cyan);

            }
        }
    }
    /// <summary>
    /// Leaving hides the marker of any actor, whatever the range type or whether a marker was
    /// shown.
    /// </summary>
    void OnTriggerExit(Collider other)
    {
        if (other.GetComponent<IActor>() != null)
        {
            other.GetComponent<IActor>().HideMarker();
        }
    }
}
