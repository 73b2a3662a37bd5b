/*
 * On wake, deepens a riverbed mesh to targetHeight by moving down every vertex that lies exactly
 * on the bottom of its bounds.
 */
using UnityEngine;
using System.Collections.Generic;

public class RiverbedStretch : MonoBehaviour {
    public float targetHeight = 1f;

    private void Awake()
    {
        var meshFilter = GetComponent<MeshFilter>();
        Bounds bounds = meshFilter.sharedMesh.bounds;
        if (bounds.size.y < targetHeight)
        {
            // A mesh 0.6 tall with a target of 1 gives dy 0.4, so each bottom vertex drops by 0.4.
            float dy = targetHeight - bounds.size.y;
            // This edits the shared mesh, so every object that uses it changes too.
            Mesh mesh = meshFilter.sharedMesh;
            List<Vector3> vertices = new List<Vector3>(mesh.vertexCount);
            mesh.GetVertices(vertices);
            float min = bounds.min.y;
            for (int i = 0; i < vertices.Count; i++)
            {
                Vector3 v = vertices[i];
                // Exact float equality is used, so only vertices at exactly the minimum height
                // move.
                if (v.y == min)
                {
                    v.y -= dy;
                    vertices[i] = v;
                }
            }
            mesh.SetVertices(vertices);
            mesh.RecalculateBounds();
        }
    }
}
