/*
 * Caches the MeshRenderers on this object and its children, minus an exclusion list, and applies
 * color, alpha or visibility changes to all of them at once. Awake fills the cache, so the other
 * methods depend on it having run.
 */
using System.Linq;
using UnityEngine;

public class MeshRendererCollector : MonoBehaviour {

    public MeshRenderer[] Exclude;

    private MeshRenderer[] meshes;
    public MeshRenderer[] Meshes {
        get { return meshes; }
    }

    private void Awake() {

        var meshList = GetComponentsInChildren<MeshRenderer>().ToList();

        if (Exclude != null && Exclude.Length > 0) {
            foreach (MeshRenderer mr in Exclude) {
                // Excluded entries that are null or not among the found renderers leave the list
                // unchanged.
                meshList.Remove(mr);
            }
        }

        meshes = meshList.ToArray();

    }

    public void SetColor(Color col) {
        foreach (MeshRenderer mr in meshes) {
            // Renderer.materials gives per-renderer material instances, so the shared material
            // assets are not changed; the whole color, alpha included, is replaced.
            foreach (Material mat in mr.materials) {
                mat.color = col;
            }
        }
    }

    public void SetAlpha(float alpha) {
        foreach (MeshRenderer mr in meshes) {
            foreach (Material mat in mr.materials) {
                var tmpCol = mat.color;
                tmpCol.a = alpha;
                mat.color = tmpCol;
            }
        }
    }

    public void EnableMeshes() {

        if (meshes != null && meshes.Length > 0) {
            foreach (MeshRenderer mr in meshes) {
                mr.enabled = true;
            }
        }

    }

    public void DisableMeshes() {

        if (meshes != null && meshes.Length > 0) {
            foreach (MeshRenderer mr in meshes) {
                mr.enabled = false;
            }
        }

    }

}
