// Stand-in for the Unity engine: Mesh and MeshFilter (real vertex and triangle data, no GPU).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        [SerializeField]
        private Vector3[] m_Vertices = new Vector3[0];

        [SerializeField]
        private Vector3[] m_Normals = new Vector3[0];

        [SerializeField]
        private Vector2[] m_UV = new Vector2[0];

        [SerializeField]
        private int[][] m_SubMeshes = { new int[0] };

        [SerializeField]
        private Bounds m_Bounds;

        public int vertexCount
        {
            get { return m_Vertices.Length; }
        }

        // Like Unity, the getters hand out copies and the setters copy in; triangles stay while
        // they still fit the new vertex count.
        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set
            {
                // This stub accepts any vertex count, unlike Unity, whose default 16-bit index
                // format limits a mesh to 65535 vertices unless indexFormat is changed.
                m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                foreach (int[] tris in m_SubMeshes)
                {
                    if (!IndicesFit(tris))
                    {
                        int count = m_SubMeshes.Length;
                        m_SubMeshes = new int[0][];
                        subMeshCount = count;
                        break;
                    }
                }
                RecalculateBounds();
            }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])m_Normals.Clone(); }
            set
            {
                if (FitsVertices(value, "normals"))
                {
                    m_Normals = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                }
            }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])m_UV.Clone(); }
            set
            {
                if (FitsVertices(value, "uv"))
                {
                    m_UV = value == null ? new Vector2[0] : (Vector2[])value.Clone();
                }
            }
        }

        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                foreach (int[] tris in m_SubMeshes)
                {
                    all.AddRange(tris);
                }
                return all.ToArray();
            }
            set
            {
                subMeshCount = 1;
                SetTriangles(value, 0);
            }
        }

        public int subMeshCount
        {
            get { return m_SubMeshes.Length; }
            set
            {
                int[][] resized = new int[System.Math.Max(value, 0)][];
                for (int i = 0; i < resized.Length; i++)
                {
                    resized[i] = i < m_SubMeshes.Length ? m_SubMeshes[i] : new int[0];
                }
                m_SubMeshes = resized;
            }
        }

        public Bounds bounds
        {
            get { return m_Bounds; }
            set { m_Bounds = value; }
        }

        public void SetVertices(List<Vector3> inVertices)
        {
            vertices = inVertices == null ? null : inVertices.ToArray();
        }

        public void SetTriangles(List<int> inTriangles, int submesh)
        {
            SetTriangles(inTriangles == null ? null : inTriangles.ToArray(), submesh);
        }

        public void SetTriangles(int[] inTriangles, int submesh)
        {
            if (submesh < 0 || submesh >= m_SubMeshes.Length)
            {
                Debug.LogError("Failed setting triangles. Submesh index is out of bounds.");
                return;
            }
            int[] tris = inTriangles == null ? new int[0] : (int[])inTriangles.Clone();
            if (tris.Length % 3 != 0 || !IndicesFit(tris))
            {
                Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                return;
            }
            int[][] subMeshes = (int[][])m_SubMeshes.Clone();
            subMeshes[submesh] = tris;
            m_SubMeshes = subMeshes;
            RecalculateBounds();
        }

        public int[] GetTriangles(int submesh)
        {
            // An out-of-range submesh throws IndexOutOfRangeException here, unlike Unity, which
            // logs an error and returns an empty array.
            return (int[])m_SubMeshes[submesh].Clone();
        }

        // Each vertex gets the normalised sum of the (area-weighted) normals of the faces using it;
        // faces are clockwise seen from the front, as in Unity.
        public void RecalculateNormals()
        {
            Vector3[] sums = new Vector3[m_Vertices.Length];
            foreach (int[] tris in m_SubMeshes)
            {
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    Vector3 a = m_Vertices[tris[i]];
                    Vector3 face = Vector3.Cross(m_Vertices[tris[i + 1]] - a, m_Vertices[tris[i + 2]] - a);
                    sums[tris[i]] += face;
                    sums[tris[i + 1]] += face;
                    sums[tris[i + 2]] += face;
                }
            }
            for (int i = 0; i < sums.Length; i++)
            {
                sums[i] = sums[i].normalized;
            }
            m_Normals = sums;
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices)
            {
                b.Encapsulate(v);
            }
            m_Bounds = b;
        }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_UV = new Vector2[0];
            m_SubMeshes = new int[][] { new int[0] };
            m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
        }

        private bool IndicesFit(int[] tris)
        {
            foreach (int index in tris)
            {
                if (index < 0 || index >= m_Vertices.Length)
                {
                    return false;
                }
            }
            return true;
        }

        private bool FitsVertices(System.Array value, string what)
        {
            if (value != null && value.Length != 0 && value.Length != m_Vertices.Length)
            {
                Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                return false;
            }
            return true;
        }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField]
        private Mesh m_Mesh;

        // Unity hands out a per-filter copy from .mesh; nothing in the game edits a mesh after
        // assigning it, so both properties share the one reference.
        public Mesh mesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }
    }
}
