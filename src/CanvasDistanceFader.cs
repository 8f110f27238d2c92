/*
 * Fades every Image and Text under this object by the player's distance. They are fully opaque
 * within FadeDistance and fully transparent beyond FadeDistance + FadeTransitionDistance, with a
 * blend in between.
 */
using Evdarel;
using UnityEngine;
using UnityEngine.UI;

public class CanvasDistanceFader : MonoBehaviour
{

    public float FadeDistance = 2f;
    public float FadeTransitionDistance = 0.5f;
    private Image[] imgs;

    private Text[] txts;

    Transform ReferenceObj;
    // Use this for initialization
    void Start()
    {
        // Children are gathered only once, so elements added later are not faded.
        imgs = GetComponentsInChildren<Image>();
        txts = GetComponentsInChildren<Text>();

        ReferenceObj = GameView.Instance.Player.transform;
    }

    void FixedUpdate()
    {
        var currDist = (ReferenceObj.position - transform.position).sqrMagnitude;
        // Works in squared distances to avoid a square root. The defaults give bounds of 6.25 and
        // 4, so a distance of 2.25 (5.0625 squared) yields an alpha of about 0.53. The blend is
        // linear in squared distance.
        var alpha = UnityEngine.Mathf.InverseLerp(Mathf.Pow(FadeDistance+FadeTransitionDistance,2f), Mathf.Pow(FadeDistance,2f), currDist);

        foreach (var img in imgs)
        {
            setAlpha(img, alpha);
        }

        foreach (var txt in txts)
        {
            setAlpha(txt, alpha);
        }
    }

    private void setAlpha(Image img, float newAlpha)
    {
        var c = img.color;
        c.a = newAlpha;
        img.color = c;
    }

    private void setAlpha(Text txt, float newAlpha)
    {
        var c = txt.color;
        c.a = newAlpha;
        txt.color = c;
    }
}
