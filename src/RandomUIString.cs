/*
 * Each time the object is enabled, writes a fresh random label of three digits, a dot, two digits
 * and one uppercase letter, such as "407.31K", into its Text, which is taken from the same object
 * if none is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class RandomUIString : MonoBehaviour {

    public Text MyText;

    void Awake () {
        if (MyText == null)
            MyText = GetComponent<Text>();
    }

    void OnEnable () {
        MyText.text = getRandomString();
    }


    string getRandomString ()
    {
        string ret = string.Empty;
        for (int i = 0; i < 3; i++)
        {
            ret += getRandomNumber();
        }
        ret += ".";
        for (int i = 0; i < 2; i++)
        {
            ret += getRandomNumber();
        }
        ret += getRandomChar();
        return ret;
    }

    string getRandomChar ()
    {
        string source = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        // The integer Range excludes its upper bound, so rnd runs from 0 to Length - 1 and
        // Substring stays in range.
        int rnd = UnityEngine.Random.Range(0,source.Length);
        return source.Substring(rnd,1);
    }

    string getRandomNumber ()
    {
        string source = "0123456789";
        int rnd = UnityEngine.Random.Range(0,source.Length);
        return source.Substring(rnd,1);
    }


}
