using UnityEngine;
using UnityEngine.UI;
using Evdarel;

/// <summary>
/// Shows the device's local time as HH:MM and blinks a warning between 22:00 and 06:00.
/// </summary>
public class DigitalClockController : MonoBehaviour
{
    public Text Hours;
    public Text Minutes;
    public Text Warning;
    public float BlinkIntervall;
    private float lastBlink;

    private string minutes;
    private string hours;

    void Start()
    {

    }

    void FixedUpdate()
    {
        // Pads to two digits, for example 7 becomes "07".
        if (System.DateTime.Now.Minute < 10)
        {
            minutes = "0" + System.DateTime.Now.Minute.ToString();
        }
        else
        {
            minutes = System.DateTime.Now.Minute.ToString();
        }

        if (System.DateTime.Now.Hour < 10)
        {
            hours = "0" + System.DateTime.Now.Hour.ToString();
        }
        else
        {
            hours = System.DateTime.Now.Hour.ToString();
        }

        Hours.text = hours;
        Minutes.text = minutes;
    }

    void Update()
    {
        // Hour 22 up to 5 counts as night, which means 22:00 to 05:59.
        if (System.DateTime.Now.Hour >= 22 || System.DateTime.Now.Hour < 6)
        {
            // The warning toggles once every BlinkIntervall seconds, so a full on/off cycle takes
            // twice that long.
            if (Time.time > lastBlink + BlinkIntervall)
            {
                Warning.enabled = !Warning.enabled;
                lastBlink = Time.time;
            }
        }
        else
        {
            if (Warning.enabled)
            {
                Warning.enabled = false;
            }
        }
    }
}
