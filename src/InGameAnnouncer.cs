/*
 * Shows short text announcements that appear, linger and disappear. ShowAnnouncement instantiates
 * the prefab under this object, sets its text and starts two coroutines. One grows the
 * announcement's height from 0 to the parent GridLayoutGroup's cell size over ScaleInDuration. The
 * other waits DisplayDuration, fades text and image to transparent over FadeOutDuration, then
 * destroys the announcement. With the defaults, an announcement is gone about four seconds after
 * it is shown.
 */
using System.Collections;
using System.Collections.Generic;
using Evdarel;
using UnityEngine;
using UnityEngine.UI;

public class InGameAnnouncer : MonoListener {

    public static InGameAnnouncer Instance;

    public GameObject AnnouncementPrefab;
    public RectTransform Container;
    public float DisplayDuration = 3f;
    public float FadeOutDuration = 1f;
    float ScaleInDuration = 0.3f;

    public override void ResetMe(bool hardreset = false)
    {
        // Destroy takes effect at the end of the frame, so childCount and the indices stay stable
        // while the loop runs.
        for (int a =0; a < Container.childCount; a++)
        {
            Destroy(Container.GetChild(a).gameObject);
        }
        base.ResetMe(hardreset);
    }

    // Use this for initialization
    void Awake () {
		// The first instance to wake becomes the static Instance; later ones leave it unchanged.
		if(Instance == null)
        {
            Instance = this;
        }
	}
	

    public void ShowAnnouncement(string content)
    {
        LogManager.Log(content, "No content", Evdarel.Log.LogEnum.OTHER);
        var announcement = Instantiate(AnnouncementPrefab, transform.position, Quaternion.identity);
        announcement.transform.SetParent(transform);
        announcement.transform.localScale = new Vector3(1f,1f,1f);
        announcement.transform.localPosition = Vector3.zero;

        var t = announcement.GetComponentInChildren<Text>();
        t.color = new Color(255f, 255f, 255f, 1f);
        t.text = content;
        scaleUp(t, ScaleInDuration);
        DelayedFadeOut(t, FadeOutDuration, DisplayDuration);
    }

    private void scaleUp(Text t, float duration)
    {
        // A coroutine cannot be started on an inactive object, so the scale-in is skipped while
        // this component is not active and enabled.
        if(isActiveAndEnabled)
        StartCoroutine(scaleUpRoutine(t, duration));
    }

    private IEnumerator scaleUpRoutine(Text t, float duration)
    {

        // Expects the Text's parent to be the announcement root, and that root's parent to carry a
        // GridLayoutGroup.
        var container = t.transform.parent.gameObject.GetComponent<RectTransform>();
        var endscale = container.parent.GetComponent<GridLayoutGroup>().cellSize;
        var iniScale = endscale;
        iniScale.y = 0f;
        float l = 0;
        for (float f = 0f; f < duration; f += Time.deltaTime)
        {
            l = UnityEngine.Mathf.InverseLerp(0f, duration, f);
            container.sizeDelta = Vector2.Lerp(iniScale, endscale, l);
            yield return null;
        }

        container.sizeDelta = endscale;
    }
    public void DelayedFadeOut(Text t, float duration, float delay)
    {
        StartCoroutine(DelayedFadeOutRoutine(t, duration, delay));
    }
    private IEnumerator DelayedFadeOutRoutine(Text t, float duration, float delay)
    {
        yield return new WaitForSeconds(delay);

        var img = t.transform.parent.GetComponentInChildren<Image>();

        var originalCol = t.color;
        var targetCol = Color.white;
        targetCol.a = 0f;
        float l = 0;
        for (float f= 0f; f < duration; f += Time.deltaTime)
        {
            l = UnityEngine.Mathf.InverseLerp(0f, duration, f);
            t.color = Color.Lerp(originalCol, targetCol, l);
            // The image copies the text colour so that both fade together.
            img.color = t.color;
            yield return null;
        }
        t.color = targetCol;
        img.color = targetCol;
        Destroy(t.gameObject.transform.parent.gameObject);
    }

}
