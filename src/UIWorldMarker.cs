/*
 * A UI variant of WorldMarker. Its Image fills from 0 to 1 over CreateTime and it plays an
 * optional sound at Start. Its DestroyMe replaces the base shrink with a delayed hide of the
 * hint-marker canvas, followed by destruction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utils.Helpers;

public class UIWorldMarker : WorldMarker {

    public Image MyImage;
    public float CreateTime = 0.5f;
    float ownTime = 0;
    float l = 0f;
    float e = 0f;
    public AudioClip StartUpSound;
    
    private void Awake()
    {
        initalized = true;
    }

    private void Start()
    {
        if(StartUpSound != null)
        {
            AudioObject.Play(SFXManager.SFXGroup, StartUpSound);
        }
    }

    void FixedUpdate () {
		if(!initalized)
        {
            return;
        }
        // Inside FixedUpdate, deltaTime is the fixed step, so with CreateTime 0.5 and a 0.02 s
        // step the fill completes in about 25 steps; InverseLerp clamps the last one to 1.
        if (ownTime <= CreateTime)
        {
            ownTime += Time.deltaTime;
            l = Mathf.InverseLerp(0f, CreateTime, ownTime);
            MyImage.fillAmount = l;
        }
	}

    public override void DestroyMe(float delay)
    {
        StartCoroutine(destroyUIRoutine(delay));
    }

    IEnumerator destroyUIRoutine(float delay)
    {
        yield return new WaitForSeconds(delay);

        HintMarkerCanvas.Instance.GetComponent<UICanvas>().Hide();
        Destroy(gameObject);
    }
}
