/*
 * Plays the swipe demonstration for the secret-text puzzle. It takes the first word in
 * WordContainer, finds the drop zone that word belongs to, and moves the hand from the screen
 * centre to the word. It then presses and drags from the word to the zone. It plays only while a
 * saved progress flag is unset, and it sets and saves that flag on the first showing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class TouchSwipeTutorialSecretText : TouchSwipeTutorial {
    
    public Transform WordContainer;
    public Transform DropContainer;

    Vector2 center;
    Vector2 from;
    Vector2 to;
   
    public override void ShowInstruction()
    {
        if (PlayerProgress.CurrentProgress.SeenSecretTextTutorial || currentRep >= Repetitions)
        {
            return;
        }
        if (realMove != null)
        {
            return;
        }
        if (WordContainer.transform.childCount < 1)
        {
            return;
        }
        if(!PlayerProgress.CurrentProgress.SeenSecretTextTutorial)
        {
            PlayerProgress.CurrentProgress.SeenSecretTextTutorial = true;
            PlayerProgress.Save();
        }
        
        var cs = myCanvas.GetComponent<CanvasScaler>();
        center = new Vector2(cs.referenceResolution.x/ 2f, cs.referenceResolution.y / 2f) / myCanvas.scaleFactor;
        var tDrag = WordContainer.transform.GetChild(0).GetComponent<RectTransform>();
        var dragable = tDrag.GetComponent<SecretDragable>();
        var dropZones = DropContainer.GetComponentsInChildren<SecretDropZone>().ToList();
        // The target is the drop zone whose MyIndex equals the word's MyDropable.
        var tDrop = dropZones.Find(d => d.MyIndex == dragable.MyDropable).GetComponent<RectTransform>();
        from = GetScreenCoordinates(tDrag).center;
        to = GetScreenCoordinates(tDrop).center;
        // The main drag is created but not started; the first move receives it as its follow-up,
        // and realMove refuses overlapping calls until the drag ends.
        realMove = MoveRoutine(from, to, true, false, null, MoveDuration, MoveEasing);
        Move(center, from, false, true, realMove, MoveDuration, MoveEasing);
        base.ShowInstruction();
    }

    Rect GetScreenCoordinates(RectTransform uiElement)
    {
        var worldCorners = new Vector3[4];
        // World corners come bottom-left, top-left, top-right, bottom-right, so corners 0 and 2
        // span the rectangle: corners (10, 20) and (110, 70) give width 100, height 50 and centre
        // (60, 45).
        uiElement.GetWorldCorners(worldCorners);
        var result = new Rect(
            worldCorners[0].x,
            worldCorners[0].y,
            worldCorners[2].x - worldCorners[0].x,
            worldCorners[2].y - worldCorners[0].y);
        return result;
    }
}
