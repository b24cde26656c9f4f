using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class Polygon : ICloneable
{
    public List<Vector2> verts;

    public Polygon(IEnumerable<Vector2> verts)
    {
        this.verts = new List<Vector2> (verts);
    }

    /// <summary>
    /// Generate a quad strip from the bounds of the polygon.
    /// </summary>
    public static void TriStrip(Polygon poly, out Vector2[] verts, out Vector2[] uv, out int[] tris)
    {
        // Vertices are taken as two rails: the first half runs along one edge and the second half
        // runs back along the other. Index i pairs with vertCount-1-i.
        verts = poly.verts.ToArray ();
        int vertCount = verts.Length;
        // Each loop pass writes one quad, which is two triangles and six indices. With 6 vertices,
        // triCount is 4, so 2 passes write i=0 as (0,5,1),(5,4,1) and i=1 as (1,4,2),(4,3,2).
        int triCount = vertCount - 2;

        uv = new Vector2[vertCount];
        tris = new int[triCount * 3];

        for (int i = 0; i < (triCount/2); i++) {
            int v1 = i;
            int v2 = v1 + 1;
            int v3 = vertCount - 1 - i;
            int v4 = v3 - 1;

            int t = i * 6;

            tris [t+0] = v1;
            tris [t+1] = v3;
            tris [t+2] = v2;

            tris [t+3] = v3;
            tris [t+4] = v4;
            tris [t+5] = v2;
        }

        //Creates a linear uv gradient for the shader
        for (int j = 0; j < (vertCount / 2); j++) {
            // The first half of the vertices (one rail) gets uv (1,1) and the second rail gets
            // (0,0), so uv interpolates across the strip's width.
            uv [j] = Vector2.one;
        }
        for (int j = vertCount/2; j < vertCount; j++) {
            uv [j] = Vector2.zero;
        }
    }

    /// <summary>
    /// Generate a quad strip from the bounds of the polygon with vertices seperated per quad.
    /// </summary>
    public static void TriStripSeperateTriangles(Polygon poly, out Vector2[] verts, out Vector2[] uv, out int[] tris, out Vector3[] normals, out Color[] colors)
    {
        // Same quad layout as TriStrip, but every triangle corner gets its own vertex so uv,
        // normal and colour are not shared between quads. The output arrays hold triCount*3
        // entries each.
        Vector2[] _verts = poly.verts.ToArray ();
        int vertCount = _verts.Length;
        int triCount = vertCount-2;
        verts = new Vector2[triCount*3];
        normals = new Vector3[triCount*3];
        uv = new Vector2[triCount*3];
        colors = new Color[triCount*3];
        tris = new int[triCount*3];

        for (int i = 0; i < (triCount / 2); i++) {
            int v1 = i;
            int v2 = v1 + 1;
            int v3 = vertCount - 1 - i;
            int v4 = v3 - 1;

            Vector2 uv1 = new Vector2 (0.5f, 0f);
            Vector2 uv2 = new Vector2 (0.5f, 0f);
            Vector2 uv3 = new Vector2 (0.5f, 1f);
            Vector2 uv4 = new Vector2 (0.5f, 1f);

            Color c1 = Color.white;
            Color c2 = Color.white;
            Color c3 = Color.white;
            Color c4 = Color.white;

            // Only the first quad spans u 0..0.5 with alpha 0 on the v1/v3 end, and only the last
            // spans u 0.5..1 with alpha 0 on the v2/v4 end. Inner quads stay at u 0.5. With a
            // single quad (4 vertices), only this first-quad branch runs.
            if(i == 0){
                uv1 = new Vector2 (0f, 0f);
                uv2 = new Vector2 (0.5f, 0f);
                uv3 = new Vector2 (0f, 1f);
                uv4 = new Vector2 (0.5f, 1f);

                c1.a = 0f;
                c3.a = 0f;
            }
            else if(i == (triCount / 2) - 1){
                uv1 = new Vector2 (0.5f, 0f);
                uv2 = new Vector2 (1f, 0f);
                uv3 = new Vector2 (0.5f, 1f);
                uv4 = new Vector2 (1f, 1f);

                c2.a = 0f;
                c4.a = 0f;
            }

            // The normals lie in the x-y plane (z is 0) and point across the strip between paired
            // rail vertices. The opposite rail takes the negated direction.
            Vector3 normal1 = (_verts[v3] - _verts[v1]).normalized;
            Vector3 normal2 = (_verts[v4] - _verts[v2]).normalized;
            Vector3 normal3 = - normal1;
            Vector3 normal4 = - normal2;

            //Write verts in groups of four per quad
            verts [i*6 + 0] = _verts [v1];
            verts [i*6 + 1] = _verts [v3];
            verts [i*6 + 2] = _verts [v2];

            verts [i*6 + 3] = _verts [v3];
            verts [i*6 + 4] = _verts [v4];
            verts [i*6 + 5] = _verts [v2];

            //set uvs
            uv [i*6 + 0] = uv1;
            uv [i*6 + 1] = uv3;
            uv [i*6 + 2] = uv2;

            uv [i*6 + 3] = uv3;
            uv [i*6 + 4] = uv4;
            uv [i*6 + 5] = uv2;

            //normals
            normals [i*6 + 0] = normal1; //Top out left
            normals [i*6 + 1] = normal3; //Bottom out left
            normals [i*6 + 2] = normal2; //Top in right

            normals [i*6 + 3] = normal3; //Bottom out left
            normals [i*6 + 4] = normal4; //Bottom in right
            normals [i*6 + 5] = normal2; //Top in right

            //colors
            //Creates a linear color gradient for the shader
            colors [i*6 + 0] = c1;
            colors [i*6 + 1] = c3;
            colors [i*6 + 2] = c2;

            colors [i*6 + 3] = c3;
            colors [i*6 + 4] = c4;
            colors [i*6 + 5] = c2;
        }

        //Write all indices
        for (int i = 0; i < triCount*3; i++) {
            // Vertices are already written in triangle order, so the index buffer is just 0, 1, 2,
            // and so on.
            tris [i] = i;
        }
    }

    /// <summary>
    /// Triangulate the polgon by clipping the 'ears' of the polygon.
    /// </summary>
    public static void EarClipping(Polygon poly, out Vector2[] verts, out int[] tris)
    {
        // Vertices are kept in three lists: reflex (negativeOneEars), convex (zeroEars) and
        // clippable ears (oneEars). Each pass clips oneEars[0] and then re-checks only its two
        // neighbours.
        verts = poly.verts.ToArray ();
        List<int> triList = new List<int>();
        List<int> polyIndexList = new List<int>();
        List<int> oneEars = new List<int>();
        List<int> zeroEars = new List<int>();
        List<int> negativeOneEars = new List<int>();

        for(int i = 0; i < verts.Length; i++){
            polyIndexList.Add(i);
        }

        // Pass i classifies the middle vertex i+1 of (i, i+1, i+2), with Util.Mod wrapping the
        // ends. Over the whole loop every vertex is classified exactly once.
        for(int i = 0; i < polyIndexList.Count; i++){
            int u = i;
            int v = Util.Mod(i+1, verts.Length);
            int w = Util.Mod(i+2, verts.Length);
            Vector2 a = verts[u];
            Vector2 b = verts[v];
            Vector2 c = verts[w];

            bool reflex = IsReflex(a, b, c);
            bool ear = false;

            if(reflex){                  //the angle between the three vertices is a reflex angle (>180 degrees)
                negativeOneEars.Add(v);
            }
            else{
                zeroEars.Add(v);
                ear = IsEar(poly.verts, polyIndexList, v);

                if(ear){
                    oneEars.Add(v);
                }
            }
        }



        // The loop is capped at one clip per vertex so it always ends. oneEars[0] throws when no
        // ear is left, and Shape.UpdateMesh catches that.
        int clipCount = 0;
        while(polyIndexList.Count > 2){
            clipCount++;
            if(clipCount > verts.Length){
                break;
            }

            int earIndex = oneEars[0];
            // The neighbours two steps away are needed because, once the ear is gone, the new
            // angles at a and b are (x,a,b) and (a,b,y).
            int prevVert2 = polyIndexList[Util.Mod(polyIndexList.IndexOf(earIndex)-2, polyIndexList.Count)];
            int prevVert = polyIndexList[Util.Mod(polyIndexList.IndexOf(earIndex)-1, polyIndexList.Count)];
            int nextVert1 = polyIndexList[Util.Mod(polyIndexList.IndexOf(earIndex)+1, polyIndexList.Count)];
            int nextVert2 = polyIndexList[Util.Mod(polyIndexList.IndexOf(earIndex)+2, polyIndexList.Count)];
            Vector2 x = verts[prevVert2];
            Vector2 a = verts[prevVert];
            Vector2 b = verts[nextVert1];
            Vector2 y = verts[nextVert2];

            // Written as next, ear, prev, which is the reverse of the ring order. A
            // counter-clockwise outline therefore gives clockwise triangles, which Unity treats as
            // front-facing.
            triList.Add(nextVert1);
            triList.Add(earIndex);
            triList.Add(prevVert);

            // The ear leaves every list and the ring before its neighbours are re-tested, so IsEar
            // sees the shrunken polygon.
            zeroEars.Remove(earIndex);
            oneEars.Remove(earIndex);
            polyIndexList.Remove(earIndex);



            //check a:
            if(negativeOneEars.Contains(prevVert)){
                //if a passes, decrement a.reflexToConvexStatus
                if(!IsReflex(x, a, b)){//not a reflex vertex
                    //decrement to 0
                    negativeOneEars.Remove(prevVert);
                    // A reflex vertex that turned convex becomes a candidate, and is inserted at
                    // the front so it is clipped next if it is an ear.
                    zeroEars.Add(prevVert);

                    if(IsEar(verts, polyIndexList, prevVert)){
                        oneEars.Insert(0, prevVert);//Only if it passes b
                    }
                }
                else{
                    //remains a reflex vertex, status stays -1
                    //dont do anything!
                }
            }
            else if(oneEars.Contains(prevVert)){
                //if a passes, we do not need to decrement
                //do nothing
                if(!IsEar(verts, polyIndexList, prevVert)){
                    // Removing the ear changes this vertex's triangle, so an existing ear can stop
                    // being one.
                    oneEars.Remove(prevVert);
                }
            }
            else if(zeroEars.Contains(prevVert)){
                //if a fails, we dont have to do anything, b checks for index 0 polygon vertices that we would need to promote.
                if(!oneEars.Contains(prevVert) && IsEar(verts, polyIndexList, prevVert))
                    oneEars.Insert(0, prevVert);
            }



            //check b
            if(negativeOneEars.Contains(nextVert1)){
                if(!IsReflex(a, b, y)){//not a reflex vertex
                    //decrement to 0
                    negativeOneEars.Remove(nextVert1);
                    zeroEars.Add(nextVert1);

                    if(IsEar(verts, polyIndexList, nextVert1)){
                        oneEars.Insert(0, nextVert1);//Only if it passes b
                    }
                }
                else{
                    //remains a reflex vertex, status stays -1
                    //dont do anything!
                }
            }
            else if(oneEars.Contains(nextVert1)){
                //if a passes, we   do not need to decrement
                //do nothing
                if(!IsEar(verts, polyIndexList, nextVert1)){
                    oneEars.Remove(nextVert1);
                }
            }
            else if(zeroEars.Contains(nextVert1)){
                //if a fails, we dont have to do anything
                if(!oneEars.Contains(nextVert1) && IsEar(verts, polyIndexList, nextVert1))
                    oneEars.Insert(0, nextVert1);
            }
        }

        tris = triList.ToArray ();
    }

    /// <summary>
    /// The vertex is an ear when no other ring vertex lies in the triangle it forms with its ring
    /// neighbours. The check is by index, so a duplicate position at another index still blocks the
    /// ear.
    /// </summary>
    private static bool IsEar(IList<Vector2> verts, List<int> poly, int vertex)
    {
        int v = vertex;                                                                                                                                                                                        
        int uIndex = Util.Mod(poly.IndexOf(v)-1, poly.Count);
        int wIndex = Util.Mod(poly.IndexOf(v)+1, poly.Count);
        int u = poly[uIndex];
        int w = poly[wIndex];
        Vector2 A = verts[u];
        Vector2 B = verts[v];
        Vector2 C = verts[w];

        for(int i = 0; i < poly.Count; i++){
            int k = poly[i];//Index of vert
            if(k != u && k != v && k != w){//dont check against vertices being operated on
                Vector2 P = verts[k];
                if(IsInTriangle(P, A, B, C)){
                    return false;
                }
            }
        }

        return true;
    }

    private static bool IsEar(List<Vector2> verts, int index)
    {
        int uIndex = (index-1 + verts.Count) % verts.Count;
        int wIndex = (index+1                ) % verts.Count;
        int wx     = (index+2                ) % verts.Count;
        Vector2 A = verts[uIndex];
        Vector2 B = verts[wIndex];
        Vector2 C = verts[wx];

        for(int i = 0; i < verts.Count; i++){
            if(i != uIndex && i != wIndex && i != wx){//dont check against vertices being operated on
                Vector2 P = verts[i];
                if(IsInTriangle(P, A, B, C)){
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// z of the cross product (b-a)x(c-a). Collinear points (0) count as reflex, so outlines must
    /// wind counter-clockwise. Example: a(0,0), b(1,0), c(1,1) gives 1, so the vertex is convex.
    /// </summary>
    public static bool IsReflex(Vector2 a, Vector2 b, Vector2 c){
        float A = (b.x - a.x)*(c.y - a.y) - (b.y - a.y)*(c.x - a.x);
        return A <= 0;
    }

    /// <summary>
    /// Barycentric test. Points on the edges from a count as inside, but points on edge b-c do not,
    /// because u+v must be below 1.
    /// </summary>
    public static bool IsInTriangle(Vector2 p, Vector2 a, Vector2 b, Vector2 c){
        Vector2 v0 = c - a;
        Vector2 v1 = b - a;
        Vector2 v2 = p - a;
        // Compute dot products
        float dot00 = Vector2.Dot(v0, v0);
        float dot01 = Vector2.Dot(v0, v1);
        float dot02 = Vector2.Dot(v0, v2);
        float dot11 = Vector2.Dot(v1, v1);
        float dot12 = Vector2.Dot(v1, v2);
        // Compute barycentric coordinates
        float invDenom = 1 / (dot00 * dot11 - dot01 * dot01);
        float u = (dot11 * dot02 - dot01 * dot12) * invDenom;
        float v = (dot00 * dot12 - dot01 * dot02) * invDenom;
        // Check if point is in triangle
        return (u >= 0) && (v >= 0) && (u + v < 1);

    }

    #region icloneable

    /// <summary>
    /// The constructor copies the list, and Vector2 is a struct, so the clone shares nothing with
    /// this polygon.
    /// </summary>
    public object Clone ()
    {
        return new Polygon (verts);
    }

    #endregion
}
