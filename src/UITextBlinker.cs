/*
 * Pulses a Text's alpha with a sine of time while keeping the colour it had at Awake.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using Math = System.Math;
using Utils.Helpers;
using Evdarel;

public class UITextBlinker : MonoBehaviour {

   private Text myText;
   private Color myColor;
   private float currAlpha = 0f;

    [Range(0f, 1f)]
    public float Offset = 0f;
    public float Speed = 1f;
   private bool initalized=false;

    private void Awake()
    {
        myText = GetComponent<Text>();
        myColor = myText.color;
        initalized = true;
    }

    // Update is called once per frame
    void Update () {
       if(initalized)
        {
            // One cycle lasts 2π / Speed seconds (about 6.3 s at Speed 1). Offset is added before
            // scaling, so it shifts the phase by Offset × Speed radians.
            currAlpha = Mathf.Sin((Time.time+Offset) * Speed);
            myColor.a = currAlpha;
            myText.color = myColor;
        }
        
	}
}
