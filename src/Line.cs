/*
 * Builds a thick 2D line from a Path. The path is sampled into points, including Bezier segments,
 * and the points are offset to both sides to form a closed outline polygon. That polygon is
 * triangulated into a render mesh and, when a MeshCollider is present, into a collision mesh
 * extruded along z. Awake, Reset and the context menu all rebuild through UpdateMesh. The render
 * mesh and the collider each have their own width and end-fade values.
 */
using Expandaball;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class Line : MonoBehaviour {
    public float lineWidth = 0.5f;
    public float lineColliderWidth = 0.5f;
    public float fadeInOutWidthTop = 0f;
    public float fadeInOutWidthBottom = 0f;
    public float colliderSizeBottom = 0f;
    public float colliderSizeTop = 0f;
    public float lineDepth = 1f;
    public int bezierCurveResolution = 10;

    public Path path;
    public bool locked = false;

    public int TriangleCount {
        get {
            MeshFilter mf = GetComponent<MeshFilter>();
            if (mf != null && mf.sharedMesh != null) {
                // The triangle index array holds three indices per triangle.
                return mf.sharedMesh.triangles.Length / 3;
            } else {
                return 0;
            }
        }
    }

    /// <summary>
    /// Polygon from the latest build, drawn as gizmos; the collision mesh is built second, so this
    /// holds the collider outline whenever a collider exists.
    /// </summary>
    [SerializeField]
    private Polygon poly;

    private void OnDrawGizmos() {
        Gizmos.matrix = transform.localToWorldMatrix;
        for (int i = 0; i < poly.verts.Count; i++) {
            Vector3 pos = poly.verts[i];
            Gizmos.DrawWireSphere(pos, 0.01f);
        }
    }

    private void Awake() {
        UpdateMesh();
    }

    public void Reset() {
        // The default shape is an L of three points with its corner at (-10,-10).
        Vector3[] points = new Vector3[] { new Vector3(-10, 10), new Vector3(-10, -10), new Vector3(10, -10) };
        path = new Path(points);
        UpdateMesh();
    }

    [ContextMenu("Update Mesh")]
    public void UpdateMesh() {
        MeshFilter mf = GetComponent<MeshFilter>();
        MeshCollider mc = GetComponent<MeshCollider>();

        try {
            Mesh mesh = new Mesh();
            CreateRenderMesh(mesh);
            mf.sharedMesh = mesh;

            if (mc) {
                mesh = new Mesh();
                CreateCollisionMesh(mesh);
                mc.sharedMesh = mesh;
            }

        } catch (System.Exception e) {
            // The error is logged with this object as context and then rethrown, so callers still
            // receive it.
            Debug.LogError("Misformed Polygon!", this);
            throw e;
        }
    }

    private void CreateRenderMesh(Mesh mesh) {
        Polygon poly = CreatePolygon(lineWidth, fadeInOutWidthTop, fadeInOutWidthBottom);
        this.poly = poly;

        Vector2[] v_p, v_uv;
        int[] v_tri;
        Vector3[] v_n;
        Color[] v_c;

        Polygon.TriStripSeperateTriangles(poly, out v_p, out v_uv, out v_tri, out v_n, out v_c);
        Vector3[] vert = new Vector3[v_p.Length];

        // The implicit Vector2-to-Vector3 conversion places every render vertex at z 0.
        for (int i = 0; i < vert.Length; i++) {
            vert[i] = v_p[i];
        }

        mesh.Clear();
        mesh.vertices = vert;
        mesh.triangles = v_tri;
        mesh.normals = v_n;
        mesh.uv = v_uv;
        mesh.colors = v_c;
        mesh.RecalculateBounds();
    }

    private Mesh CreateCollisionMesh(Mesh mesh) {
        Polygon poly = CreatePolygon(lineColliderWidth, colliderSizeTop, colliderSizeBottom);
        this.poly = poly;

        Vector2[] v_p, v_uv;
        int[] v_tri;

        Polygon.TriStrip(poly, out v_p, out v_uv, out v_tri);
        Vector3[] vert = new Vector3[v_p.Length];
        for (int i = 0; i < vert.Length; i++) {
            vert[i] = v_p[i];
        }

        // Extrusion: the outline is copied into a front layer at minus half the depth and a back
        // layer at plus half. Example: lineDepth 1 puts the front at z -0.5 and the back at z
        // +0.5.
        if (lineDepth > 0) {
            Vector3 off = Vector3.forward * lineDepth * 0.5f;
            int frontLength = v_p.Length;
            // Two side-wall triangles per outline vertex, at three indices each, add frontLength*6
            // indices after the original triangles.
            int backLength = frontLength * 2;
            Vector3[] vert2 = new Vector3[frontLength * 2];
            Vector2[] v_uv2 = new Vector2[frontLength * 2];
            int[] v_tri2 = new int[v_tri.Length + backLength * 3];
            vert.CopyTo(vert2, 0);
            v_uv.CopyTo(v_uv2, 0);
            v_tri.CopyTo(v_tri2, 0);

            for (int i = 0; i < frontLength; i++) {
                Vector3 front = vert2[i];
                vert2[i] = front - off;
                vert2[i + frontLength] = front + off;

                // Each outline edge i→i+1 gets a quad joining its front and back copies, built as
                // two triangles; the modulo closes the wall from the last vertex back to the
                // first. Example: with frontLength 4 and i 3, the triangles are 3,0,7 and 0,4,7.
                int n = v_tri.Length + i * 6;
                v_tri2[n + 0] = i;
                v_tri2[n + 1] = (i + 1) % frontLength;
                v_tri2[n + 2] = (i + frontLength) % vert2.Length;
                v_tri2[n + 3] = (i + 1) % frontLength;
                v_tri2[n + 4] = ((i + 1) % frontLength) + frontLength;
                v_tri2[n + 5] = (i + frontLength) % vert2.Length;
            }

            vert = vert2;
            v_uv = v_uv2;
            v_tri = v_tri2;
        }

        Vector3[] v_n = new Vector3[vert.Length];

        // Every vertex, including the back layer and the side walls, gets a normal of -z.
        for (int i = 0; i < v_n.Length; i++) {
            v_n[i] = -Vector3.forward;
        }

        mesh.Clear();
        mesh.vertices = vert;
        mesh.triangles = v_tri;
        mesh.uv = v_uv;
        mesh.normals = v_n;
        mesh.RecalculateBounds();
        return mesh;
    }

    private Polygon CreatePolygon(float lineWidth, float fadeInOutWidthTop, float fadeOutWidthBottom) {
        // The path is sampled first, then offset into an outline of both sides.
        List<Vector2> samplePoints = BezierToSegmented(path, bezierCurveResolution);
        List<Vector2> outline = LineToOutline(samplePoints, lineWidth, fadeInOutWidthTop, fadeOutWidthBottom);
        Vector2[] outlinePoints = outline.ToArray();

        return new Polygon(outlinePoints);
    }

    /// <summary>
    /// Samples the path as an open line: each point is added, followed by interpolated points when
    /// either end of its segment is curved. The last point gets no segment back to the first, so
    /// the ring stays unclosed here.
    /// </summary>
    public static List<Vector2> BezierToSegmented(Path path, int bezierCurveResolution) {
        List<Vector2> samplePoints = new List<Vector2>();

        for (int i = 0; i < path.points.Length; i++) {
            ControlPoint current = path.points[i];
            ControlPoint next = path.points[(i + 1) % path.points.Length];

            samplePoints.Add(current.Position);

            if (current.Curved || next.Curved) {
                if (i < path.points.Length - 1) {
                    for (int j = 0; j < bezierCurveResolution; j++) {
                        // delta runs from 1/(res+1) to res/(res+1) and never reaches 0 or 1, so
                        // the endpoints are not duplicated. Example: a resolution of 10 gives 1/11
                        // to 10/11.
                        float delta = (j + 1f) / (bezierCurveResolution + 1f);
                        Vector2 mid = Util.Bezier3(current.Position, current.Handle2, next.Handle1, next.Position, delta);
                        samplePoints.Add(mid);
                    }
                }
            }
        }

        return samplePoints;
    }

    /// <summary>
    /// Produces a closed outline in this order: top fade point, left start, left joins, left end,
    /// the bottom fade pair, right end, right joins in reverse, right start, and top fade point. At
    /// least two sample points are needed.
    /// </summary>
    private static List<Vector2> LineToOutline(List<Vector2> points, float lineWidth, float fadeInOutWidthTop, float fadeInOutWidthBottom) {
        List<Vector2> outline = new List<Vector2>();

        Vector2 a1 = points[0];
        Vector2 a2 = points[1];
        Vector2 a = a2 - a1;
        // The offset is lineWidth on each side, so the full width is twice lineWidth.
        Vector2 left1 = Util.Orthogonal(a).normalized * lineWidth + a1;
        Vector2 right1 = -Util.Orthogonal(a).normalized * lineWidth + a1;

        Vector2 b1 = points[points.Count - 1];
        Vector2 b2 = points[points.Count - 2];
        Vector2 b = b1 - b2;
        Vector2 left2 = Util.Orthogonal(b).normalized * lineWidth + b1;
        Vector2 right2 = -Util.Orthogonal(b).normalized * lineWidth + b1;

        // Fade points extend past the ends along the line by lineWidth times the fade value.
        // Example: lineWidth 0.5 and fade 2 place them 1 unit before the start. A fade of 0 makes
        // them coincide with the corner points.
        Vector2 fadeInTop1 = left1 - a.normalized * lineWidth * fadeInOutWidthTop;
        Vector2 fadeInTop2 = right1 - a.normalized * lineWidth * fadeInOutWidthTop;
        Vector2 fadeInBottom1 = left2 + b.normalized * lineWidth * fadeInOutWidthBottom;
        Vector2 fadeInBottom2 = right2 + b.normalized * lineWidth * fadeInOutWidthBottom;

        outline.Add(fadeInTop1);
        outline.Add(left1);

        for (int i = 1; i < points.Count - 1; i++) {
            Vector2 a_ = points[i - 1];
            Vector2 b_ = points[i];
            Vector2 c_ = points[i + 1];

            Vector2 leftSegment = b_ - a_;
            Vector2 rightSegment = c_ - b_;

            Vector2 leftTransformed = Util.Orthogonal(leftSegment).normalized * lineWidth + b_;
            Vector2 rightTransformed = Util.Orthogonal(rightSegment).normalized * lineWidth + b_;
            // Intersecting the offset lines of the incoming and outgoing segments gives a mitered
            // join at equal distance from both.
            Vector2 intersect = Util.Intersect(leftTransformed, leftSegment, rightTransformed, rightSegment);

            outline.Add(intersect);
        }

        outline.Add(left2);
        outline.Add(fadeInBottom1);
        outline.Add(fadeInBottom2);
        outline.Add(right2);

        for (int i = points.Count - 2; i > 0; i--) {
            Vector2 a_ = points[i + 1];
            Vector2 b_ = points[i + 0];
            Vector2 c_ = points[i - 1];

            Vector2 rightSegment = b_ - a_;
            Vector2 leftSegment = c_ - b_;

            // Walking backwards reverses the segment directions, so Orthogonal points to the other
            // side and traces the right edge.
            Vector2 leftTransformed = Util.Orthogonal(rightSegment).normalized * lineWidth + b_;
            Vector2 rightTransformed = Util.Orthogonal(leftSegment).normalized * lineWidth + b_;
            Vector2 intersect = Util.Intersect(leftTransformed, rightSegment, rightTransformed, leftSegment);

            outline.Add(intersect);
        }

        outline.Add(right1);
        outline.Add(fadeInTop2);

        return outline;
    }
}
