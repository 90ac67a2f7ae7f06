/*
 * Makes a mesh render from both sides. It appends a mirrored copy of every vertex with flipped
 * normals, then adds a copy of every triangle with reversed winding that points at those copies.
 */
using UnityEngine;


public class Normals : MonoBehaviour {
    void Start () {
        // The mesh must carry UVs and normals for every vertex, since both arrays are read with
        // the vertex loop counter.
        Mesh m = GetComponent<MeshFilter>().mesh;
        Vector3[] oldVerts = m.vertices;
        Vector2[] oldUvs = m.uv;
        Vector3[] oldNormals = m.normals;
        int verticesLength = oldVerts.Length;
        Vector3[] vertices = new Vector3[verticesLength * 2];
        Vector2[] uvs = new Vector2[verticesLength * 2];
        Vector3[] normals = new Vector3[verticesLength * 2];
        for (var j = 0; j < verticesLength; j++)
        {
            // duplicate vertices and uvs:
            vertices[j] = vertices[j + verticesLength] = oldVerts[j];
            uvs[j] = uvs[j + verticesLength] = oldUvs[j];
            // copy the original normals...
            normals[j] = oldNormals[j];
            // and revert the new ones
            normals[j + verticesLength] = -oldNormals[j];
        }
        // Triangles
        int[] triangles = m.triangles;
        int trianglesLength = triangles.Length;
        int[] newTriangles = new int[trianglesLength * 2]; // double the triangles
        for (int i = 0; i < trianglesLength; i += 3)
        {
            // copy the original triangle
            newTriangles[i] = triangles[i];
            newTriangles[i + 1] = triangles[i + 1];
            newTriangles[i + 2] = triangles[i + 2];
            // save the new reversed triangle
            int j = i + trianglesLength;
            // Swapping the second and third indices reverses the winding so the copy faces the
            // other way: with 4 vertices, triangle (0,1,2) gains a twin (4,6,5).
            newTriangles[j] = triangles[i] + verticesLength;
            newTriangles[j + 2] = triangles[i + 1] + verticesLength;
            newTriangles[j + 1] = triangles[i + 2] + verticesLength;
        }
        m.vertices = vertices;
        m.uv = uvs;
        m.normals = normals;
        // Setting the triangles after the doubled vertex array means every new index, up to twice
        // the old vertex count, already points at a vertex that exists.
        m.triangles = newTriangles; // assign triangles last!
    }
}
