/*
 * Keeps a list of the Renderers on this object and its children, minus Exclude, and sets color,
 * alpha or enabled state on all of them together. FetchRenderers builds the list in Awake and can
 * be called again to rebuild it; Remove drops a single renderer from it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RendererCollector : MonoBehaviour {

	public Renderer[] Exclude;

	private Renderer[] meshes;
	public Renderer[] Meshes {
		get { return meshes; }
	}

	private void Awake() {
        FetchRenderers();
	}

    public void Remove( Renderer _r ) {

        // Requires meshes to be filled already, by Awake or FetchRenderers.
        var meshList = meshes.ToList();

        meshList.Remove( _r );
        meshes = meshList.ToArray();

    }

    public void FetchRenderers() {

        var tempMeshList = GetComponentsInChildren<Renderer>().ToList();

        if( Exclude != null && Exclude.Length > 0 ) {
            foreach( Renderer mr in Exclude ) {
                tempMeshList.Remove( mr );
            }
        }

        meshes = tempMeshList.ToArray();

    }

	public void SetColor( Color col ) {
		foreach( Renderer mr in meshes ) {
			foreach( Material mat in mr.materials ) {
				mat.color = col;
			}
		}
	}

	public void SetAlpha( float alpha ) {

		foreach( Renderer mr in meshes ) {
			foreach( Material mat in mr.materials ) {
                // Material.color works with the _Color property, so materials whose shader lacks
                // it are skipped.
                if( !mat.HasProperty( "_Color" ) ) {
                    continue;
                }

				var tmpCol = mat.color;
				tmpCol.a = alpha;
				mat.color = tmpCol;
			}
		}

	}

	public void EnableRenderers() {

		if( meshes != null && meshes.Length > 0 ) {
			foreach( Renderer mr in meshes ) {

				mr.enabled = true;
			}
		}

	}

	public void DisableRenderers() {

		if( meshes != null && meshes.Length > 0 ) {
			foreach( Renderer mr in meshes ) {


                // Destroyed renderers compare equal to null in Unity and are passed over.
                if (mr == null) {
                    continue;
                }

				mr.enabled = false;
			}
		}

	}
}
