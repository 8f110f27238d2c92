/*
 * Extends UICanvas with a container that slides by a fixed Offset around the first panel's own
 * position and never switches panels on or off. A Show or Hide asked for while the component is
 * disabled is stored and replayed in OnEnable. Shows wait Delay seconds, and after the first delay
 * has passed, key input can show the container for ShowTimeAfterInput seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UIContainerController : UICanvas
{
    public Vector2 Offset;

    /// <summary>
    /// Set when Show or Hide is called while the component is disabled, and cleared when OnEnable
    /// replays the call.
    /// </summary>
    private bool showStashed;
    private bool hideStashed;

    public bool ActivateOnEnable;
    public bool ActivateOnInput;
    public float ShowTimeAfterInput = 4f;
    public bool OnlyDelayInFirstLevel;
    public float Delay;
    private bool allowShow;
    private float inputTime;

    void Update()
    {
        // Input-driven showing stays off until the first delayed routine has finished or a show
        // without delay has run.
        if (allowShow)
        {
            // Input.anyKey stays true while a key is held, so base.Show runs and inputTime is
            // renewed on every such frame.
            if (ActivateOnInput && Input.anyKey)
            {
                inputTime = Time.time;
                base.Show();
            }

            if (ActivateOnInput && allowShow && shown)
            {
                // Example: with ShowTimeAfterInput 4 and the last key frame at time 20, Hide runs
                // once Time.time reaches 24.
                if (Time.time >= inputTime + ShowTimeAfterInput)
                {
                    Hide();
                }
            }
        }
    }

    private System.Collections.IEnumerator delayed;
    void OnEnable()
    {
        if (OnlyDelayInFirstLevel)
        {
            // Build index 0 and 1 keep their Delay. Every later scene sets Delay to 0, and the
            // change lasts for this component.
            if (SceneManager.GetActiveScene().buildIndex > 1)
            {
                Delay = 0;
            }
        }

        if (showStashed || ActivateOnEnable)
        {
            showStashed = false;
            Show();
        }
        else
        {
            // Runs the delay without showing, only so that allowShow turns true once the delay
            // ends.
            delayedShow(Delay,false);
        }

        // Checked after the show, so a stored hide wins when both a show and a hide were stored.
        if (hideStashed)
        {
            hideStashed = false;
            Hide();
        }
    }

    void OnDisable()
    {
    }

    /// <summary>
    /// Called while disabled, the request is stored for OnEnable. With a positive Delay each call
    /// starts another delayed routine, and none of them is cancelled.
    /// </summary>
    public override void Show()
    {
        if (!isActiveAndEnabled)
        {
            showStashed = true;
            return;
        }

        if (Delay <= 0)
        {
            // With no delay there is no delayed routine, so input-driven showing is allowed here.
            allowShow = true;
            base.Show();
        }
        else
        {
            delayedShow(Delay);
        }
    }

    private void delayedShow(float d, bool show = true)
    {
        delayed = delayedShowRoutine(d,show);
        StartCoroutine(delayed);
    }

    private IEnumerator delayedShowRoutine(float d, bool show = true)
    {
        yield return new WaitForSeconds(d);
        allowShow = true;
        if (show)
        {
            base.Show();
        }
    }
    public override void Hide()
    {
        if (!isActiveAndEnabled)
        {
            hideStashed = true;
            return;
        }

        base.Hide();
    }

    /// <summary>
    /// Called from the base Awake, so it reads the Offset set before Awake. Example: with firstPos
    /// (0, 50) and Offset (300, 0), MIDDLE_LEFT is (-300, 50) and CENTER is (0, 50).
    /// </summary>
    public override void setPositions()
    {
        deactivateWholeGameObject = false;

        positions = new Vector2[9];

        Vector2 firstPos = firstPanel.GetComponent<RectTransform>().anchoredPosition;

        positions[(int)CanvasTransition.MoveDirectionEnum.TOP_LEFT] = new Vector2(firstPos.x - Offset.x, firstPos.y + Offset.y);
        positions[(int)CanvasTransition.MoveDirectionEnum.TOP_CENTER] = new Vector2(firstPos.x, firstPos.y + Offset.y);
        positions[(int)CanvasTransition.MoveDirectionEnum.TOP_RIGHT] = new Vector2(firstPos.x + Offset.x, firstPos.y + Offset.y);
        positions[(int)CanvasTransition.MoveDirectionEnum.MIDDLE_LEFT] = new Vector2(firstPos.x - Offset.x, firstPos.y);
        positions[(int)CanvasTransition.MoveDirectionEnum.CENTER] = new Vector2(firstPos.x, firstPos.y);
        positions[(int)CanvasTransition.MoveDirectionEnum.MIDDLE_RIGHT] = new Vector2(firstPos.x + Offset.x, firstPos.y);
        positions[(int)CanvasTransition.MoveDirectionEnum.BOTTOM_LEFT] = new Vector2(firstPos.x - Offset.x, firstPos.y - Offset.y);
        positions[(int)CanvasTransition.MoveDirectionEnum.BOTTOM_CENTER] = new Vector2(firstPos.x, firstPos.y - Offset.y);
        positions[(int)CanvasTransition.MoveDirectionEnum.BOTTOM_RIGHT] = new Vector2(firstPos.x + Offset.x, firstPos.y - Offset.y);
    }
}
