using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Evdarel;

/// <summary>
/// Shows a localized ad text that either scrambles into the revealed message or flickers its
/// sprites off, depending on TurnOffDontChange.
/// </summary>
public class AdController : MonoBehaviour
{
    //just making sure it's a nice sequece of chars..
    public int CharsToReplacePerTick = 2;

    public List<Animator> Animators;
    public Text TextContent;
    public string NormalKey;
    public string RevealedKey;

    private int glitchProp;
    private IEnumerator replaceRoutineObj;
    private SpriteRenderer[] allSprites;

    public bool TurnOffDontChange;

    void Start()
    {
        glitchProp = Shader.PropertyToID("_GlitchInterval");

        allSprites = this.GetComponentsInChildren<SpriteRenderer>();

        if (TextContent != null)
        {
            // Players who have already finished the game see the revealed text straight away, with
            // no glitch.
            if (PlayerProgress.CurrentProgress.FinishedGame)
            {
                TextContent.text = Lang.Instance.GetText(RevealedKey);
            }
            else
            {
                TextContent.text = Lang.Instance.GetText(NormalKey);
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<PlayerView>() != null)
        {
            CancelInvoke("disableAnim");
            foreach (Animator anim in Animators)
            {
                anim.enabled = true;
                anim.SetBool("isNear", true);
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.GetComponent<PlayerView>() != null)
        {
            foreach (Animator anim in Animators)
            {
                anim.SetBool("isNear", false);
            }

            // The animators stop 1.5 s after the player leaves, unless it walks back in first.
            this.Invoke("disableAnim", 1.5f);
        }
    }

    private void disableAnim()
    {
        foreach (Animator anim in Animators)
        {
            anim.enabled = false;
        }
    }

    public void ShowRealAd()
    {
        onGameFinished();
    }

    private void onGameFinished()
    {
        if (!TurnOffDontChange)
        {
            // Stops any reveal already running, so two coroutines never write TextContent at the
            // same time.
            if (replaceRoutineObj != null)
            {
                StopCoroutine(replaceRoutineObj);
            }

            replaceRoutineObj = replaceTextRoutine();
            StartCoroutine(replaceRoutineObj);
        }
        else
        {
            // You are turning off YOUR STUFF DONT CHANGE THE AD!
            for (int i = 0; i < allSprites.Length; i++)
            {
                SpriteRenderer spriteRenderer = allSprites[i];
                // Each sprite gets its own random start between 0.1 and 3 s, so the flicker is
                // staggered rather than in sync.
                StartCoroutine(turnOffRoutine(spriteRenderer, Random.Range(0.1f, 3), 2));
            }
        }
    }

    private IEnumerator replaceTextRoutine()
    {
        string orig = Lang.Instance.GetText(NormalKey);
        int stringLength = orig.Length;

        string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789!$-.?)(/" + "&%*+-";
        string endString = orig;
        // First pass: each frame puts CharsToReplacePerTick random characters plus a space at the
        // front of the text. With 2 per tick and a 10-char text, that is 4 frames, at i = 2, 4, 6
        // and 8.
        for (int i = CharsToReplacePerTick; i < stringLength; i += CharsToReplacePerTick)
        {
            // The start index is capped at chars.Length - CharsToReplacePerTick, so the Substring
            // always stays inside chars.
            string randChar = chars.Substring(Random.Range(0, chars.Length - (CharsToReplacePerTick)), CharsToReplacePerTick) + " ";
            // Joins onto orig, not onto endString, so the text grows by one inserted block per
            // frame.
            endString = endString.Substring(0, i - CharsToReplacePerTick) + randChar + orig.Substring(i - CharsToReplacePerTick);
            TextContent.text = endString;
            yield return new WaitForEndOfFrame();
        }

        string revealChar = string.Empty;

        string revealed = Lang.Instance.GetText(RevealedKey);
        int revealStringLen = revealed.Length;
        // Second pass: writes the revealed text over the scrambled string, block by block, each
        // block followed by a space.
        for (int i = CharsToReplacePerTick; i < revealStringLen; i += CharsToReplacePerTick)
        {
            revealChar = revealed.Substring(i - CharsToReplacePerTick, CharsToReplacePerTick) + " ";
            // Capped at endString.Length - 1 so the tail Substring never starts past the end of
            // the string.
            int maxString = Mathf.Min(i + CharsToReplacePerTick, endString.Length - 1);
            endString = endString.Substring(0, i - CharsToReplacePerTick) + revealChar + endString.Substring(maxString);
            TextContent.text = endString;
            yield return new WaitForEndOfFrame();
        }

        if (TextContent != null)
        {
            // Sets the clean revealed text at the end, which removes the spaces the passes added.
            TextContent.text = Lang.Instance.GetText(RevealedKey);
        }

        replaceRoutineObj = null;
    }

    private IEnumerator turnOffRoutine(SpriteRenderer spriteRenderer, float delay, float duration)
    {
        yield return new WaitForSeconds(delay);

        Color onCol = Color.white;
        Color offCol = new Color(0.3f, 0.3f, 0.3f, 0.75f);

        bool on = true;
        // Toggles between full white and a dimmed grey at random steps of 0.05 to 0.5 s until
        // duration has passed, then stays dimmed.
        for (float f = 0; f < duration; )
        {
            if (on)
            {
                on = !on;
                spriteRenderer.color = onCol;
            }
            else
            {
                on = !on;
                spriteRenderer.color = offCol;
            }

            float wait = Random.Range(0.05f, 0.5f);
            f += wait;
            yield return new WaitForSeconds(wait);
        }

        spriteRenderer.color = offCol;
    }
}
