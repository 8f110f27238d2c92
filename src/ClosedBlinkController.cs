/*
 * Shows one sprite at a time from Sprites in a cycle: all start hidden, and every TimeIntervall
 * seconds of game time the current one is hidden and the next one shown.
 */
using UnityEngine;

public class ClosedBlinkController : MonoBehaviour {


    public SpriteRenderer[] Sprites;
    private int spriteIndex;
    private float lastblink;
	
    public float TimeIntervall = 4f;

    void Start()
    {
        for (int i = 0; i < Sprites.Length; i++)
        {
            Sprites[i].enabled = false;
        }
    }

    void FixedUpdate()
    {
        if (Time.time > lastblink + TimeIntervall) GoNext();
    }

	
    private void GoNext()
    {
        Sprites[spriteIndex].enabled = false;
        spriteIndex = (spriteIndex + 1) % Sprites.Length;
        Sprites[spriteIndex].enabled = true;
        lastblink = Time.time;
    }
	
}
