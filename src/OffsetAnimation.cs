/*
 * Scrolls a texture on one of this object's materials by adding AnimationSpeed times frame time to
 * its offset every frame, e.g. a speed of (0.5, 0) moves it half a tile per second.
 */
using UnityEngine;

public class OffsetAnimation : MonoBehaviour {

    private Renderer myRenderer;
    private Material myMat;
    public Vector2 AnimationSpeed;

    public int MaterialIndex;
    public string TexturNameInShader = "_MainTex";

    public bool UseSharedMaterial = true;

    private void OnEnable() {
        myRenderer = GetComponent<Renderer>();

        if (myRenderer != null && gameObject.activeInHierarchy) {
            // The shared material is the asset itself, so every renderer using it scrolls too;
            // otherwise an instance for this renderer is used.
            if (UseSharedMaterial) {
                myMat = myRenderer.sharedMaterials[MaterialIndex];
            } else {
                myMat = myRenderer.materials[MaterialIndex];
            }
        }
    }

    private void Update() {
        if (myMat != null && gameObject.activeInHierarchy) {
            myMat.SetTextureOffset(TexturNameInShader, myMat.GetTextureOffset(TexturNameInShader) + Time.deltaTime * AnimationSpeed);
        }
    }
}
