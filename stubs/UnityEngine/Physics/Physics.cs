// Stand-in for the Unity engine: Physics (raycasts against plain colliders, rigidbody steps, contact messages).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        private const float ContactOffset = 0.01f;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hit;
            return Cast(origin, direction, maxDistance, layerMask, queryTriggerInteraction, out hit);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, direction, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 d = PMath.Sub(end, start);
            return Cast(start, d, PMath.Length(d), layerMask, queryTriggerInteraction, out hitInfo);
        }

        // The nearest hit among enabled colliders of active objects on the mask; triggers count
        // unless the query ignores them (Unity's queriesHitTriggers defaults to true).
        private static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction q, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            Vector3 dir = PMath.Normalized(direction);
            if (PMath.Dot(dir, dir) == 0f || !(maxDistance >= 0f))
            {
                return false;
            }
            float best = maxDistance;
            Collider bestCollider = null;
            Vector3 bestNormal = new Vector3(0f, 0f, 0f);
            foreach (Collider c in Object.AllLive<Collider>())
            {
                // UseGlobal counts triggers exactly like Collide, because there is no
                // queriesHitTriggers setting here that could turn them off as Unity's can.
                if (!c.IsLive || (c.isTrigger && q == QueryTriggerInteraction.Ignore)
                    || (layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                Pose pose = Pose.Of(c.transform);
                Vector3 min;
                Vector3 max;
                c.WorldAabb(pose, out min, out max);
                float tEnter;
                float tExit;
                int axis;
                if (!PMath.RayAabb(origin, dir, min, max, out tEnter, out tExit, out axis) || tExit < 0f || tEnter > best)
                {
                    continue;
                }
                float t;
                Vector3 n;
                if (c.RaycastShape(pose, origin, dir, best, out t, out n) && (bestCollider == null || t < best))
                {
                    best = t;
                    bestCollider = c;
                    bestNormal = n;
                }
            }
            if (bestCollider == null)
            {
                return false;
            }
            hitInfo = new RaycastHit(PMath.Add(origin, PMath.Scale(dir, best)), bestNormal, best, bestCollider);
            return true;
        }

        private struct Entry
        {
            public Collider collider;
            public Rigidbody body;
            public Pose pose;
            public Vector3 min;
            public Vector3 max;
        }

        private struct Pair : IEquatable<Pair>
        {
            public Collider a;
            public Collider b;

            public bool Equals(Pair o)
            {
                return (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a));
            }

            public override bool Equals(object o)
            {
                return o is Pair && Equals((Pair)o);
            }

            public override int GetHashCode()
            {
                return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
            }
        }

        // Pairs touching after the last step, with whether they touch as a trigger.
        private static Dictionary<Pair, bool> touching = new Dictionary<Pair, bool>();

        // Called by the frame loop once per fixed step, after FixedUpdate.
        internal static void Step(float dt)
        {
            List<Rigidbody> bodies = new List<Rigidbody>();
            Dictionary<Rigidbody, Vector3> moves = new Dictionary<Rigidbody, Vector3>();
            foreach (Rigidbody rb in Object.AllLive<Rigidbody>())
            {
                if (rb.gameObject != null && rb.gameObject.activeInHierarchy)
                {
                    bodies.Add(rb);
                    moves[rb] = rb.Integrate(dt, gravity);
                }
            }

            List<Entry> entries = new List<Entry>();
            foreach (Collider c in Object.AllLive<Collider>())
            {
                if (!c.IsLive)
                {
                    continue;
                }
                Entry e = new Entry();
                e.collider = c;
                e.body = c.attachedRigidbody;
                e.pose = Pose.Of(c.transform);
                c.WorldAabb(e.pose, out e.min, out e.max);
                entries.Add(e);
            }

            foreach (Rigidbody rb in bodies)
            {
                if (!rb.isKinematic)
                {
                    Resolve(rb, moves[rb], entries);
                }
            }

            // Pairs are found without any layer collision matrix and without IgnoreCollision,
            // neither of which exists in this class, so objects on every layer touch and exchange
            // messages.
            Dictionary<Pair, bool> now = new Dictionary<Pair, bool>();
            for (int i = 0; i < entries.Count; i++)
            {
                Entry a = entries[i];
                if (a.body == null)
                {
                    continue;
                }
                Vector3 amin = PMath.Sub(a.min, new Vector3(ContactOffset, ContactOffset, ContactOffset));
                Vector3 amax = PMath.Add(a.max, new Vector3(ContactOffset, ContactOffset, ContactOffset));
                for (int j = 0; j < entries.Count; j++)
                {
                    Entry b = entries[j];
                    if (j == i || (b.body != null && (j < i || ReferenceEquals(a.body, b.body))))
                    {
                        continue;
                    }
                    bool trigger = a.collider.isTrigger || b.collider.isTrigger;
                    if (!trigger && a.body.isKinematic && (b.body == null || b.body.isKinematic))
                    {
                        continue;
                    }
                    if (!PMath.AabbOverlap(amin, amax, b.min, b.max))
                    {
                        continue;
                    }
                    if (!b.collider.OverlapsAabb(b.pose, amin, amax))
                    {
                        continue;
                    }
                    // When the other collider is a MeshCollider, contact is judged by its
                    // triangles against this collider's world AABB widened by ContactOffset, not
                    // against this collider's exact shape, so a sphere or capsule can report
                    // touching a mesh where Unity's exact shapes would not.
                    if (!(b.collider is MeshCollider) && !a.collider.OverlapsAabb(a.pose,
                        PMath.Sub(b.min, new Vector3(ContactOffset, ContactOffset, ContactOffset)),
                        PMath.Add(b.max, new Vector3(ContactOffset, ContactOffset, ContactOffset))))
                    {
                        continue;
                    }
                    now[new Pair { a = a.collider, b = b.collider }] = trigger;
                }
            }

            List<KeyValuePair<Pair, string>> messages = new List<KeyValuePair<Pair, string>>();
            foreach (KeyValuePair<Pair, bool> kv in now)
            {
                messages.Add(new KeyValuePair<Pair, string>(kv.Key, touching.ContainsKey(kv.Key) ? "Stay" : "Enter"));
            }
            foreach (KeyValuePair<Pair, bool> kv in touching)
            {
                // A pair whose collider was destroyed, disabled or deactivated is dropped without Exit.
                if (!now.ContainsKey(kv.Key) && kv.Key.a != null && kv.Key.b != null && kv.Key.a.IsLive && kv.Key.b.IsLive)
                {
                    messages.Add(new KeyValuePair<Pair, string>(kv.Key, "Exit"));
                }
            }
            Dictionary<Pair, bool> before = touching;
            touching = now;
            foreach (KeyValuePair<Pair, string> m in messages)
            {
                bool trigger = m.Value == "Exit" ? before[m.Key] : now[m.Key];
                Notify(m.Key.a, m.Key.b, m.Value, trigger);
                Notify(m.Key.b, m.Key.a, m.Value, trigger);
            }
        }

        // Sends the message to the collider's object and to its Rigidbody's object when that differs.
        private static void Notify(Collider self, Collider other, string phase, bool trigger)
        {
            if (self == null || other == null)
            {
                return;
            }
            Rigidbody body = self.attachedRigidbody;
            object arg = trigger ? (object)other : new Collision(other, other.attachedRigidbody);
            string name = (trigger ? "OnTrigger" : "OnCollision") + phase;
            GameObject first = self.gameObject;
            GameObject second = body != null ? body.gameObject : null;
            if (first != null)
            {
                first.SendMessage(name, arg, SendMessageOptions.DontRequireReceiver);
            }
            if (second != null && !ReferenceEquals(second, first))
            {
                second.SendMessage(name, arg, SendMessageOptions.DontRequireReceiver);
            }
        }

        // Pushes a moving body out of the solid colliders of other objects: out of boxes, spheres and
        // capsules along the smallest AABB overlap; onto meshes by a downward ray (meshes are ground).
        private static void Resolve(Rigidbody rb, Vector3 move, List<Entry> entries)
        {
            List<int> own = new List<int>();
            for (int i = 0; i < entries.Count; i++)
            {
                if (ReferenceEquals(entries[i].body, rb) && !entries[i].collider.isTrigger)
                {
                    own.Add(i);
                }
            }
            if (own.Count == 0)
            {
                return;
            }
            Vector3 min = entries[own[0]].min;
            Vector3 max = entries[own[0]].max;
            foreach (int i in own)
            {
                min = new Vector3(Math.Min(min.x, entries[i].min.x), Math.Min(min.y, entries[i].min.y), Math.Min(min.z, entries[i].min.z));
                max = new Vector3(Math.Max(max.x, entries[i].max.x), Math.Max(max.y, entries[i].max.y), Math.Max(max.z, entries[i].max.z));
            }
            Vector3 velocity = rb.velocity;
            Vector3 shift = new Vector3(0f, 0f, 0f);
            float fallen = Math.Max(0f, -move.y);
            // Only this body is moved out, and the other object stays where it is even when it is
            // itself a moving body, whereas Unity's solver would push both dynamic bodies apart.
            foreach (Entry o in entries)
            {
                if (o.collider.isTrigger || ReferenceEquals(o.body, rb))
                {
                    continue;
                }
                Vector3 smin = PMath.Add(min, shift);
                Vector3 smax = PMath.Add(max, shift);
                if (o.collider is MeshCollider)
                {
                    // From the mesh's top, so a body that starts inside the ground is lifted onto it.
                    Vector3 reach = new Vector3(smax.x, Math.Max(smax.y + fallen, o.max.y), smax.z);
                    if (rb.Frozen(1) || !PMath.AabbOverlap(smin, reach, o.min, o.max))
                    {
                        continue;
                    }
                    Vector3 from = new Vector3((smin.x + smax.x) * 0.5f, reach.y, (smin.z + smax.z) * 0.5f);
                    float t;
                    Vector3 n;
                    if (o.collider.RaycastShape(o.pose, from, new Vector3(0f, -1f, 0f), reach.y - smin.y, out t, out n))
                    {
                        float lift = (from.y - t) - smin.y;
                        if (lift > 0f)
                        {
                            shift = new Vector3(shift.x, shift.y + lift, shift.z);
                            velocity = new Vector3(velocity.x, Math.Max(velocity.y, 0f), velocity.z);
                        }
                    }
                    continue;
                }
                if (!PMath.AabbOverlap(smin, smax, o.min, o.max))
                {
                    continue;
                }
                int axis = -1;
                float push = 0f;
                for (int k = 0; k < 3; k++)
                {
                    if (rb.Frozen(k))
                    {
                        continue;
                    }
                    float up = PMath.Get(o.max, k) - PMath.Get(smin, k);
                    float down = PMath.Get(smax, k) - PMath.Get(o.min, k);
                    float p = up < down ? up : -down;
                    if (axis < 0 || Math.Abs(p) < Math.Abs(push))
                    {
                        axis = k;
                        push = p;
                    }
                }
                if (axis < 0 || push == 0f)
                {
                    continue;
                }
                float vk = PMath.Get(velocity, axis);
                if (vk * push < 0f)
                {
                    vk = 0f;
                }
                if (axis == 0)
                {
                    shift = new Vector3(shift.x + push, shift.y, shift.z);
                    velocity = new Vector3(vk, velocity.y, velocity.z);
                }
                else if (axis == 1)
                {
                    shift = new Vector3(shift.x, shift.y + push, shift.z);
                    velocity = new Vector3(velocity.x, vk, velocity.z);
                }
                else
                {
                    shift = new Vector3(shift.x, shift.y, shift.z + push);
                    velocity = new Vector3(velocity.x, velocity.y, vk);
                }
            }
            rb.velocity = velocity;
            if (shift.x == 0f && shift.y == 0f && shift.z == 0f)
            {
                return;
            }
            rb.transform.position = PMath.Add(rb.transform.position, shift);
            for (int i = 0; i < entries.Count; i++)
            {
                if (ReferenceEquals(entries[i].body, rb))
                {
                    Entry e = entries[i];
                    e.pose.t = PMath.Add(e.pose.t, shift);
                    e.min = PMath.Add(e.min, shift);
                    e.max = PMath.Add(e.max, shift);
                    entries[i] = e;
                }
            }
        }
    }
}
