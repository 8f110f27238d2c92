/*
 * Pulses a Button's scale while it is interactable and restores the scale captured in Awake once
 * it is not.
 */
using UnityEngine;
using UnityEngine.UI;

public class PulsateWhenInteractable : MonoBehaviour {

    public float Speed;

    public Vector3 MinAmplitude;
    public Vector3 MaxAmplitude;

    private Button myButton;
    private Vector3 originalScale;
    private Vector3 newScale;

    private void Awake() {
        myButton = GetComponent<Button>();
        originalScale = transform.localScale;
    }

    private void Update() {

        if (myButton.interactable) {
            // The scale is absolute, not relative to the original: with Min 0.9 and Max 1.2 the
            // low part of the sine clamps to 0.9, so the button rests there for over half of each
            // cycle and peaks at 1.2.
            newScale = Mathf.Sin(Time.time * Speed) * MaxAmplitude;
            newScale.x = Mathf.Clamp(newScale.x, MinAmplitude.x, MaxAmplitude.x);
            newScale.y = Mathf.Clamp(newScale.y, MinAmplitude.y, MaxAmplitude.y);
            newScale.z = Mathf.Clamp(newScale.z, MinAmplitude.z, MaxAmplitude.z);
            transform.localScale = newScale;
        } else if (transform.localScale != originalScale) {
            newScale = originalScale;
            transform.localScale = newScale;
        }

    }

}
