using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays a fill from 0 to 100% over FillDuration each time the object is enabled, whatever the real
/// progress is.
/// </summary>
public class FakeFillAnimation : MonoBehaviour
{
    public AnimationCurve FillEasing;
    public float FillDuration;

    public Image FillImage;
    public Text FillText;

    private void OnEnable()
    {
        StartCoroutine(fillRoutine(FillDuration));
    }

    private IEnumerator fillRoutine(float duration)
    {
        for (float f = 0; f < duration; f += Time.deltaTime)
        {
            float ratio = Mathf.InverseLerp(0, duration, f);
            float eased = FillEasing.Evaluate(ratio);
            FillImage.fillAmount = eased;
            // Rounded up, so any non-zero fill shows at least 1%.
            FillText.text = Mathf.CeilToInt(eased * 100.0f).ToString() + "%";
            yield return null;
        }

        // Snaps to full at the end, because the last frame of the loop stops short of ratio 1.
        FillImage.fillAmount = 1;
        FillText.text = "100%";
    }

    private void OnDisable()
    {
        // Resets the bar so the next enable starts from empty.
        FillImage.fillAmount = 0;
    }
}
