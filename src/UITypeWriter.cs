/*
 * Reveals a Text element's content one character at a time. The text present when the component
 * first wakes is remembered and, with AutoStart, replayed on every enable; StartTypeWriting can
 * also be called with any string. Each step waits speed seconds, taken from the runtime model
 * unless OverrideSpeed is positive. An enclosing ScrollRect's vertical scrollbar, if there is one,
 * is eased toward 0 as the text grows. SkipTypeWrite ends the reveal at the next step and writes
 * the full text.
 */
using System.Collections;
using System.Collections.Generic;
using Evdarel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UITypeWriter : MonoBehaviour
{
    public UnityEngine.UI.Text textEl;
    public bool AutoStart = true;
    public float OverrideSpeed = -1f;
    
    private bool isTypeWriting;
    private ScrollRect myScrollRect;
    public UnityEngine.UI.Text TextElement => textEl;
    
    private IEnumerator routine;

    private string myText;
    private float speed;

    private bool initalized = false;

    private void Awake()
    {
        
        speed = GameView.Instance.runtimeModel.TypewriterSpeed;
        if (OverrideSpeed > 0f)
        {
            speed = OverrideSpeed;
        }
        
        textEl = GetComponent<Text>();
        myScrollRect = GetComponentInParent<ScrollRect>();

        if (!initalized)
        {
                initalized = true;    
                myText = textEl.text;
        }
        
        
    }

    public void SkipTypeWrite()
    {
        isTypeWriting = false;
    }




    private void OnEnable()
    {

        if (AutoStart)
        {
            if (!initalized)
            {
                initalized = true;
                myText = textEl.text;
            }
            StartTypeWriting();
        }
    }

    private void StartTypeWriting()
    {
        StartTypeWriting(myText);
    }

    public void StartTypeWriting(string displayedText)
    {
        // Restarting stops the old routine so that two routines never write the same Text.
        if(routine!=null)
        StopCoroutine(routine);
        textEl.text = string.Empty;
        routine = typeWritingRoutine(speed, displayedText);
        isTypeWriting = true;
        StartCoroutine(routine);

    }

    IEnumerator typeWritingRoutine(float waitTime, string text)
    {
        int totalLength = 0;
        if (text != null && text != string.Empty)
        {
            totalLength = text.Length;
        }

        string stringPart = string.Empty;

        for (int i = 0; i < totalLength; i++)
        {
            if (!isTypeWriting)
            {
                if (myScrollRect != null)
                    myScrollRect.verticalScrollbar.value = 0f;
                break;
            }
            // Substring(0, i) shows i characters, so the loop displays 0 up to Length − 1
            // characters and the full text is written after it; e.g. "Hi" shows "", then "H", then
            // "Hi", taking about 2 × waitTime.
            stringPart = text.Substring(0, i);

            textEl.text = stringPart;
            if(myScrollRect!=null)
            myScrollRect.verticalScrollbar.value = Mathf.Lerp(myScrollRect.verticalScrollbar.value,0f, Time.deltaTime);

            yield return new WaitForSeconds(waitTime);
        }

        textEl.text = text;

        yield return null;

        if(isTypeWriting && myScrollRect != null)
        {
            myScrollRect.verticalScrollbar.value = Mathf.Lerp(myScrollRect.verticalScrollbar.value, 0f, Time.deltaTime);
        }
        isTypeWriting = false;
        
    }

    private void StopTypeWriting()
    {
        isTypeWriting = false;
    }
}
