// Stand-in for the Unity engine's Mesh (vertex data, CombineMeshes, bounds), MeshFilter and CombineInstance.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public struct CombineInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    public sealed class Mesh : Object
    {
        private const int MaxVertices16 = 65535;

        [SerializeField] private Vector3[] m_Vertices = new Vector3[0];
        [SerializeField] private Vector3[] m_Normals = new Vector3[0];
        [SerializeField] private Vector2[] m_Uv = new Vector2[0];
        [SerializeField] private int[] m_Triangles = new int[0];
        [SerializeField] private IndexFormat m_IndexFormat = IndexFormat.UInt16;
        [SerializeField] private Bounds m_Bounds;

        public IndexFormat indexFormat
        {
            get { return m_IndexFormat; }
            set { m_IndexFormat = value; }
        }

        public int vertexCount
        {
            get { return m_Vertices.Length; }
        }

        // Getters hand back copies, as the engine does.
        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set
            {
                if (value != null && value.Length > MaxVertices16 && m_IndexFormat == IndexFormat.UInt16)
                {
                    Debug.LogError("Mesh.vertices is too large. A mesh may not have more than 65535 vertices with 16-bit indices.");
                    return;
                }
                m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                RecalculateBounds();
            }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])m_Normals.Clone(); }
            set { m_Normals = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])m_Uv.Clone(); }
            set { m_Uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        public int[] triangles
        {
            get { return (int[])m_Triangles.Clone(); }
            // The array is stored without checking that each index refers to an existing vertex;
            // Unity rejects such an array with an out-of-bounds error.
            set { m_Triangles = value == null ? new int[0] : (int[])value.Clone(); }
        }

        public Bounds bounds
        {
            get { return m_Bounds; }
            set { m_Bounds = value; }
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                m_Bounds = default;
                return;
            }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices)
            {
                b.Encapsulate(v);
            }
            m_Bounds = b;
        }

        // Appends each instance's vertices (moved by its matrix) and offset triangles into this mesh.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            // mergeSubMeshes and every subMeshIndex are ignored, so all triangles go into one
            // list. Unity keeps one submesh per instance when mergeSubMeshes is false.
            List<Vector3> verts = new List<Vector3>();
            List<Vector3> norms = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<int> tris = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                if (ci.mesh == null)
                {
                    Debug.LogWarning("Combine mesh instance is null.");
                    continue;
                }
                int offset = verts.Count;
                Matrix4x4 m = useMatrices ? ci.transform : Matrix4x4.identity;
                foreach (Vector3 v in ci.mesh.m_Vertices)
                {
                    verts.Add(m.MultiplyPoint3x4(v));
                }
                foreach (Vector3 n in ci.mesh.m_Normals)
                {
                    norms.Add(m.MultiplyVector(n).normalized);
                }
                uvs.AddRange(ci.mesh.m_Uv);
                foreach (int t in ci.mesh.m_Triangles)
                {
                    tris.Add(t + offset);
                }
            }
            if (verts.Count > MaxVertices16 && m_IndexFormat == IndexFormat.UInt16)
            {
                Debug.LogError("Mesh.CombineMeshes: " + verts.Count + " vertices do not fit 16-bit indices; set indexFormat to UInt32.");
                return;
            }
            m_Vertices = verts.ToArray();
            m_Normals = norms.Count == verts.Count ? norms.ToArray() : new Vector3[0];
            m_Uv = uvs.Count == verts.Count ? uvs.ToArray() : new Vector2[0];
            m_Triangles = tris.ToArray();
            RecalculateBounds();
        }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;
        private Mesh ownInstance;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }

        // Like `Renderer.material`: the first access gives this filter its own copy of the shared mesh.
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null)
                {
                    m_Mesh = ownInstance = new Mesh();
                }
                else if (!ReferenceEquals(m_Mesh, ownInstance))
                {
                    Mesh copy = new Mesh { name = m_Mesh.name + " Instance", indexFormat = m_Mesh.indexFormat };
                    // The copy is built by combining one mesh with the identity matrix, so it
                    // holds only vertices, normals, uvs and triangles. Normals or uvs whose count
                    // differs from the vertex count are dropped. Unity's instance copies all of
                    // the mesh data.
                    copy.CombineMeshes(new[] { new CombineInstance { mesh = m_Mesh, transform = Matrix4x4.identity } }, true, false);
                    m_Mesh = ownInstance = copy;
                }
                return m_Mesh;
            }
            set { m_Mesh = ownInstance = value; }
        }
    }
}
