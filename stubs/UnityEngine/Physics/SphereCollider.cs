// Stand-in for the Unity engine: SphereCollider (a sphere scaled by the largest axis of its Transform).
using System;

namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        [SerializeField]
        private Vector3 m_Center;
        [SerializeField]
        private float m_Radius = 0.5f;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        private void World(Pose pose, out Vector3 c, out float r)
        {
            c = pose.Point(m_Center);
            r = Math.Abs(m_Radius) * Math.Max(PMath.Length(pose.x), Math.Max(PMath.Length(pose.y), PMath.Length(pose.z)));
        }

        internal override void WorldAabb(Pose pose, out Vector3 min, out Vector3 max)
        {
            Vector3 c;
            float r;
            World(pose, out c, out r);
            min = new Vector3(c.x - r, c.y - r, c.z - r);
            max = new Vector3(c.x + r, c.y + r, c.z + r);
        }

        internal override bool RaycastShape(Pose pose, Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            normal = new Vector3(0f, 0f, 0f);
            Vector3 c;
            float r;
            World(pose, out c, out r);
            if (!PMath.RaySphere(origin, dir, c, r, out distance) || distance > maxDistance)
            {
                return false;
            }
            normal = PMath.Normalized(PMath.Sub(PMath.Add(origin, PMath.Scale(dir, distance)), c));
            return true;
        }
    }
}
