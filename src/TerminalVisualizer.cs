/*
 * Draws an animated line from a terminal to one driven object: up from the first base, across at a
 * height, then down to the second base. SetUp builds a child LineRenderer styled from the owner's
 * runtime model and starts a coroutine that stretches the line one segment at a time. TearDown
 * stops that coroutine and destroys the child.
 */
using System.Collections;
using UnityEngine;

public class TerminalVisualizer : MonoBehaviour
{
    GameObject visualizer;
    private Vector3 movingPos;
    private Vector3 bottomA;
    private Vector3 bottomB;
    private Vector3 A;
    private Vector3 B;

    private Vector3[] points;
    private Vector3[] endPoints;

    private int currentPos;

    private bool initalized;

    private IEnumerator lineRoutine;

    private Evdarel.TerminalView owner;

    public void SetUp(Vector3 _bottomA, Vector3 _bottomB, float height, Evdarel.TerminalView _owner)
    {
        owner = _owner;

        // The line lives on a child object so TearDown can destroy it on its own.
        visualizer = new GameObject("TerminalLineViz");
        visualizer.transform.SetParent(transform);
        visualizer.transform.localScale = Vector3.one;

        var mylineRenderer = visualizer.AddComponent<LineRenderer>();
        mylineRenderer.positionCount = 4;

        mylineRenderer.material = owner.runtimeModel.VizLineMat;
        mylineRenderer.widthMultiplier = owner.runtimeModel.LineWidth;
        mylineRenderer.startColor = owner.runtimeModel.VizLineColor;
        mylineRenderer.endColor = owner.runtimeModel.VizLineColor;

        // The raised corners are the bases lifted along world up. With height 2 and base (1,0,0),
        // A is (1,2,0).
        A = new Vector3(0, height, 0) + _bottomA;
        B = new Vector3(0, height, 0) + _bottomB;

        bottomA = _bottomA;
        bottomB = _bottomB;

        points = new Vector3[4];
        endPoints = new Vector3[4];
        // All four points start at the first base, so the line begins collapsed to a point.
        for (int i = 0; i < points.Length; i++)
        {
            points[i] = _bottomA;
        }

        endPoints[0] = _bottomA;
        endPoints[1] = A;
        endPoints[2] = B;
        endPoints[3] = _bottomB;

        initalized = true;

        moveLine(mylineRenderer);
    }

    private void moveLine(LineRenderer LR)
    {
        // Starting again stops a running build so two routines never write the points at once.
        if (lineRoutine != null)
            StopCoroutine(lineRoutine);

        lineRoutine = this.moveLineRoutine(LR);
        StartCoroutine(lineRoutine);
    }

    private IEnumerator moveLineRoutine(LineRenderer r)
    {
        points[0] = endPoints[0];

        // Gradually make a point appear
        for (int i = 1; i < points.Length; i++)
        {
            var from = endPoints[i - 1];
            var to = endPoints[i];

            // The time is split by four, but only three segments animate. With BuildUpTime 2, each
            // segment takes 0.5 s and the build takes 1.5 s.
            var partTime = owner.runtimeModel.BuildUpTime / points.Length;
            for (float t = 0; t < partTime; t += Time.deltaTime)
            {
                var time01 = Mathf.InverseLerp(0, partTime, t);

                // Easing
                var buildTime = owner.runtimeModel.BuildMoveEasing.Evaluate(time01);

                // new posi moving point till end
                for (int j = i; j < points.Length; j++)
                {
                    points[j] = Vector3.Lerp(from, to, buildTime);
                }
                // update
                r.SetPositions(points);
                yield return null;
            }
        }

        // The loop can finish before the easing reaches 1, so the exact end points are set last.
        r.SetPositions(endPoints);

        // Cleared so TearDown and moveLine don't stop a finished routine.
        lineRoutine = null;
    }

    public void TearDown()
    {
        if (lineRoutine != null)
            StopCoroutine(lineRoutine);

        Destroy(visualizer);
    }
}
