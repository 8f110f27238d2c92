/*
 * Displays a collected ability: its localized description goes into both texts, and its icon
 * sprite and tint go into the icon image. GameView's collect event only fills this content and
 * ignores its bool, while Show fills it and also plays a grow-and-spin animation on the holder.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Evdarel;

public class PickUpVisualizer : MonoBehaviour
{
    public static PickUpVisualizer Instance;
    public int Rotations = 5;
    public Image AbilityHolder;
    public Image AbilityIcon;
    public Text MyText;
    public Text MyTextOverlay;
    public float TransitionDuration;
    public AnimationCurve TransitionEasing;

    private Transform abT;
    private UICanvas myCanvas;
    private IEnumerator routine;
    private AbilityModel currentAM;

    private void Awake()
    {
        // Only the first instance to wake becomes Instance; later ones still work but cannot be
        // reached through it.
        if (Instance == null)
            Instance = this;
        myCanvas = GetComponent<UICanvas>();
        abT = AbilityHolder.transform;
        GameView.OnAbilityCollect += onCollect;
    }

    void OnDestroy () {
        GameView.OnAbilityCollect -= onCollect;
    }

    void onCollect (AbilityModel am,bool show) {
        currentAM = am;
        MyText.text = Lang.Instance.GetText(am.Description);
        MyTextOverlay.text = MyText.text;
        AbilityIcon.sprite = am.AbilityIcon;
        AbilityIcon.color = am.AbilityColor;
    }


    public void SetAbilityModel (AbilityModel abilityModel) {
        currentAM = abilityModel;
    }

    public void Show (AbilityModel am) {
        currentAM = am;
        MyText.text = Lang.Instance.GetText(am.Description);
        MyTextOverlay.text = MyText.text;
        AbilityIcon.sprite = am.AbilityIcon;
        AbilityIcon.color = am.AbilityColor;

        // Stopping the running animation first keeps two coroutines from writing the holder's
        // transform; the new one starts again from the smallest scale.
        if (routine != null)
            StopCoroutine(routine);
        routine = scaleUp();
        StartCoroutine(routine);
    }

    IEnumerator scaleUp ()
    {
        Vector3 startScale = new Vector3(0.01f,0.01f,0.01f);
        Vector3 endScale = Vector3.one;
        Vector3 startRot = Vector3.zero;
        // Lerping Euler angles instead of quaternions lets the holder turn Rotations full times
        // about Y; with 5 that is 1800 degrees, ending at the starting orientation.
        Vector3 endRot = new Vector3(0,Rotations*360,0);
        for (float f = 0; f < TransitionDuration; f += Time.deltaTime)
        {
            float l = Mathf.InverseLerp(0,TransitionDuration,f);
            float easedL = TransitionEasing.Evaluate(l);
            Vector3 newScale = Vector3.Lerp(startScale,endScale,easedL);
            Quaternion newRot = Quaternion.Euler(Vector3.Lerp(startRot,endRot,easedL));
            abT.localScale = newScale;
            abT.localRotation = newRot;
            yield return null;
        }
        // The loop stops before f reaches TransitionDuration, so the end pose is set here; with a
        // duration of zero or less the loop is skipped and only this runs.
        abT.localScale = endScale;
        abT.localRotation = Quaternion.Euler(endRot);
        routine = null;
        
    }


}
