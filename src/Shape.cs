/*
 * Builds a filled 2D mesh from a closed path of control points. CreatePolygon turns the path into
 * a vertex ring, adding Bezier samples on curved segments. CreateMesh triangulates that ring by
 * ear clipping into a flat mesh with z = 0. UpdateMesh puts the result on the MeshFilter and
 * copies it to any MeshCollider.
 */
using System.Collections.Generic;
using UnityEngine;
using Expandaball;

[RequireComponent(typeof(MeshFilter))]
public class Shape : MonoBehaviour
{
    public Path path;

    public int bezierCurveResolution = 10;

    /// <summary>
    /// Also called by the editor when the component is reset; it replaces any path with a 2 by 2
    /// square centred on the origin.
    /// </summary>
    public void Reset ()
    {
        Vector3[] verts = new Vector3[] {
            new Vector3 (1, 1),
            new Vector3 (-1, 1),
            new Vector3 (-1, -1),
            new Vector3 (1, -1)
        };
        path = new Expandaball.Path (verts);

        UpdateMesh ();
    }

    private Polygon CreatePolygon ()
    {
        List<Vector2> verts = new List<Vector2> ();

        // The index wraps, so the last point's segment leads back to the first and the ring stays
        // closed.
        for (int i = 0; i < path.points.Length; i++) {
            ControlPoint p1 = path.points [i];
            ControlPoint p2 = path.points [(i + 1) % path.points.Length];

            //add control point position
            verts.Add (p1.Position);

            //calculate curve verts
            if (p1.Curved || p2.Curved) {
                // A segment is curved when either end point is curved. With resolution 10 it gains
                // 10 samples at t = 1/11 to 10/11, between the two endpoint positions.
                for (int j = 0; j < bezierCurveResolution; j++) {
                    float t = (j + 1f) / (bezierCurveResolution + 1f); //Map t to the range ]0, 1[ (0 and 1 are p1 and p2 respectively)
                    Vector2 v = Util.Bezier3 (p1.Position, p1.Handle2, p2.Handle1, p2.Position, t);
                    verts.Add (v);
                }
            }
        }

        return new Polygon (verts.ToArray ());
    }

    /// <summary>
    /// Fills the mesh passed in rather than a new one; the UVs are all zero, and normals are
    /// computed from the triangles.
    /// </summary>
    private Mesh CreateMesh (Mesh mesh)
    {
        Polygon poly = CreatePolygon ();
        Vector2[] verts;
        int[] tris;
        Polygon.EarClipping (poly, out verts, out tris);

        //convert vertices to 3d
        Vector3[] verts3d = new Vector3[verts.Length];
        for (int i = 0; i < verts3d.Length; i++)
            verts3d [i] = verts [i];

        mesh.Clear ();
        mesh.vertices = verts3d;
        mesh.triangles = tris;
        mesh.uv = new Vector2[verts3d.Length];
        mesh.RecalculateNormals ();

        return mesh;
    }

    [ContextMenu ("Update Mesh")]
    public void UpdateMesh ()
    {
        MeshFilter meshFilter = GetComponent<MeshFilter> ();
        MeshCollider meshCollider = GetComponent<MeshCollider> ();

        // If triangulation throws, the new mesh is dropped and the filter keeps its previous
        // sharedMesh.
        try {
            Mesh mesh = new Mesh ();
            CreateMesh (mesh);
            meshFilter.sharedMesh = mesh;
        } catch {
            Debug.LogError ("Misformed Polygon!", this);
        }

        // The collider receives whatever the filter holds, which is the old mesh after a failure.
        if (meshCollider) {
            meshCollider.sharedMesh = meshFilter.sharedMesh;
        }
    }
}
