/*
 * Builds a random path of points that starts at the canvas reference-resolution center and
 * alternates axis-aligned and diagonal steps heading away from it. AnimatePath then reveals the
 * path on a UILineRenderer as a progress value grows from 0 to 1, showing the points passed so far
 * plus a tip moving along the current segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using System.Collections;

[RequireComponent (typeof(UILineRenderer))]
public class RandomUILinePathFinder : MonoBehaviour {


    // Variables to configure Path
    public int PathLength = 10;
    [Tooltip("The angle at which the line should choose another direction (in degree)")]
    public int TurnAngle = 45;
    public float LineMinLength = .1f;
    public float LineMaxLength = 12f;

    private UILineRenderer Line;
    private Vector3 startPoint = Vector3.zero;

    public Canvas ParentCanvas;
    private CanvasScaler parentCanvasScaler;

    private float polarOffset = 0f;
    private List<Vector2> path;
    private Vector2 screenCenter;
    private int lastPathPosFrom = -1;
    private Vector2 last;

    void Awake()
    {
        Line = GetComponent<UILineRenderer>();
        path = new List<Vector2>();

        parentCanvasScaler = ParentCanvas.GetComponent<CanvasScaler>();
        // The center is in reference-resolution units, taken from the CanvasScaler that the parent
        // canvas must carry.
        screenCenter = new Vector2(parentCanvasScaler.referenceResolution.x/2f,parentCanvasScaler.referenceResolution.y/2f);
      
        
        RegeneratePath();
    }


    public void RegeneratePath () {
        path.Clear();
        path.Add(screenCenter);
        Line.Points = path.ToArray();

        last = screenCenter;
        generateRandomLinePath();
    }

    // Generate a line Path beginning with startpoint and using a pattern of using straight lines sometimes and
    // no-straight lines sometimes
    private void generateRandomLinePath()
    {
        // The path ends with PathLength + 1 points: the center and one per step.
        for (int i = 0; i < PathLength; i++)
        {
            last = getNextPosition(last, i);
            path.Add(last);
        }

    }

    /// <summary>
    /// Waits two seconds, then drives AnimatePath from 0 toward 1 over dur seconds.
    /// </summary>
    IEnumerator loadingSim (float dur) {
        yield return new WaitForSeconds(2f);
        float l = 0;
        for (float f = 0; f < dur; f+=Time.deltaTime)
        {
            l = Mathf.InverseLerp(0,dur,f);
            AnimatePath(l);
            yield return null;
        }
    }

    Vector2[] getLimitedPath (int limit) {
        // Clamped so the index stays inside the list; with limit 0 the line is just the first
        // segment.
        if (limit >= path.Count) limit = path.Count-1;
        List<Vector2> tp = new List<Vector2>();
        if (limit != 0)
        {
            tp.Add(path[0]);
            for (int i = 1; i <= limit; i++)
            {
                tp.Add(path[i]);
            }
            // This trailing copy is the point that AnimatePath overwrites with the moving tip.
            tp.Add(path[limit-1]);
        } else {
            tp.Add(path[0]);
            tp.Add(path[1]);
        }

        return tp.ToArray();
    }

    public void AnimatePath (float l) {

        Vector2 lastPos = Vector2.zero;

        // With 11 points and l = 0.5 both give 5.5, so from is 5 and to is 6; t below is then 0.5,
        // putting the tip midway between path[5] and path[6]. At l = 1 both are 11, past the last
        // index, so the tip stays where it was.
        int from = Mathf.FloorToInt(Mathf.Lerp(0,path.Count,l));
        int to = Mathf.CeilToInt(Mathf.Lerp(0,path.Count,l));

        if (lastPathPosFrom != from) {
            lastPathPosFrom = from;
            Line.Points = getLimitedPath(from);
            
        }
        
        float step = 1f/path.Count;
    
        float t = Mathf.InverseLerp(from*step,to*step,l);
        if (path.Count-1 >= to) {
            lastPos = Vector3.Lerp(path[from],path[to],t);
            Line.Points[Line.Points.Length-1] = lastPos;
        }




        // Writing one element of Points bypasses its setter; turning the graphic off and on marks
        // it dirty so its mesh is rebuilt.
        Line.enabled = false;
        Line.enabled = true;
    }

    private Vector2 getNextPosition(Vector3 lastPosition, int i)
    {

        // Even steps are axis-aligned and odd ones diagonal, so step 0 from the center is always
        // straight.
        if (i % 2 == 0) {
            return getRandomStraightLine(lastPosition);
        } else {
            return getRandomUnstraightLine(lastPosition);
        }
        
     

    }


    private Vector2 getRandomUnstraightLine (Vector2 lastPos) {

        //get current Direction, generate a random unstraight line towards the outside

        Vector2 currentDir = (lastPos-screenCenter).normalized;
        Vector2[] closedDir = new Vector2[2];


        // The y checks run last and overwrite the x choice whenever y is nonzero, so x decides
        // only for a direction lying exactly on the horizontal axis.
        if (currentDir.x > 0) {
            closedDir[0] = new Vector2(1,1);
            closedDir[1] = new Vector2(1,-1);
        }
        if (currentDir.x < 0) {
            closedDir[0] = new Vector2(-1,1);
            closedDir[1] = new Vector2(-1,-1);
        }
        if (currentDir.y > 0) {
            closedDir[0] = new Vector2(1,1);
            closedDir[1] = new Vector2(-1,1);
        }
        if (currentDir.y < 0) {
            closedDir[0] = new Vector2(1,-1);
            closedDir[1] = new Vector2(-1,-1);
        }

        int idx = UnityEngine.Random.Range(0,2);
        Vector2 dir = closedDir[idx];
        float d = UnityEngine.Random.Range(LineMinLength,LineMaxLength);
        // The diagonal is not normalized, so the step covers about 1.41 times d.
        return (lastPos+dir*d);

    }

    private Vector2 getRandomStraightLine (Vector2 lastPos) {

        Vector2 currentDir = (lastPos-screenCenter).normalized;
        Vector2[] closedDir = new Vector2[2];


        Vector2 right = new Vector2(1,0);
        Vector2 bottom = new Vector2(0,-1);
        Vector2 left = new Vector2(-1,0);
        Vector2 top = new Vector2(0,1);

        // A zero component counts as bottom or right, so the first step from the center goes down
        // or right.
        if (currentDir.y > 0) closedDir[0] = top; else closedDir[0] = bottom;
        if (currentDir.x < 0) closedDir[1] = left; else closedDir[1] = right;

        int idx = UnityEngine.Random.Range(0,2);
        float d = UnityEngine.Random.Range(LineMinLength,LineMaxLength);
        return (lastPos+closedDir[idx]*d);

    }


}
