/*
 * Builds a flat grid mesh on the XZ plane, centred on the local origin, and writes it into a
 * passed-in Mesh or a new one named "ProceduralPlane". Two independent builders, CreateMesh2 and
 * CreateMesh, lay out vertices, UVs and triangle indices in the same row-major order but with
 * different sizing, orientation and UV direction. Awake and UpdateMesh have empty bodies, and
 * neither builder reads resolution or scale.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class ProceduralPlane : MonoBehaviour 
{
    // Parameters
    public Vector2 resolution   = new Vector2(20, 20);
    public float scale          = 1;

    private void Awake()
    {
    }

    private void UpdateMesh()
    {
    }

    /// <summary>
    /// size gives the cell count per axis and width and length the world extent, so for size (3,2),
    /// width 6 and length 4 there are 3x2 cells, 4x3 = 12 vertices and 36 indices, spaced 2 units
    /// apart.
    /// </summary>
    private Mesh CreateMesh2(Mesh mesh, Vector2 size, float width, float length)
    {
        // Ref: http://wiki.unity3d.com/index.php?title=ProceduralPrimitives#C.23_-_Plane

        if (mesh == null)
        {
            mesh = new Mesh();
            mesh.name = "ProceduralPlane";
        }

        Vector2 offset      = Vector2.zero;
        const bool twoSided = false;
        // Max is applied before the int cast, so fractional sizes truncate: 2.7 becomes 2, and
        // anything below 2 becomes 2.
        int xSize       = (int)Mathf.Max(2, size.x);
        int zSize       = (int)Mathf.Max(2, size.y);

        int numFaces      = xSize * zSize;
        int numTris       = numFaces * 6;
        // Each row holds one more vertex than it has cells.
        int numVertices   = ((xSize + 1) * (zSize + 1));

        if (twoSided)
        {
            // When twoSided is set, the index array is doubled to hold a reversed copy of every
            // triangle.
            numTris += numTris; // double the triangles
        }

        Vector3[] vertices = new Vector3[numVertices];
        Vector2[] uv = new Vector2[numVertices];
        int[] triangles = new int[numTris];
        Vector4[] tangents = new Vector4[numVertices];
        Vector4 tan = new Vector4(1.0f, 0.0f, 0.0f, -1.0f);

        int index = 0;

        float uvFactorX = 1.0f / xSize;
        float uvFactorY = 1.0f / zSize;

        float scaleX = width / xSize;
        float scaleY = length / zSize;
        for (float z = 0.0f; z < zSize + 1; z++)
        {
            for (float x = 0.0f; x < xSize + 1; x++)
            {
                // For width 6 and xSize 3, x = 0..3 gives positions -3, -1, 1 and 3.
                vertices[index] = new Vector3(x * scaleX - width / 2 - offset.x, 0.0f, z * scaleY - length / 2 - offset.y);
                tangents[index] = tan;
                uv[index++] = new Vector2((x * uvFactorX), (z * uvFactorY));
            }
        }

        index = 0;

        for (int z = 0; z < zSize; z++)
        {
            for (int x = 0; x < xSize; x++)
            {
                // A cell at (x,z) has its corners at z*(xSize+1)+x and the next vertex, plus the
                // same two in row z+1.
                triangles[index] = (z * (xSize + 1)) + x;
                triangles[index + 1] = ((z + 1) * (xSize + 1)) + x;
                triangles[index + 2] = (z * (xSize + 1)) + x + 1;

                triangles[index + 3] = ((z + 1) * (xSize + 1)) + x;
                triangles[index + 4] = ((z + 1) * (xSize + 1)) + x + 1;
                triangles[index + 5] = (z * (xSize + 1)) + x + 1;
                index += 6;
            }

            if (twoSided)
            {
                // Same tri's but the other way so we can see them from underneath.
                for (int x = 0; x < xSize; x++)
                {
                    triangles[index] = (z * (xSize + 1)) + x;
                    triangles[index + 1] = (z * (xSize + 1)) + x + 1;
                    triangles[index + 2] = ((z + 1) * (xSize + 1)) + x;
                    triangles[index + 3] = ((z + 1) * (xSize + 1)) + x;
                    triangles[index + 4] = (z * (xSize + 1)) + x + 1;
                    triangles[index + 5] = ((z + 1) * (xSize + 1)) + x + 1;
                    index += 6;
                }
            }

        }
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        mesh.tangents = tangents;
        // No normals are assigned, so RecalculateNormals derives them from the triangle winding.
        mesh.RecalculateNormals();
        return mesh;
    }




    /// <summary>
    /// wlen and hlen are vertex counts per side (size+1, at least 3), so the grid always has at
    /// least 2x2 cells.
    /// </summary>
    private Mesh CreateMesh(Mesh mesh, Vector2 size, float width, float length)
    {
        if (mesh == null)
        {
            mesh = new Mesh();
            mesh.name = "ProceduralPlane";
        }

        // Dimensions
        int wlen = Mathf.Max(3, (int)size.x + 1);
        int hlen = Mathf.Max(3, (int)size.y + 1);

        // Calculate plane size
        Vector3[] pos = new Vector3[wlen * hlen];

        // Create cartesian y-direction
        int h, w;
        float y, x;
        for (h = 0; h < hlen; h++)
        {
            // y here is the world z coordinate; row h = 0 lies at +length/2 and the last row at
            // -length/2.
            y = (0.5f - (float)h / (hlen - 1)) * length;
            for (w = 0; w < wlen; w++)
            {
                // x falls as w rises: for wlen 3 and width 4, w = 0, 1, 2 gives x = 2, 0, -2.
                x = (0.5f - (float)w / (wlen - 1)) * width;
                pos[w + h * wlen] = new Vector3(x, 0, y);
            }
        }

        Vector3[] normales = new Vector3[pos.Length];
        for (int n = 0; n < normales.Length; n++)
            normales[n] = Vector3.up;

        Vector2[] uvs = new Vector2[pos.Length];
        int v, u;
        for (v = 0; v < hlen; v++)
        {
            for (u = 0; u < wlen; u++)
            {
                // U rises with w while x falls, so U runs in the opposite direction to world X.
                uvs[u + v * wlen] = new Vector2((float)u / (wlen - 1), (float)v / (hlen - 1));
            }
        }

        int nbFaces = (wlen - 1) * (hlen - 1);
        int[] triangles = new int[(nbFaces * 6)];
        int t = 0;
        for (int face = 0; face < nbFaces; face++)
        {
            // Retrieve lower left corner from face ind
            int i = face % (wlen - 1) + (face / (wlen - 1) * wlen);

            // Each cell becomes the triangles (i+wlen+1, i+1, i) and (i+wlen, i+wlen+1, i).
            triangles[t++] = i + wlen + 1;
            triangles[t++] = i + 1;
            triangles[t++] = i;

            triangles[t++] = i + wlen;
            triangles[t++] = i + wlen + 1;
            triangles[t++] = i;
        }

        mesh.vertices = pos;
        mesh.normals = normales;
        mesh.uv = uvs;
        mesh.triangles = triangles;
        // These recalculated normals replace the Vector3.up values assigned above.
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        return mesh;
    }
}
