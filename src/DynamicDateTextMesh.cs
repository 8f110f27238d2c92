using System;
using UnityEngine;

/// <summary>
/// Shows today's day plus one with the current month and a fixed year, set once at start.
/// </summary>
public class DynamicDateTextMesh : MonoBehaviour
{
    TextMesh myTM;

    // Use this for initialization
    void Start()
    {
        myTM = GetComponent<TextMesh>();
        // At the end of a month the day can overflow. For example, the 31st shows as "32".
        myTM.text = DateTime.Now.Day + 1 + "." + DateTime.Now.Month + ".2117";
    }

    // Update is called once per frame
    void Update()
    {

    }
}
