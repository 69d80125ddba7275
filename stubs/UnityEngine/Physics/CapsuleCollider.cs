// Stand-in for the Unity engine: CapsuleCollider (a sphere swept along a segment of one local axis).
using System;

namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        [SerializeField]
        private Vector3 m_Center;
        [SerializeField]
        private float m_Radius = 0.5f;
        [SerializeField]
        private float m_Height = 2f;
        [SerializeField]
        private int m_Direction = 1;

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

        public float height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }

        public int direction
        {
            get { return m_Direction; }
            set { m_Direction = value; }
        }

        private void World(Pose pose, out Vector3 p, out Vector3 q, out float r)
        {
            Vector3 a = m_Direction == 0 ? pose.x : (m_Direction == 2 ? pose.z : pose.y);
            Vector3 s1 = m_Direction == 0 ? pose.y : pose.x;
            Vector3 s2 = m_Direction == 2 ? pose.y : pose.z;
            r = Math.Abs(m_Radius) * Math.Max(PMath.Length(s1), PMath.Length(s2));
            float half = Math.Max(Math.Abs(m_Height) * PMath.Length(a) * 0.5f - r, 0f);
            Vector3 c = pose.Point(m_Center);
            Vector3 off = PMath.Scale(PMath.Normalized(a), half);
            p = PMath.Sub(c, off);
            q = PMath.Add(c, off);
        }

        internal override void WorldAabb(Pose pose, out Vector3 min, out Vector3 max)
        {
            Vector3 p;
            Vector3 q;
            float r;
            World(pose, out p, out q, out r);
            min = new Vector3(Math.Min(p.x, q.x) - r, Math.Min(p.y, q.y) - r, Math.Min(p.z, q.z) - r);
            max = new Vector3(Math.Max(p.x, q.x) + r, Math.Max(p.y, q.y) + r, Math.Max(p.z, q.z) + r);
        }

        internal override bool RaycastShape(Pose pose, Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = new Vector3(0f, 0f, 0f);
            Vector3 p;
            Vector3 q;
            float r;
            World(pose, out p, out q, out r);
            Vector3 axis = PMath.Sub(q, p);
            float len = PMath.Length(axis);
            Vector3 ad = len > 1e-12f ? PMath.Scale(axis, 1f / len) : new Vector3(0f, 1f, 0f);
            Vector3 m = PMath.Sub(origin, p);
            float so = Math.Max(0f, Math.Min(len, PMath.Dot(m, ad)));
            if (PMath.Length(PMath.Sub(m, PMath.Scale(ad, so))) <= r)
            {
                return false;
            }
            float best = float.PositiveInfinity;
            Vector3 bestCenter = p;
            Vector3 dp = PMath.Sub(dir, PMath.Scale(ad, PMath.Dot(dir, ad)));
            Vector3 mp = PMath.Sub(m, PMath.Scale(ad, PMath.Dot(m, ad)));
            float qa = PMath.Dot(dp, dp);
            if (qa > 1e-12f)
            {
                float qb = PMath.Dot(mp, dp);
                float qc = PMath.Dot(mp, mp) - r * r;
                float disc = qb * qb - qa * qc;
                if (disc >= 0f)
                {
                    float t = (-qb - (float)Math.Sqrt(disc)) / qa;
                    float s = PMath.Dot(PMath.Add(m, PMath.Scale(dir, t)), ad);
                    if (t >= 0f && s >= 0f && s <= len)
                    {
                        best = t;
                        bestCenter = PMath.Add(p, PMath.Scale(ad, s));
                    }
                }
            }
            float ts;
            if (PMath.RaySphere(origin, dir, p, r, out ts) && ts < best)
            {
                best = ts;
                bestCenter = p;
            }
            if (PMath.RaySphere(origin, dir, q, r, out ts) && ts < best)
            {
                best = ts;
                bestCenter = q;
            }
            if (best > maxDistance)
            {
                return false;
            }
            distance = best;
            normal = PMath.Normalized(PMath.Sub(PMath.Add(origin, PMath.Scale(dir, best)), bestCenter));
            return true;
        }
    }
}
