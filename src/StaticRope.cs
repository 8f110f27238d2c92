/*
 * Builds a static tube mesh once in Awake along a Catmull-Rom curve through StartPoint, each
 * InterpolatePoints transform in order, and EndPoint, using a TubeRenderer on a new child object;
 * moving the points afterwards does not reshape it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StaticRope : MonoBehaviour {

	public Transform StartPoint;
	public Transform EndPoint;
	public List<Transform> InterpolatePoints;
	public int InterpolationSmoothness;
	private List<Vector3> interPos;

	public float TubeRadius;

	public Material StaticRopeMaterial;
	private TubeRenderer TR;

	private Transform[] AllPoints {
		get { return getAllPoints(); }
	}

	private Transform[] getAllPoints() {

		var points = new List<Transform>();

		points.Add( StartPoint );
		// InterpolatePoints must be non-null, as AddRange throws on null.
		points.AddRange( InterpolatePoints );
		points.Add( EndPoint );

		return points.ToArray();

	}

	private Vector3[] getVerts() {

		interPos = Interpolate.NewCatmullRom( AllPoints, InterpolationSmoothness, false ).ToList();

		return interPos.ToArray();

	}

	private void Awake() {

		GameObject customMesh = new GameObject( "TubeRenderer" );
		customMesh.AddComponent( typeof( MeshFilter ) );
		customMesh.AddComponent( typeof( MeshRenderer ) );
		TR = customMesh.AddComponent<TubeRenderer>();
		TR.material = StaticRopeMaterial;

		TR.SetPoints( getVerts(), TubeRadius, Color.black, 5 );

		// Parenting happens after the mesh is set up, and SetParent keeps the new object's world
		// position, which starts at the world origin.
		customMesh.transform.SetParent( transform );

	}

}
