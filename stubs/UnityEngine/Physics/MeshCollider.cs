// Stand-in for the Unity engine: MeshCollider (the triangles of a mesh, baked when assigned).
using System;

namespace UnityEngine
{
    /// <summary>
    /// There is no convex option here, so the mesh is always tested as its bare triangles, the way
    /// a Unity MeshCollider with convex off is tested.
    /// </summary>
    public class MeshCollider : Collider
    {
        [SerializeField]
        private Mesh m_Mesh;
        [SerializeField]
        private bool m_MeshSet;

        private Mesh bakedMesh;
        private Vector3[] verts;
        private int[] tris;
        private Vector3 localMin;
        private Vector3 localMax;

        // A bounding-volume tree over the triangles (local space): a node's left child follows it, the
        // right child is nodeRight (-1 for a leaf holding order[nodeStart .. nodeStart + nodeCount]).
        private const int LeafSize = 8;
        private Vector3[] nodeMin;
        private Vector3[] nodeMax;
        private int[] nodeRight;
        private int[] nodeStart;
        private int[] nodeCount;
        private int nodeUsed;
        private int[] order;
        private float[] keys;
        private Vector3[] triMin;
        private Vector3[] triMax;

        // Like Unity, a new MeshCollider takes the mesh of the MeshFilter beside it.
        public Mesh sharedMesh
        {
            get
            {
                // The MeshFilter's mesh is taken at the first read of this property, not at the
                // moment the collider is added as in Unity, so a MeshFilter mesh assigned between
                // those two moments is still picked up.
                if (!m_MeshSet && gameObject != null)
                {
                    m_MeshSet = true;
                    MeshFilter filter = GetComponent<MeshFilter>();
                    m_Mesh = filter != null ? filter.sharedMesh : null;
                }
                return m_Mesh;
            }
            set
            {
                m_MeshSet = true;
                m_Mesh = value;
                bakedMesh = null;
                verts = null;
            }
        }

        // The triangles are read once per assignment, as Unity cooks the mesh when it is assigned.
        private bool Bake()
        {
            Mesh mesh = sharedMesh;
            if (mesh == null)
            {
                return false;
            }
            if (verts == null || !ReferenceEquals(bakedMesh, mesh))
            {
                bakedMesh = mesh;
                verts = mesh.vertices ?? new Vector3[0];
                tris = mesh.triangles ?? new int[0];
                BuildTree();
            }
            return nodeUsed > 0;
        }

        private void BuildTree()
        {
            int count = tris.Length / 3;
            order = new int[count];
            keys = new float[count];
            triMin = new Vector3[count];
            triMax = new Vector3[count];
            for (int i = 0; i < count; i++)
            {
                Vector3 a = verts[tris[3 * i]];
                Vector3 b = verts[tris[3 * i + 1]];
                Vector3 c = verts[tris[3 * i + 2]];
                order[i] = i;
                triMin[i] = new Vector3(Math.Min(a.x, Math.Min(b.x, c.x)), Math.Min(a.y, Math.Min(b.y, c.y)), Math.Min(a.z, Math.Min(b.z, c.z)));
                triMax[i] = new Vector3(Math.Max(a.x, Math.Max(b.x, c.x)), Math.Max(a.y, Math.Max(b.y, c.y)), Math.Max(a.z, Math.Max(b.z, c.z)));
            }
            int capacity = Math.Max(1, 2 * count / LeafSize * 2 + 1);
            nodeMin = new Vector3[capacity];
            nodeMax = new Vector3[capacity];
            nodeRight = new int[capacity];
            nodeStart = new int[capacity];
            nodeCount = new int[capacity];
            nodeUsed = 0;
            if (count > 0)
            {
                Build(0, count);
                localMin = nodeMin[0];
                localMax = nodeMax[0];
            }
        }

        private int Build(int start, int count)
        {
            if (nodeUsed == nodeMin.Length)
            {
                Array.Resize(ref nodeMin, nodeUsed * 2);
                Array.Resize(ref nodeMax, nodeUsed * 2);
                Array.Resize(ref nodeRight, nodeUsed * 2);
                Array.Resize(ref nodeStart, nodeUsed * 2);
                Array.Resize(ref nodeCount, nodeUsed * 2);
            }
            int node = nodeUsed++;
            Vector3 min = triMin[order[start]];
            Vector3 max = triMax[order[start]];
            for (int i = start + 1; i < start + count; i++)
            {
                Vector3 a = triMin[order[i]];
                Vector3 b = triMax[order[i]];
                min = new Vector3(Math.Min(min.x, a.x), Math.Min(min.y, a.y), Math.Min(min.z, a.z));
                max = new Vector3(Math.Max(max.x, b.x), Math.Max(max.y, b.y), Math.Max(max.z, b.z));
            }
            nodeMin[node] = min;
            nodeMax[node] = max;
            nodeStart[node] = start;
            nodeCount[node] = count;
            nodeRight[node] = -1;
            if (count <= LeafSize)
            {
                return node;
            }
            Vector3 size = PMath.Sub(max, min);
            int axis = size.x >= size.y && size.x >= size.z ? 0 : (size.y >= size.z ? 1 : 2);
            for (int i = start; i < start + count; i++)
            {
                keys[i] = PMath.Get(triMin[order[i]], axis) + PMath.Get(triMax[order[i]], axis);
            }
            Array.Sort(keys, order, start, count);
            int half = count / 2;
            Build(start, half);
            nodeRight[node] = Build(start + half, count - half);
            return node;
        }

        internal override void WorldAabb(Pose pose, out Vector3 min, out Vector3 max)
        {
            if (!Bake())
            {
                // An empty mesh sits at the origin of the transform and is never hit.
                min = pose.t;
                max = pose.t;
                return;
            }
            pose.BoxAabb(PMath.Scale(PMath.Add(localMin, localMax), 0.5f), PMath.Scale(PMath.Sub(localMax, localMin), 0.5f), out min, out max);
        }

        // Nearest front-facing triangle along the ray in local space (back faces are not hit, as in Unity).
        internal override bool RaycastShape(Pose pose, Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = new Vector3(0f, 0f, 0f);
            Pose inv;
            if (!Bake() || !pose.TryInverse(out inv))
            {
                return false;
            }
            Vector3 lo = inv.Point(origin);
            Vector3 ld = inv.Vector(dir);
            float tEnter;
            float tExit;
            int axis;
            if (!PMath.RayAabb(lo, ld, localMin, localMax, out tEnter, out tExit, out axis) || tExit < 0f || tEnter > maxDistance)
            {
                return false;
            }
            // There is no queriesHitBackfaces switch here, so back faces are always skipped, even
            // where Unity would be set to hit them; a mirrored transform swaps which winding
            // counts as the front.
            float side = pose.Determinant < 0f ? -1f : 1f;
            float best = maxDistance;
            int bestTri = -1;
            int[] stack = new int[64];
            int top = 0;
            stack[top++] = 0;
            while (top > 0)
            {
                int node = stack[--top];
                if (!PMath.RayAabb(lo, ld, nodeMin[node], nodeMax[node], out tEnter, out tExit, out axis) || tExit < 0f || tEnter > best)
                {
                    continue;
                }
                if (nodeRight[node] >= 0)
                {
                    stack[top++] = nodeRight[node];
                    stack[top++] = node + 1;
                    continue;
                }
                for (int k = nodeStart[node]; k < nodeStart[node] + nodeCount[node]; k++)
                {
                    int i = 3 * order[k];
                    float t;
                    if (RayTriangle(lo, ld, i, side, out t) && t <= best)
                    {
                        best = t;
                        bestTri = i;
                    }
                }
            }
            if (bestTri < 0)
            {
                return false;
            }
            distance = best;
            Vector3 w0 = pose.Point(verts[tris[bestTri]]);
            Vector3 n = PMath.Cross(PMath.Sub(pose.Point(verts[tris[bestTri + 1]]), w0), PMath.Sub(pose.Point(verts[tris[bestTri + 2]]), w0));
            if (PMath.Dot(n, dir) > 0f)
            {
                n = PMath.Scale(n, -1f);
            }
            normal = PMath.Normalized(n);
            return true;
        }

        // Möller–Trumbore against the triangle starting at tris[i], front faces only.
        private bool RayTriangle(Vector3 lo, Vector3 ld, int i, float side, out float t)
        {
            t = 0f;
            Vector3 v0 = verts[tris[i]];
            Vector3 e1 = PMath.Sub(verts[tris[i + 1]], v0);
            Vector3 e2 = PMath.Sub(verts[tris[i + 2]], v0);
            Vector3 pv = PMath.Cross(ld, e2);
            float det = PMath.Dot(e1, pv);
            if (det * side <= 1e-12f)
            {
                return false;
            }
            float invDet = 1f / det;
            Vector3 tv = PMath.Sub(lo, v0);
            float u = PMath.Dot(tv, pv) * invDet;
            if (u < 0f || u > 1f)
            {
                return false;
            }
            Vector3 qv = PMath.Cross(tv, e1);
            float v = PMath.Dot(ld, qv) * invDet;
            if (v < 0f || u + v > 1f)
            {
                return false;
            }
            t = PMath.Dot(e2, qv) * invDet;
            return t >= 0f;
        }

        // Exact triangle-against-box test, the box being the world AABB seen in local space.
        internal override bool OverlapsAabb(Pose pose, Vector3 min, Vector3 max)
        {
            Pose inv;
            if (!Bake() || !pose.TryInverse(out inv))
            {
                return false;
            }
            Vector3 c = inv.Point(PMath.Scale(PMath.Add(min, max), 0.5f));
            Vector3 he = PMath.Scale(PMath.Sub(max, min), 0.5f);
            Vector3 h = new Vector3(
                Math.Abs(inv.x.x) * he.x + Math.Abs(inv.y.x) * he.y + Math.Abs(inv.z.x) * he.z,
                Math.Abs(inv.x.y) * he.x + Math.Abs(inv.y.y) * he.y + Math.Abs(inv.z.y) * he.z,
                Math.Abs(inv.x.z) * he.x + Math.Abs(inv.y.z) * he.y + Math.Abs(inv.z.z) * he.z);
            Vector3 bmin = PMath.Sub(c, h);
            Vector3 bmax = PMath.Add(c, h);
            if (!PMath.AabbOverlap(bmin, bmax, localMin, localMax))
            {
                return false;
            }
            int[] stack = new int[64];
            int top = 0;
            stack[top++] = 0;
            while (top > 0)
            {
                int node = stack[--top];
                if (!PMath.AabbOverlap(bmin, bmax, nodeMin[node], nodeMax[node]))
                {
                    continue;
                }
                if (nodeRight[node] >= 0)
                {
                    stack[top++] = nodeRight[node];
                    stack[top++] = node + 1;
                    continue;
                }
                for (int k = nodeStart[node]; k < nodeStart[node] + nodeCount[node]; k++)
                {
                    int t = order[k];
                    if (PMath.AabbOverlap(bmin, bmax, triMin[t], triMax[t])
                        && PMath.TriangleBox(verts[tris[3 * t]], verts[tris[3 * t + 1]], verts[tris[3 * t + 2]], c, h))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
