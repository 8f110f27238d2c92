/*
 * Animates a marker made of child sprite rings: over CreateTime the rings are pushed along local
 * -Z toward MaxHight on an eased curve, staggered so they stop one after another, while the rings
 * reached by the ease keep rotating every fixed step.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalWorldMarker : WorldMarker
{
    public float CreateTime = 0.5f;
    float ownTime = 0.0f;

    float l;
    float e;

    public AnimationCurve Easing;


    SpriteRenderer[] rings;

    public float MaxHight = 4.0f;

    Vector3 localMaxPos;

    List<Transform> ringsT;

    Vector3 newLocalPos;

    public Vector3 Rotation;

    public float RotationSpeed = 1f;

    public AudioClip StartUpSound;

    void Awake()
    {
        rings = GetComponentsInChildren<SpriteRenderer>();
        localMaxPos = new Vector3(0, 0, -MaxHight);
        ringsT = new List<Transform>();

        foreach (SpriteRenderer s in rings)
        {
            ringsT.Add(s.transform);
        }
        initalized = true;
    }

    void Start()
    {
        if (StartUpSound != null)
        {
            Utils.Helpers.AudioObject.Play(SFXManager.SFXGroup, StartUpSound);
        }
    }

    void setColor(Color col)
    {
        foreach (SpriteRenderer item in rings)
        {
            item.color = col;
        }
    }

    /// <summary>
    /// Mathf.Lerp clamps eased to 0..1, and the first rings.Length - ceil(rings.Length * eased)
    /// rings move; with 4 rings and eased 0.3 that is 4 - 2 = 2, so higher-index rings stop first
    /// as the ease grows.
    /// </summary>
    void setAllCurrentRingsTo(Vector3 pos, float eased)
    {
        float lep = (Mathf.Lerp(0, rings.Length, eased));
        int ringCount = Mathf.CeilToInt(lep);
        for (int i = 0; i < rings.Length - ringCount; i++)
        {
            ringsT[i].localPosition = pos;
        }
    }

    /// <summary>
    /// Rotates the first ceil(rings.Length * eased) rings; e keeps its last value once creation
    /// ends, so that set keeps turning.
    /// </summary>
    void rotateAllRings(float eased)
    {
        float lep = (Mathf.Lerp(0, rings.Length, eased));
        int ringCount = Mathf.CeilToInt(lep);
        for (int i = 0; i < (ringCount); i++)
        {
            ringsT[i].Rotate(Rotation, RotationSpeed, Space.Self);
        }
    }

    void FixedUpdate()
    {
        if (!initalized)
            return;

      if(ownTime <= CreateTime)
        {
            // Time.deltaTime inside FixedUpdate gives the fixed step length.
            ownTime += Time.deltaTime;
            l = Mathf.InverseLerp(0, CreateTime, ownTime);
            e = Easing.Evaluate(l);
            newLocalPos = Vector3.Lerp(Vector3.zero, localMaxPos, e);
            setAllCurrentRingsTo(newLocalPos,e);
        }
        rotateAllRings(e);
    }
}
