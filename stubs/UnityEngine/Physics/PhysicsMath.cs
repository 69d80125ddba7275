// Stand-in for the Unity engine: vector helpers and affine poses used by the plain physics.
using System;

namespace UnityEngine
{
    // world = t + x * local.x + y * local.y + z * local.z (an affine map read from a Transform)
    internal struct Pose
    {
        /// <summary>
        /// Unlike Unity's public Pose, which is a position and a rotation, this internal struct
        /// holds a full affine map read from TransformPoint, so it carries scale and shear as well.
        /// </summary>
        public Vector3 t;
        public Vector3 x;
        public Vector3 y;
        public Vector3 z;

        public static Pose Of(Transform tr)
        {
            Pose p;
            p.t = tr.TransformPoint(new Vector3(0f, 0f, 0f));
            p.x = PMath.Sub(tr.TransformPoint(new Vector3(1f, 0f, 0f)), p.t);
            p.y = PMath.Sub(tr.TransformPoint(new Vector3(0f, 1f, 0f)), p.t);
            p.z = PMath.Sub(tr.TransformPoint(new Vector3(0f, 0f, 1f)), p.t);
            return p;
        }

        public float Determinant
        {
            get { return PMath.Dot(x, PMath.Cross(y, z)); }
        }

        public Vector3 Point(Vector3 v)
        {
            return new Vector3(
                t.x + x.x * v.x + y.x * v.y + z.x * v.z,
                t.y + x.y * v.x + y.y * v.y + z.y * v.z,
                t.z + x.z * v.x + y.z * v.y + z.z * v.z);
        }

        public Vector3 Vector(Vector3 v)
        {
            return new Vector3(
                x.x * v.x + y.x * v.y + z.x * v.z,
                x.y * v.x + y.y * v.y + z.y * v.z,
                x.z * v.x + y.z * v.y + z.z * v.z);
        }

        // The inverse map; false when the transform squashes space flat (a zero scale).
        public bool TryInverse(out Pose inv)
        {
            inv = default(Pose);
            float det = Determinant;
            if (Math.Abs(det) < 1e-12f)
            {
                return false;
            }
            Vector3 r0 = PMath.Scale(PMath.Cross(y, z), 1f / det);
            Vector3 r1 = PMath.Scale(PMath.Cross(z, x), 1f / det);
            Vector3 r2 = PMath.Scale(PMath.Cross(x, y), 1f / det);
            inv.x = new Vector3(r0.x, r1.x, r2.x);
            inv.y = new Vector3(r0.y, r1.y, r2.y);
            inv.z = new Vector3(r0.z, r1.z, r2.z);
            Vector3 it = inv.Vector(t);
            inv.t = new Vector3(-it.x, -it.y, -it.z);
            return true;
        }

        // World AABB of a local box given by its center and half extents.
        public void BoxAabb(Vector3 center, Vector3 half, out Vector3 min, out Vector3 max)
        {
            Vector3 c = Point(center);
            Vector3 e = new Vector3(
                Math.Abs(x.x) * half.x + Math.Abs(y.x) * half.y + Math.Abs(z.x) * half.z,
                Math.Abs(x.y) * half.x + Math.Abs(y.y) * half.y + Math.Abs(z.y) * half.z,
                Math.Abs(x.z) * half.x + Math.Abs(y.z) * half.y + Math.Abs(z.z) * half.z);
            min = PMath.Sub(c, e);
            max = PMath.Add(c, e);
        }
    }

    internal static class PMath
    {
        public static Vector3 Add(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 Sub(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 Scale(Vector3 a, float s)
        {
            return new Vector3(a.x * s, a.y * s, a.z * s);
        }

        public static float Dot(Vector3 a, Vector3 b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }

        public static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        public static float Length(Vector3 a)
        {
            return (float)Math.Sqrt(Dot(a, a));
        }

        public static Vector3 Normalized(Vector3 a)
        {
            // Only vectors shorter than 1e-20 become zero, a limit far below Unity's own Vector3
            // normalize cutoff of 1e-5, so a very short ray direction still gives a usable
            // direction here.
            float l = Length(a);
            return l > 1e-20f ? Scale(a, 1f / l) : new Vector3(0f, 0f, 0f);
        }

        public static float Get(Vector3 a, int axis)
        {
            return axis == 0 ? a.x : (axis == 1 ? a.y : a.z);
        }

        public static Vector3 Abs(Vector3 a)
        {
            return new Vector3(Math.Abs(a.x), Math.Abs(a.y), Math.Abs(a.z));
        }

        public static bool AabbOverlap(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax)
        {
            return amin.x <= bmax.x && amax.x >= bmin.x
                && amin.y <= bmax.y && amax.y >= bmin.y
                && amin.z <= bmax.z && amax.z >= bmin.z;
        }

        // Slab test of a ray against an axis-aligned box; tEnter/tExit along the ray parameter.
        public static bool RayAabb(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float tEnter, out float tExit, out int enterAxis)
        {
            tEnter = float.NegativeInfinity;
            tExit = float.PositiveInfinity;
            enterAxis = -1;
            for (int i = 0; i < 3; i++)
            {
                float oi = Get(o, i);
                float di = Get(d, i);
                float lo = Get(min, i);
                float hi = Get(max, i);
                if (Math.Abs(di) < 1e-12f)
                {
                    if (oi < lo || oi > hi)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - oi) / di;
                float t2 = (hi - oi) / di;
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                }
                if (t1 > tEnter)
                {
                    tEnter = t1;
                    enterAxis = i;
                }
                if (t2 < tExit)
                {
                    tExit = t2;
                }
                if (tEnter > tExit)
                {
                    return false;
                }
            }
            return true;
        }

        // Ray against a sphere: the first entry at t >= 0; an origin inside gives no hit.
        public static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t)
        {
            t = 0f;
            Vector3 m = Sub(o, c);
            float cc = Dot(m, m) - r * r;
            if (cc <= 0f)
            {
                return false;
            }
            float a = Dot(d, d);
            float b = Dot(m, d);
            float disc = b * b - a * cc;
            if (b > 0f || disc < 0f)
            {
                return false;
            }
            t = (-b - (float)Math.Sqrt(disc)) / a;
            return t >= 0f;
        }

        // Separating-axis test of a triangle against a box (center c, half extents e).
        public static bool TriangleBox(Vector3 a, Vector3 b, Vector3 cc, Vector3 c, Vector3 e)
        {
            Vector3 v0 = Sub(a, c);
            Vector3 v1 = Sub(b, c);
            Vector3 v2 = Sub(cc, c);
            for (int i = 0; i < 3; i++)
            {
                float p0 = Get(v0, i);
                float p1 = Get(v1, i);
                float p2 = Get(v2, i);
                float h = Get(e, i);
                if (Math.Min(p0, Math.Min(p1, p2)) > h || Math.Max(p0, Math.Max(p1, p2)) < -h)
                {
                    return false;
                }
            }
            Vector3 f0 = Sub(v1, v0);
            Vector3 f1 = Sub(v2, v1);
            Vector3 f2 = Sub(v0, v2);
            if (Separated(Cross(f0, f1), v0, v1, v2, e))
            {
                return false;
            }
            for (int i = 0; i < 3; i++)
            {
                Vector3 u = i == 0 ? new Vector3(1f, 0f, 0f) : (i == 1 ? new Vector3(0f, 1f, 0f) : new Vector3(0f, 0f, 1f));
                if (Separated(Cross(u, f0), v0, v1, v2, e) || Separated(Cross(u, f1), v0, v1, v2, e) || Separated(Cross(u, f2), v0, v1, v2, e))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool Separated(Vector3 axis, Vector3 v0, Vector3 v1, Vector3 v2, Vector3 e)
        {
            if (Dot(axis, axis) < 1e-12f)
            {
                return false;
            }
            float p0 = Dot(v0, axis);
            float p1 = Dot(v1, axis);
            float p2 = Dot(v2, axis);
            float r = e.x * Math.Abs(axis.x) + e.y * Math.Abs(axis.y) + e.z * Math.Abs(axis.z);
            return Math.Min(p0, Math.Min(p1, p2)) > r || Math.Max(p0, Math.Max(p1, p2)) < -r;
        }
    }
}
