// Stand-in for the community MeshSerializer script (a binary mesh reader): a small layout of its own, little-endian:
// int32 vertex count, int32 triangle index count, then per vertex x,y,z (float32), per vertex u,v (float32), then the
// triangle indices (int32). The data ships empty mesh files (art is a blank placeholder): they give an empty mesh.
using System.IO;
using UnityEngine;

public static class MeshSerializer
{
    public static Mesh ReadMesh(byte[] bytes, bool markNoLongerReadable)
    {
        Mesh mesh = new Mesh();
        if (bytes == null || bytes.Length < 8) return mesh;
        using (BinaryReader r = new BinaryReader(new MemoryStream(bytes)))
        {
            int vertexCount = r.ReadInt32(), indexCount = r.ReadInt32();
            Vector3[] vertices = new Vector3[vertexCount];
            Vector2[] uv = new Vector2[vertexCount];
            int[] triangles = new int[indexCount];
            for (int i = 0; i < vertexCount; i++) vertices[i] = new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
            for (int i = 0; i < vertexCount; i++) uv[i] = new Vector2(r.ReadSingle(), r.ReadSingle());
            for (int i = 0; i < indexCount; i++) triangles[i] = r.ReadInt32();
            mesh.vertices = vertices; mesh.uv = uv; mesh.triangles = triangles;
            mesh.RecalculateBounds();
        }
        return mesh;
    }
}
