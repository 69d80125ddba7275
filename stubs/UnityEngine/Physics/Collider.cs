// Stand-in for the Unity engine: Collider, the base of the plain physics shapes.
using System;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        [SerializeField]
        private bool m_Enabled = true;
        [SerializeField]
        private bool m_IsTrigger;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        public Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(); }
        }

        // The world AABB; empty while the collider is disabled or its GameObject inactive.
        public Bounds bounds
        {
            get
            {
                Bounds b = new Bounds();
                if (!IsLive)
                {
                    return b;
                }
                Vector3 min;
                Vector3 max;
                WorldAabb(Pose.Of(transform), out min, out max);
                b.center = PMath.Scale(PMath.Add(min, max), 0.5f);
                b.size = PMath.Sub(max, min);
                return b;
            }
        }

        internal bool IsLive
        {
            get
            {
                GameObject go = gameObject;
                return m_Enabled && go != null && go.activeInHierarchy;
            }
        }

        internal abstract void WorldAabb(Pose pose, out Vector3 min, out Vector3 max);

        // Ray (world origin, unit world direction) against the exact shape; an origin inside gives no hit.
        internal abstract bool RaycastShape(Pose pose, Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal);

        // Refines an overlap with a world AABB already known to touch this collider's world AABB.
        internal virtual bool OverlapsAabb(Pose pose, Vector3 min, Vector3 max)
        {
            return true;
        }
    }
}
