/*
 * Produces a repeating glitch on a sprite by showing three child sprite layers with random
 * offsets, tints and flickering alpha. Start grabs the first three children's SpriteRenderers,
 * hides them and optionally starts the effect, at once or after Delay. StartGlitching launches one
 * self-restarting coroutine per layer, each waiting a random interval, applying its effects,
 * holding for a random duration, resetting and then starting over. The Min and Max fields bound
 * every random draw.
 */
using System.Collections;
using UnityEngine;

public class SpriteGlitch : MonoBehaviour {

    public float MinIntervall;
    public float MaxIntervall;
    public float MinDuration;
    public float MaxDuration;

    SpriteRenderer original;
    SpriteRenderer sr1;
    SpriteRenderer sr2;
    SpriteRenderer sr3;

    public bool AutoStart;
    public float Delay;

    private float screenWidth;
    private float screenHeight;

    [Range( -1f, 1f )]
    public float MinVerticalShift;
    [Range( -1f, 1f )]
    public float MaxVerticalShift;

    [Range( -1f, 1f )]
    public float MinHorizontalShift;
    [Range( -1f, 1f )]
    public float MaxHorizontalShift;

    [Range( -1f, 1f )]
    public float MinColorShift;
    [Range( -1f, 1f )]
    public float MaxColorShift;

    [Range( 0f, 1f )]
    public float MinAlpha;
    [Range( 0f, 1f )]
    public float MaxAlpha;

    IEnumerator glitchCache;

    private void Start() {

        screenWidth = 2;  // there are exactly 2 pixels per unity that exactly match the camera size
        screenHeight = 0f; // SCREENHEIGHT IS CURRENTLY DISABLED: NO VERTICAL SHIFT!!!

        original = GetComponent<SpriteRenderer>();
        // Expects at least three children, each with a SpriteRenderer, at indices 0 to 2; the
        // sprite on this object itself is not altered.
        sr1 = original.transform.GetChild( 0 ).GetComponent<SpriteRenderer>();
        sr2 = original.transform.GetChild( 1 ).GetComponent<SpriteRenderer>();
        sr3 = original.transform.GetChild( 2 ).GetComponent<SpriteRenderer>();
        sr1.gameObject.SetActive( false );
        sr2.gameObject.SetActive( false );
        sr3.gameObject.SetActive( false );

        if( AutoStart ) {
            if( Delay == 0 ) {
                StartGlitching();
            } else {
                // Invoke calls the method by name, so renaming StartGlitching requires changing
                // this string.
                Invoke( "StartGlitching", Delay );
            }
        }

    }

    public void StartGlitching() {

        // Each layer gets its own mix: the first moves and flickers, the second moves, tints and
        // flickers, the third only tints.
        glitch( sr1, true, false, true );
        glitch( sr2, true, true, true );
        glitch( sr3, false, true, false );

    }

    private float getWaitTime() {

        var waitTime = Random.Range( MinIntervall, MaxIntervall );

        return waitTime;

    }

    private float getGlitchTime() {

        var time = Random.Range( MinDuration, MaxDuration );

        return time;

    }

    private float getVerticalShift() {

        var shift = Random.Range( MinVerticalShift, MaxVerticalShift );

        return shift;

    }

    private float getHorizontalShift() {

        var shift = Random.Range( MinHorizontalShift, MaxHorizontalShift );

        return shift;

    }

    private float getColorShift() {

        var shift = Random.Range( MinColorShift, MaxColorShift );

        return shift;

    }

    private float getAlpha() {

        var shift = Random.Range( MinAlpha, MaxAlpha );

        return shift;

    }

    private void glitch( SpriteRenderer sr, bool positionGlitch, bool colorGlitch, bool alphaGlitch ) {

        StartCoroutine( glitchRoutine( sr, positionGlitch, colorGlitch, alphaGlitch ) );

    }

    private IEnumerator glitchRoutine( SpriteRenderer sr, bool positionGlitch, bool colorGlitch, bool alphaGlitch ) {

        yield return new WaitForSeconds( getWaitTime() );

        var glitchTime = getGlitchTime();

        if( positionGlitch ) {
            Shift( sr );
        }
        if( colorGlitch ) {
            ColorShift( sr );
        }

        Color col = sr.color;


        if( alphaGlitch ) {

            var t = 0f;
            while( t < glitchTime ) {
                // Each pass sets a new random alpha and waits a tenth of a freshly drawn duration,
                // so the flicker rate depends on MinDuration and MaxDuration.
                col.a = getAlpha();
                sr.color = col;

                yield return new WaitForSeconds( getGlitchTime() / 10 );
                t += Time.deltaTime;
            }
        }
        else {
            yield return new WaitForSeconds( getGlitchTime() );
        }

        // reset clears all three layers, not just this one, so one routine ending also hides and
        // restores layers the other routines are still showing.
        reset();

        glitchCache = null;
        // Starts a fresh coroutine for the same layer, so the cycle repeats until the component's
        // coroutines are stopped, e.g. by deactivating the object.
        glitch( sr, positionGlitch, colorGlitch, alphaGlitch );

    }

    private void Shift( SpriteRenderer sr ) {

        sr.gameObject.SetActive( true );

        // Horizontal offset is screenWidth times the drawn shift; a draw of 0.25 moves the layer
        // 0.5 units along local x.
        var vec = new Vector3( screenWidth * getHorizontalShift(), screenHeight * getVerticalShift(), 0 );

        sr.transform.localPosition = vec;

    }

    private void ColorShift( SpriteRenderer sr ) {

        sr.gameObject.SetActive( true );

        var rshift = getColorShift();
        var gshift = getColorShift();
        var bshift = getColorShift();

        Color col = sr.color;

        // Offsets are added to the current color, which is white after any reset, so positive
        // shifts can push channels above 1; red 1 with a -0.3 shift becomes 0.7.
        col.r += rshift;
        col.g += gshift;
        col.b += bshift;
        col.a = getAlpha();

        sr.color = col;

    }

    private void reset() {

        sr1.transform.localPosition = Vector3.zero;
        sr2.transform.localPosition = Vector3.zero;
        sr3.transform.localPosition = Vector3.zero;

        sr1.transform.localScale = Vector3.one;
        sr2.transform.localScale = Vector3.one;
        sr3.transform.localScale = Vector3.one;

        sr1.color = Color.white;
        sr2.color = Color.white;
        sr3.color = Color.white;

        sr1.gameObject.SetActive( false );
        sr2.gameObject.SetActive( false );
        sr3.gameObject.SetActive( false );

    }

}
