/*
 * Base for markers that are removed after a delay. DestroyMe waits, flattens the object's local z
 * scale to 0 over one second, then destroys it. Subclasses may override DestroyMe and use the
 * protected initalized flag, which this class never sets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorldMarker : MonoBehaviour
{
    protected bool initalized = false;
    private float destroyDuration = 1f;
    public virtual void DestroyMe(float delay)
    {
        StartCoroutine(destroyRoutine(delay));
    }

    private IEnumerator destroyRoutine(float delay)
    {
        yield return new WaitForSeconds(delay);

        float l = 0f;
        var startScale = transform.localScale;
        var endScale = startScale;
        endScale.z = 0f;
        for (float f= 0f; f < destroyDuration; f += Time.deltaTime)
        {
            l = UnityEngine.Mathf.InverseLerp(0f, destroyDuration, f);
            transform.localScale = Vector3.Lerp(startScale, endScale, l);
            yield return null;
        }

        // The loop stops just short of destroyDuration, so the end scale is set explicitly before
        // the object is destroyed.
        transform.localScale = endScale;
        Destroy(gameObject);
    }
}
