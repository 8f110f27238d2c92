/*
 * Builds a fan-shaped detection mesh from points given in world space. The owner, set through
 * SetOwner, supplies the fan's origin and its color. UpdateHitPoints puts that origin in front of
 * the hits, optionally smooths them with a Catmull-Rom curve, converts them to local space and
 * triangulates them. GenerateSimpleMesh does the same without the origin or smoothing. Once either
 * method has run, LateUpdate copies the latest arrays into the mesh every frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Evdarel;

public class DetectorMesh : MonoBehaviour {
    
    public MeshFilter MF;
    public MeshRenderer MR;
    public int InterpolateSlices = 4;

    /// <summary>
    /// Read on every access, so SetOwner must have been called before UpdateHitPoints.
    /// </summary>
    private Vector3 origin { get { return owner._ScanOrigin.position; } }
    private Vector3[] newVertices;
    private Vector2[] newUV;
    private int[] newTriangles;
    private List<Vector3> currentHitPoints;
    private List<Vector3> additionalRayDirs;
    private bool initalized;
    protected IActor owner;
    private DistanceShaderPlayerData DSPD;

    private bool meshLock;

    public virtual void SetOwner(IActor actor, Material mat)
    {
        owner = actor;
        MR.material = mat;
        
        SetColors(owner, mat);
    }

    /// <summary>
    /// Tests the owner field, not the actor argument, so it relies on SetOwner assigning owner
    /// first; owner types not listed get blue.
    /// </summary>
    public virtual void SetColors(IActor actor, Material mat)
    {
        Color col = Color.blue;
        if (owner is SentinelView) col = (owner as SentinelView).runtimeModel.SwayColor;
        else if (owner is CameraView) col = (owner as CameraView).runtimeModel.SwayColor;
        else if (owner is DroneView) col = (owner as DroneView).runtimeModel.ConeColor;
        var col2 = col;
        col2.a = 0f;
        MR.material.SetColor("_Color", col);
    }

    void Awake () {
        // Replaces any MeshFilter and MeshRenderer assigned in the inspector with this object's
        // own components.
        MF = GetComponent< MeshFilter>();
        MR = GetComponent<MeshRenderer>();
        MR.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
        MR.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
        MR.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        MR.receiveShadows = false;
        currentHitPoints = new List<Vector3>();
        additionalRayDirs = new List<Vector3>();
    }

	
    private Vector3[] calculateVertices(Vector3[] hits, bool interpolate = true)
    {
        var verts = new List<Vector3>();
        var o = origin;
        verts.Add(o);

       if (interpolate)
        {
            var newVerts = Interpolate.NewCatmullRom(hits, InterpolateSlices, false).ToList();
            verts.AddRange(newVerts);
        }
        else verts.AddRange(hits.ToList());
        return verts.ToArray();
    }

    /// <summary>
    /// Returns the hits unchanged, with no origin vertex, so in GenerateSimpleMesh the first hit
    /// becomes the centre of the fan.
    /// </summary>
    private Vector3[] calculateSimpleVertices(Vector3[] hits, bool interpolate = true)
    {
        return hits;
    }

    /// <summary>
    /// Fans every triangle out from vertex 0. Five vertices give (0,1,2), (0,2,3) and (0,3,4);
    /// fewer than three give none.
    /// </summary>
    private int[] calculateTriangles(Vector3[] verts)
    {
        var tris = new List<int>();
        for (int i = 0; i < verts.Length-2; i++)
        {
            tris.Add(0);
            tris.Add(i + 1);
            tris.Add(i + 2);
        }
        return tris.ToArray();
    }

    public void UpdateHitPoints(Vector3[] hitsLow, bool interpolate = true) {
        var newVertices = calculateVertices(hitsLow, interpolate).ToList();
        var localVertices = new List<Vector3>();
        foreach (var item in newVertices)
        {
            // Mesh vertices are local to this transform, so the world-space points are converted
            // first.
            localVertices.Add(transform.InverseTransformPoint(item));
        }
        this.newVertices = localVertices.ToArray(); 
        newTriangles = calculateTriangles(this.newVertices);
        if (!initalized) initalized = true; 
    }

    public void GenerateSimpleMesh(Vector3[] hitsLow)
    {
        meshLock = true;
        var newVertices = calculateSimpleVertices(hitsLow, false).ToList();
        var localVertices = new List<Vector3>();
        foreach (var item in newVertices)
        {
            localVertices.Add(transform.InverseTransformPoint(item));
        }
        this.newVertices = localVertices.ToArray();
        newTriangles = calculateTriangles(this.newVertices);
        meshLock = false;
        if (!initalized) initalized = true;
    }

    void LateUpdate()
    {
        if(initalized && !meshLock)
        {
            // Triangles are cleared before the new vertices go in, so old indices never point past
            // the end of a shorter vertex array.
            MF.mesh.triangles = null;
            MF.mesh.vertices = newVertices;
            MF.mesh.triangles = newTriangles;
            MF.mesh.RecalculateBounds();
            MF.mesh.RecalculateNormals();
        }
    }

}
