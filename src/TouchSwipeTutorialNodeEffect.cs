/*
 * Shows the labelled swipe tutorial the first time the effect fires. The progress flag is set and
 * saved immediately, so the tutorial only plays while that flag is unset. The hint's movement is
 * built as a chain of move routines on the TouchSwipeTutorial. It comes in from off screen to the
 * start point, then runs the start-to-end move twice. The start and end come from two node
 * transforms when both vectors are zero, and from the screen vectors otherwise.
 */
using Evdarel;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TouchSwipeTutorialNodeEffect : NodeEffect
{
    public string TutorialCanvasLabel;
    public NodeView FromNode;
    public NodeView ToNode;
    public Vector2 FromV, ToV;
    public AnimationCurve Easing;
    public float Duration = 1f;

    // Use this for initialization
    public void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public override string GetName
    {
        get
        {
            return "FirstTimeCanvasIntroNodeEffect";
        }
    }

    /// <summary>
    /// Returns the first entry in TouchSwipeTutorial.All whose Label matches, or null when none
    /// does.
    /// </summary>
    TouchSwipeTutorial getLabeledCanvas(string label)
    {

        return TouchSwipeTutorial.All.Find(delegate (TouchSwipeTutorial c)
        {
            return c.Label.Equals(label);
        });
    }

    public override void ReallyDoEffect(IActor actor)
    {
        // Once seen (saved below), the controls tutorial is not shown again.
        if (!PlayerProgress.CurrentProgress.SeenControlsTutorial)
            showInstruction();
    }

    public override void ReallyUndoEffect(IActor actor)
    {
        
    }

    void showInstruction()
    {
        TouchSwipeTutorial com = getLabeledCanvas(TutorialCanvasLabel);
        // The flag is saved before the animation starts.
        PlayerProgress.CurrentProgress.SeenControlsTutorial = true;
        PlayerProgress.Save();

        // When both vectors are zero, the node transforms are used instead of screen positions.
        if (FromV.Equals(Vector2.zero) && ToV.Equals(Vector2.zero))
        {
            // The chain is built from the inside out: c first, then b wrapping c, and the outer
            // Move receives b.
            IEnumerator c = com.MoveRoutine(FromNode.transform, ToNode.transform, true, true, null, Duration, Easing);
            IEnumerator b = com.MoveRoutine(FromNode.transform, ToNode.transform, true, true, c, Duration, Easing);
            com.Move(com.OutOfScreen, FromNode.transform, false, false, b, Duration, Easing);
        }
        else
        {
            // This works out to half of FromV divided by the scale factor. For example, FromV
            // (400,200) at scale 2 gives (200,100) minus (100,50), which is (100,50).
            Vector2 s = FromV / com.MyCanvas.scaleFactor - (FromV / com.MyCanvas.scaleFactor) / 2;
            Vector2 e = ToV / com.MyCanvas.scaleFactor - (ToV / com.MyCanvas.scaleFactor) / 2;

            IEnumerator c = com.MoveRoutine(s, e, true, true, null, Duration, Easing);
            IEnumerator b = com.MoveRoutine(s, e, true, true, c, Duration, Easing);
            com.Move(com.OutOfScreen.position, s, false, false, b, Duration, Easing);
        }


    }
}
