// Stand-in for the Unity engine: BoxCollider (a box in the local space of its Transform).
using System;

namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        [SerializeField]
        private Vector3 m_Center;
        [SerializeField]
        private Vector3 m_Size = new Vector3(1f, 1f, 1f);
        [SerializeField]
        private bool m_Fitted;

        public Vector3 center
        {
            get { Fit(); return m_Center; }
            set { Fit(); m_Center = value; }
        }

        public Vector3 size
        {
            get { Fit(); return m_Size; }
            set { Fit(); m_Size = value; }
        }

        // Like Unity, a new box takes the bounds of the mesh beside it (unit cube when there is none).
        private void Fit()
        {
            // Unity sizes a new box to the mesh when the box is added; this stub waits until
            // center or size is first read or set, so a mesh given in between is still used.
            if (m_Fitted || gameObject == null)
            {
                return;
            }
            m_Fitted = true;
            MeshFilter filter = GetComponent<MeshFilter>();
            if (filter != null && filter.sharedMesh != null)
            {
                Bounds b = filter.sharedMesh.bounds;
                m_Center = b.center;
                m_Size = b.size;
            }
        }

        internal override void WorldAabb(Pose pose, out Vector3 min, out Vector3 max)
        {
            pose.BoxAabb(center, PMath.Scale(PMath.Abs(size), 0.5f), out min, out max);
        }

        internal override bool RaycastShape(Pose pose, Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = new Vector3(0f, 0f, 0f);
            Pose inv;
            if (!pose.TryInverse(out inv))
            {
                return false;
            }
            Vector3 half = PMath.Scale(PMath.Abs(size), 0.5f);
            Vector3 c = center;
            Vector3 lo = inv.Point(origin);
            Vector3 ld = inv.Vector(dir);
            float tEnter;
            float tExit;
            int axis;
            if (!PMath.RayAabb(lo, ld, PMath.Sub(c, half), PMath.Add(c, half), out tEnter, out tExit, out axis))
            {
                return false;
            }
            if (axis < 0 || tEnter < 0f || tEnter > maxDistance)
            {
                return false;
            }
            distance = tEnter;
            float sign = PMath.Get(ld, axis) > 0f ? -1f : 1f;
            Vector3 row = new Vector3(PMath.Get(inv.x, axis), PMath.Get(inv.y, axis), PMath.Get(inv.z, axis));
            normal = PMath.Scale(PMath.Normalized(row), sign);
            return true;
        }
    }
}
