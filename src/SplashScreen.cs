/*
 * Splash screens register in a shared static list on Awake. The one marked IsInitalizer sorts the
 * list by Order on Start and shows itself. Each shown screen activates its first child, waits
 * DisplayDuration, hides unless DontHide, advances the shared index and shows the next screen. The
 * IsLast screen instead calls SplashScreenLoader.Unleash.
 */
using Evdarel;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SplashScreen : MonoBehaviour
{
    /// <summary>
    /// Screens and currentIndex are static, so every SplashScreen instance shares them.
    /// </summary>
    public static List<SplashScreen> Screens = null;
    public static int currentIndex = 0;
    public bool IsInitalizer = false;
    public float DisplayDuration = 3;
    public bool AllowInputSkip = true;
    public int Order;
    bool shown = false;
    public bool DontHide = false;
    public bool IsLast = false;

    // Use this for initialization
    void Awake()
    {
        if (Screens == null)
        {
            Screens = new List<SplashScreen>();
        }
        Screens.Add(this);
    }

    void Start()
    {
        if (IsInitalizer)
        {
            Ini();
            SetQualitySettings();
        }
    }

    void Ini()
    {
        // Sorting runs in Start, after the Awake of each screen active at load has added itself.
        // The first shown is the initializer itself.
        Screens.Sort((SplashScreen p1, SplashScreen p2) => p1.Order.CompareTo(p2.Order));
        Show();
    }

    void next()
    {
        currentIndex++;
        if (!IsLast)
        {
            // The next screen is picked by position in the sorted list, so Order values only rank
            // screens; Orders 0, 5 and 9 are shown in that order.
            Screens[currentIndex].Show();
        }
        else
        {
            LoadGame();
        }
    }

    void SetQualitySettings()
    {
    }

    void LoadGame()
    {
        SplashScreenLoader.Instance.Unleash();
    }

    public virtual void Show()
    {
        shown = true;
        transform.GetChild(0).gameObject.SetActive(true);
        wait();
    }

    void hide()
    {
        if (DontHide)
        {
            return;
        }

        shown = false;
        transform.GetChild(0).gameObject.SetActive(false);
    }

    void wait()
    {
        // A running wait is stopped first, so showing a screen again restarts its timer instead of
        // advancing twice.
        if (waitRoutineObj != null)
        {
            StopCoroutine(waitRoutineObj);
        }

        waitRoutineObj = waitRoutine(DisplayDuration);
        StartCoroutine(waitRoutineObj);
    }

    IEnumerator waitRoutineObj;

    IEnumerator waitRoutine(float duration)
    {
        yield return new WaitForSeconds(duration);
        if (currentIndex < Screens.Count)
        {
            hide();
        }

        next();
        waitRoutineObj = null;
    }
}
