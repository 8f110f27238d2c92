/*
 * Turns single-finger touch input into static tap and swipe events, checked once per frame from
 * Update. A release counts as a swipe when it comes within maxSwipeTime of the touch start, lies
 * more than minSwipeDist from the start point, and no Stationary phase was seen; the larger axis
 * of the delta picks one directional Action, then OnSwipe gets the raw delta. OnSwipeStarted
 * reports the delta from the start on each move, and OnSwipeEnded fires on every release.
 * ProcessMouse applies the same test to mouse button 0.
 */
using UnityEngine;
using System;

public class SwipeDetection : MonoBehaviour
{
    /// <summary>
    /// Static, so subscribers receive gestures from any SwipeDetection instance without holding a
    /// reference to it.
    /// </summary>
    public static event Action<Vector2> OnSwipe;
    public static event Action<Vector2> OnTap;

    public float SwipeThreshold = 1f;

    private float fingerStartTime = 0;
    private Vector2 fingerStartPos = Vector2.zero;

    private bool isSwipe;
    public static Action OnSwipeUp, OnSwipeDown, OnSwipeRight, OnSwipeLeft;

    /// <summary>
    /// Distances are in screen pixels and times are in seconds from Time.time.
    /// </summary>
    private float minSwipeDist = 50;
    private float maxSwipeTime = 0.5f;

    private bool isAnySwipe;
    private Vector3 lastPos;
    private Vector3 mouseStartPos = Vector3.zero;

    private bool beginSent;
    public static event Action<Vector2> OnSwipeStarted;
    public static event Action<Vector2> OnSwipeEnded;

    void Update()
    {
        ProcessTouch();
    }

    bool klicked = false;
    void ProcessMouse()
    {
        // Records the start position and time once per press; klicked stays true until the button
        // is released.
        if (!klicked && Input.GetMouseButtonDown(0))
        {
            klicked = true;
            mouseStartPos = Input.mousePosition;
            fingerStartTime = Time.time;
        }

        if (klicked && Input.GetMouseButtonUp(0))
        {
            klicked = false;
            beginSent = false;

            float gestureTime = Time.time - fingerStartTime;
            float gestureDist = (Input.mousePosition - mouseStartPos).magnitude;

            if (isSwipe && gestureTime < maxSwipeTime && gestureDist > minSwipeDist)
            {
                Vector2 direction = Input.mousePosition - mouseStartPos;

                Vector2 swipeType = Vector2.zero;

                if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
                    swipeType = Vector2.right * Mathf.Sign(direction.x); else swipeType = Vector2.up * Mathf.Sign(direction.y);
                if (swipeType.x != 0.0f)
                {
                    if (swipeType.x > 0.0f)
                        OnSwipeRight?.Invoke();
                    else
                        OnSwipeLeft?.Invoke();
                    isAnySwipe = true;
                }
                if (swipeType.y != 0.0f)
                {
                    if (swipeType.y > 0.0f)
                        OnSwipeUp?.Invoke();
                    else
                        OnSwipeDown?.Invoke();
                    isAnySwipe = true;
                }

                // One of the two blocks above has always set it, so OnSwipe fires for every
                // accepted swipe; clearing it makes the next gesture start from false.
                if (isAnySwipe)
                {
                    OnSwipe?.Invoke(direction);
                    isAnySwipe = false;
                }
            }
            else
            {
                OnTap?.Invoke(Input.mousePosition);
            }
            OnSwipeEnded?.Invoke(Input.mousePosition);
        }

        // Runs on the press frame too, so the first OnSwipeStarted carries a zero delta; isSwipe
        // is never cleared on this path, so only time and distance decide.
        if (klicked)
        {
            isSwipe = true;
            if (OnSwipeStarted != null)
            {
                Vector2 dir = Input.mousePosition - mouseStartPos;
                OnSwipeStarted(dir);
                beginSent = true;
            }
        }
    }

    void ProcessTouch()
    {
        // Handle native touch events
        if (Input.touchCount > 0 && Input.touchCount < 2)
        {
            foreach (Touch touch in Input.touches)
            {
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        isSwipe = true;
                        fingerStartTime = Time.time;
                        fingerStartPos = touch.position;
                        // Every touch start raises OnTap, so a swipe is also reported as a tap
                        // first.
                        OnTap?.Invoke(touch.position);
                        break;
                    case TouchPhase.Moved:
                        if (OnSwipeStarted != null)
                        {
                            Vector2 dir = touch.position - fingerStartPos;
                            OnSwipeStarted(dir);
                            beginSent = true;
                        }

                        break;
                    case TouchPhase.Stationary:
                        // A finger that rests for any frame cancels the swipe for this touch;
                        // Moved does not restore it.
                        isSwipe = false;
                        break;
                    case TouchPhase.Ended:
                        beginSent = false;

                        float gestureTime = Time.time - fingerStartTime;
                        float gestureDist = (touch.position - fingerStartPos).magnitude;

                        // Example: start (100,100), end (40,120) after 0.3 s gives delta (-60,20)
                        // with length about 63.2, above 50, so it is a swipe.
                        if (isSwipe && gestureTime < maxSwipeTime && gestureDist > minSwipeDist)
                        {
                            Vector2 direction = touch.position - fingerStartPos;

                            Vector2 swipeType = Vector2.zero;

                            // |x| 60 beats |y| 20, giving swipeType (-1,0) and OnSwipeLeft; equal
                            // magnitudes take the vertical branch.
                            if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
                                swipeType = Vector2.right * Mathf.Sign(direction.x); else swipeType = Vector2.up * Mathf.Sign(direction.y);
                            if (swipeType.x != 0.0f)
                            {
                                if (swipeType.x > 0.0f)
                                    OnSwipeRight?.Invoke();
                                else
                                    OnSwipeLeft?.Invoke();
                                isAnySwipe = true;
                            }
                            if (swipeType.y != 0.0f)
                            {
                                if (swipeType.y > 0.0f)
                                    OnSwipeUp?.Invoke();
                                else
                                    OnSwipeDown?.Invoke();
                                isAnySwipe = true;
                            }

                            if (isAnySwipe)
                            {
                                OnSwipe?.Invoke(direction);
                                isAnySwipe = false;
                            }
                        }
                        // Raised for taps and rejected swipes as well.
                        OnSwipeEnded?.Invoke(touch.position);
                        break;
                }
            }
        }
    }

}
