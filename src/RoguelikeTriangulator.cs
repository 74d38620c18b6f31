/*
 * Triangulates a simple polygon by ear clipping and builds geometry from the result.
 * CalculateTriangulate projects 3D points onto a plane by dropping one axis and writes them into a
 * static point cache. Triangulate then clips ears from that cache into a shared static index
 * buffer. FillUGUIVertexHelper adds the triangles to a uGUI VertexHelper, and BuildMesh copies
 * them into a new Mesh; both assign UVs that span the points' bounding box. The caches are static
 * and reused, so a returned index array is overwritten by the next call, and calls from several
 * threads write to the same buffers.
 */
using Dravetix.UI;
using System;
using UnityEngine;
using UnityEngine.UI;

public class RoguelikeTriangulator
{
    /// <summary>
    /// Largest polygon the caches hold. 100 points give at most 98 triangles, which is 294 of the
    /// 300 index slots.
    /// </summary>
    public static readonly int CachePointCount = 100;
    static readonly Vector2 ZeroVector2 = new Vector2(0f, 0f);
    static readonly Vector4 s_DefaultTangent = new Vector4(1f, 0f, 0f, -1f);
    static readonly Vector3 s_DefaultNormal = Vector3.back;
    /// <summary>
    /// Filled by CalculateTriangulate and read by Area and Snip, whatever array is passed to
    /// Triangulate.
    /// </summary>
    static Vector2[] m_points = new Vector2[CachePointCount];
    static Mesh CachedMesh = new Mesh();
    static int[] indices = new int[CachePointCount * 3];
    /// <summary>
    /// Holds the slots of the polygon vertices not yet clipped, ordered so the polygon runs
    /// counterclockwise.
    /// </summary>
    static int[] vertexIndexCache = new int[CachePointCount];
    static Vector2[] uvCache = new Vector2[CachePointCount];

    /// <summary>
    /// ignoreAxis 0 keeps (y,z), 1 keeps (x,z), and any other value keeps (x,y). More than
    /// CachePointCount points overflow the cache.
    /// </summary>
    public static int[] CalculateTriangulate(Vector3[] points, int ignoreAxis, out int indiceCount, bool reverseArray = false)
    {
        int VertexCount = points.Length;
        switch (ignoreAxis)
        {
            case 0:
                for (int i = 0; i < VertexCount; i++)
                {
                    Vector3 Vertex = points[i];
                    m_points[i] = new Vector2(Vertex.y, Vertex.z);
                }
                break;
            case 1:
                for (int i = 0; i < VertexCount; i++)
                {
                    Vector3 Vertex = points[i];
                    m_points[i] = new Vector2(Vertex.x, Vertex.z);
                }
                break;
            default:
                for (int i = 0; i < VertexCount; i++)
                {
                    Vector3 Vertex = points[i];
                    m_points[i] = new Vector2(Vertex.x, Vertex.y);
                }
                break;
        }
        return Triangulate(m_points, VertexCount, out indiceCount, reverseArray);
    }

    /// <summary>
    /// Returns the shared buffer, of which only the first indiceCount entries are valid. Fewer than
    /// 3 points give a count of 0.
    /// </summary>
    public static int[] Triangulate(Vector2[] m_points, int n, out int indiceCount, bool reverseArray = false)
    {
        indiceCount = 0;
        if (n < 3)
        {
            return indices;
        }

        int[] V = vertexIndexCache;
        // A negative signed area means the points run clockwise. In that case the slots are filled
        // in reverse, so every ear test sees counterclockwise order.
        if (Area(n) > 0f)
        {
            for (int i = 0; i < n; i++)
            {
                V[i] = i;
            }
        }
        else
        {
            for (int i = 0; i < n; i++)
            {
                V[i] = (n - 1) - i;
            }
        }

        int count = n;
        // Each failed candidate costs one try. After 2*count failures in a row, the method gives
        // up and returns the triangles found so far.
        int triesLeft = 2 * count;
        int triangleCount = 0;
        int v = count - 1;
        while (count > 2)
        {
            if (triesLeft-- <= 0)
            {
                return indices;
            }

            // u, v and w are three consecutive slots that wrap around. With count 4 and v 3,
            // they are u=3, v=0, w=1.
            int u = v;
            if (count <= u)
            {
                u = 0;
            }

            v = u + 1;
            if (count <= v)
            {
                v = 0;
            }

            int w = v + 1;
            if (count <= w)
            {
                w = 0;
            }

            if (Snip(u, v, w, count, V))
            {
                int a = V[u];
                int b = V[v];
                int c = V[w];
                indices[indiceCount] = a;
                indiceCount += 1;
                indices[indiceCount] = b;
                indiceCount += 1;
                indices[indiceCount] = c;
                indiceCount += 1;
                triangleCount++;
                // Removing slot v shifts the later slots down by one, so v now holds the next
                // vertex and the search continues from there. Tries are reset because the polygon
                // has changed.
                int s = v;
                for (int t = v + 1; t < count; t++)
                {
                    V[s] = V[t];
                    s++;
                }
                count--;
                triesLeft = 2 * count;
            }
        }
        // Reversing the whole index list flips each triangle's winding as well as the triangle
        // order.
        if (reverseArray)
        {
            Array.Reverse(indices, 0, indiceCount);
        }
        return indices;
    }

    /// <summary>
    /// Applies the shoelace formula to the cached points; the result is positive for
    /// counterclockwise order. The unit square (0,0),(1,0),(1,1),(0,1) sums 0+0+1+1=2, giving area
    /// 1.
    /// </summary>
    private static float Area(int n)
    {
        float sum = 0f;
        int previous = n - 1;
        int current = 0;
        while (current < n)
        {
            Vector2 previousPoint = m_points[previous];
            Vector2 currentPoint = m_points[current];
            sum += (previousPoint.x * currentPoint.y) - (currentPoint.x * previousPoint.y);
            previous = current++;
        }
        return (sum * 0.5f);
    }

    /// <summary>
    /// The corner a,b,c is an ear only if its cross product is at least Mathf.Epsilon, that is, a
    /// left turn, and no other remaining vertex lies in the triangle. Collinear and reflex corners
    /// fail the first test.
    /// </summary>
    private static bool Snip(int u, int v, int w, int n, int[] V)
    {
        int index;
        Vector2 a = m_points[V[u]];
        Vector2 b = m_points[V[v]];
        Vector2 c = m_points[V[w]];
        if (Mathf.Epsilon > (((b.x - a.x) * (c.y - a.y)) - ((b.y - a.y) * (c.x - a.x))))
        {
            return false;
        }
        for (index = 0; index < n; index++)
        {
            if ((((index != u) && (index != v)) && (index != w)) && InsideTriangle(a, b, c, m_points[V[index]]))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// P counts as inside when it lies left of or on each edge A→B, B→C and C→A. So a point on an
    /// edge, or at the same position as a vertex, also blocks the ear.
    /// </summary>
    private static bool InsideTriangle(Vector2 A, Vector2 B, Vector2 C, Vector2 P)
    {
        float bcX = C.x - B.x;
        float bcY = C.y - B.y;
        float caX = A.x - C.x;
        float caY = A.y - C.y;
        float abX = B.x - A.x;
        float abY = B.y - A.y;
        float apX = P.x - A.x;
        float apY = P.y - A.y;
        float bpX = P.x - B.x;
        float bpY = P.y - B.y;
        float cpX = P.x - C.x;
        float cpY = P.y - C.y;
        float crossAB;
        float crossCA;
        float crossBC = (bcX * bpY) - (bcY * bpX);
        crossAB = (abX * apY) - (abY * apX);
        crossCA = (caX * cpY) - (caY * cpX);
        return ((crossBC >= 0f) && (crossCA >= 0f) && (crossAB >= 0f));
    }

    /// <summary>
    /// 仅用于UI使用
    /// </summary>
    public static void FillUGUIVertexHelper(ref int vertexIndex, Vector3[] vertices, int ignoreAxis, VertexHelper vh, Color32 color)
    {
        // Each triangle gets three new vertices of its own. vertexIndex is the VertexHelper index
        // of the first vertex added, and it comes back advanced by 3 per triangle.
        int vertexCount = vertices.Length;

        // Guards the fixed-size static caches that CalculateTriangulate and the UV loop write
        // into.
        if (vertexCount > CachePointCount)
        {
            throw new IndexOutOfRangeException();
        }

        int indexCount = 0;

        int[] triangule = CalculateTriangulate(vertices, ignoreAxis, out indexCount);


        // Reading the index buffer from its last entry reverses the triangle order and each
        // triangle's winding, as reverseArray does for BuildMesh. With 6 indices, the first
        // triangle uses entries 5,4,3 and the second uses 2,1,0.
        int offset = indexCount - 1;

        Vector2[] UVs = uvCache;

        float u0, u1, v0, v1;
        float minX = float.MaxValue;
        float maxX = float.MinValue;
        float minY = float.MaxValue;
        float maxY = float.MinValue;
        float minZ = float.MaxValue;
        float maxZ = float.MinValue;

        for (int i = 0; i < vertexCount; i++)
        {
            Vector3 vertext = vertices[i];
            if (vertext.x < minX)
            {
                minX = vertext.x;
            }

            if (vertext.x > maxX)
            {
                maxX = vertext.x;
            }

            if (vertext.y < minY)
            {
                minY = vertext.y;
            }

            if (vertext.y > maxY)
            {
                maxY = vertext.y;
            }

            if (vertext.z < minZ)
            {
                minZ = vertext.z;
            }

            if (vertext.z > maxZ)
            {
                maxZ = vertext.z;
            }
        }

        // UVs map the two kept axes onto 0..1 across the bounding box: with x from 2 to 6, a
        // vertex at x=3 gets u=(3-2)/4=0.25. If every point shares a kept coordinate, the extent
        // is 0 and the division gives infinity or NaN.
        if (ignoreAxis == 0)
        {
            u0 = minY;
            u1 = maxY - minY;
            v0 = minZ;
            v1 = maxZ - minZ;
            for (int i = 0; i < vertexCount; i++)
            {
                UVs[i] = new Vector2((vertices[i].y - u0) / u1, (vertices[i].z - v0) / v1);
            }
        }
        else if (ignoreAxis == 1)
        {
            u0 = minX;
            u1 = maxX - minX;
            v0 = minZ;
            v1 = maxZ - minZ;
            for (int i = 0; i < vertexCount; i++)
            {
                UVs[i] = new Vector2((vertices[i].x - u0) / u1, (vertices[i].z - v0) / v1);
            }
        }
        else
        {
            u0 = minX;
            u1 = maxX - minX;
            v0 = minY;
            v1 = maxY - minY;
            for (int i = 0; i < vertexCount; i++)
            {
                UVs[i] = new Vector2((vertices[i].x - u0) / u1, (vertices[i].y - v0) / v1);
            }
        }

        for (int Index = 0; Index < indexCount; Index += 3)
        {
            for (int i = 0; i < 3; i++)
            {
                int index = triangule[offset - Index - i];
                vh.AddVert(vertices[index], color, UVs[index]);
            }

            vh.AddTriangle(vertexIndex, vertexIndex + 1, vertexIndex + 2);
            vertexIndex += 3;
        }
    }


    /// <param name="vertices">点</param>
    /// <param name="ignoreAxis">0=x,1=y,2=z</param>
    public static Mesh BuildMesh(Vector3[] vertices, int ignoreAxis)
    {
        int indexCount = 0;
        // true reverses the winding. Only indexCount entries are copied, because the shared buffer
        // is longer and is reused by later calls.
        var indices = CalculateTriangulate(vertices, ignoreAxis, out indexCount, true);
        int[] triangles = new int[indexCount];
        Array.Copy(indices, triangles, indexCount);

        Mesh mesh = new Mesh();
        // Vertices are set before triangles, because Mesh checks triangle indices against its
        // current vertex count.
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.RecalculateBounds();

        Vector2[] UV = new Vector2[vertices.Length];

        float u0, u1, v0, v1;
        // The bounds from RecalculateBounds give the same 0..1 mapping as the min/max loop in
        // FillUGUIVertexHelper.
        var bounds = mesh.bounds;
        if (ignoreAxis == 0)
        {
            u0 = bounds.min.y;
            u1 = bounds.size.y;
            v0 = bounds.min.z;
            v1 = bounds.size.z;
            for (int i = 0; i < vertices.Length; i++)
            {
                UV[i] = new Vector2((vertices[i].y - u0) / u1, (vertices[i].z - v0) / v1);
            }
        }
        else if (ignoreAxis == 1)
        {
            u0 = bounds.min.x;
            u1 = bounds.size.x;
            v0 = bounds.min.z;
            v1 = bounds.size.z;
            for (int i = 0; i < vertices.Length; i++)
            {
                UV[i] = new Vector2((vertices[i].x - u0) / u1, (vertices[i].z - v0) / v1);
            }
        }
        else
        {
            u0 = bounds.min.x;
            u1 = bounds.size.x;
            v0 = bounds.min.y;
            v1 = bounds.size.y;
            for (int i = 0; i < vertices.Length; i++)
            {
                UV[i] = new Vector2((vertices[i].x - u0) / u1, (vertices[i].y - v0) / v1);
            }
        }
        mesh.uv = UV;

        // Normals follow the winding set by the reversed indices.
        mesh.RecalculateNormals();
        return mesh;
    }
}
