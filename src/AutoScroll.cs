using UnityEngine;
using UnityEngine.UI;

public class AutoScroll : MonoBehaviour {

    
    public Scrollbar VerticalScrollbar;
    public float ScrollSpeed;

    private bool initalized = false;
    private bool reachedEnd = false;
    /// <summary>
    /// Every enable jumps back to the top and scrolls down again.
    /// </summary>
    private void OnEnable()
    {
        VerticalScrollbar.value = 1f;
        reachedEnd = false;
        initalized = true;
    }

    // Update is called once per frame
    void Update () {
        if (!initalized || reachedEnd)
        {
            return;
        }
            
        // Example: with ScrollSpeed 0.1, a full scroll from 1 to 0 takes 10 seconds.
        VerticalScrollbar.value -= ScrollSpeed * Time.deltaTime;
        if (VerticalScrollbar.value <= 0f)
        {
            reachedEnd = true;
        }
    }
}
