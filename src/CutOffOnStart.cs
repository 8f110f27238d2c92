/*
 * On start, sets _Cutoff to 1 on every material of this object's MeshRenderer, then calls FadeOut
 * on an attached SentinelView or CameraView if there is one.
 */
using UnityEngine;
using Evdarel;

public class CutOffOnStart : MonoBehaviour {

    void Start()
    {
        var meshRenderer = GetComponent<MeshRenderer>();
        foreach (var item in meshRenderer.materials)
        {
            item.SetFloat("_Cutoff",1f);
        }

        if (GetComponent<SentinelView>() != null) GetComponent<SentinelView>().FadeOut();
        if (GetComponent<CameraView>() != null) GetComponent<CameraView>().FadeOut();
    }
}
