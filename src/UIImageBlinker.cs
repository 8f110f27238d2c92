/*
 * Makes the image's alpha pulse on a sine wave over time, keeping the image's starting colour
 * otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIImageBlinker : MonoBehaviour
{
    public float Speed = 1;
    private Image myImage;
    private Color myColor;
    private float currAlpha;
    private bool initalized;

    [Range(0,1)]
    public float Offset;

    void Awake()
    {
        myImage = GetComponent<Image>();
        myColor = myImage.color;
        initalized = true;
    }

    void Update()
    {
        if (initalized)
        {
            // With Speed 1 and Offset 0, one full cycle takes 2π seconds.
            currAlpha = Mathf.Sin((Time.time + Offset) * Speed);
            myColor.a = currAlpha;
            myImage.color = myColor;
        }
    }
}
