// Stand-in for the Unity engine: Rigidbody (velocity, forces and gravity; moved by Physics.Step).
using System;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        [SerializeField]
        private float m_Mass = 1f;
        [SerializeField]
        private bool m_UseGravity = true;
        [SerializeField]
        private bool m_IsKinematic;
        [SerializeField]
        private RigidbodyConstraints m_Constraints;

        private Vector3 m_Velocity;
        // Forces wait for the next physics step, as in Unity: accelerations and instant velocity changes.
        private Vector3 pendingAcceleration;
        private Vector3 pendingVelocityChange;

        public Vector3 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        public float mass
        {
            get { return m_Mass; }
            set { m_Mass = Math.Max(value, 1e-7f); }
        }

        public bool useGravity
        {
            get { return m_UseGravity; }
            set { m_UseGravity = value; }
        }

        public bool isKinematic
        {
            get { return m_IsKinematic; }
            set { m_IsKinematic = value; }
        }

        public RigidbodyConstraints constraints
        {
            get { return m_Constraints; }
            set { m_Constraints = value; }
        }

        /// <summary>
        /// This stub only stores these flags, since nothing here turns a body, unlike Unity, where
        /// freezing rotation stops angular motion from forces and contacts.
        /// </summary>
        public bool freezeRotation
        {
            get { return (m_Constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
            set
            {
                m_Constraints = value
                    ? m_Constraints | RigidbodyConstraints.FreezeRotation
                    : m_Constraints & ~RigidbodyConstraints.FreezeRotation;
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force:
                    pendingAcceleration = PMath.Add(pendingAcceleration, PMath.Scale(force, 1f / m_Mass));
                    break;
                case ForceMode.Acceleration:
                    pendingAcceleration = PMath.Add(pendingAcceleration, force);
                    break;
                case ForceMode.Impulse:
                    pendingVelocityChange = PMath.Add(pendingVelocityChange, PMath.Scale(force, 1f / m_Mass));
                    break;
                default:
                    pendingVelocityChange = PMath.Add(pendingVelocityChange, force);
                    break;
            }
        }

        internal bool Frozen(int axis)
        {
            return ((int)m_Constraints & (2 << axis)) != 0;
        }

        // One step of motion: gravity and pending forces change the velocity, frozen axes stay put,
        // and the transform moves by velocity * dt. Returns the displacement.
        internal Vector3 Integrate(float dt, Vector3 gravity)
        {
            Vector3 accel = pendingAcceleration;
            Vector3 dv = pendingVelocityChange;
            pendingAcceleration = new Vector3(0f, 0f, 0f);
            pendingVelocityChange = new Vector3(0f, 0f, 0f);
            if (m_IsKinematic)
            {
                return new Vector3(0f, 0f, 0f);
            }
            if (m_UseGravity)
            {
                accel = PMath.Add(accel, gravity);
            }
            Vector3 v = PMath.Add(m_Velocity, PMath.Add(PMath.Scale(accel, dt), dv));
            v = new Vector3(Frozen(0) ? 0f : v.x, Frozen(1) ? 0f : v.y, Frozen(2) ? 0f : v.z);
            m_Velocity = v;
            Vector3 move = PMath.Scale(v, dt);
            if (move.x != 0f || move.y != 0f || move.z != 0f)
            {
                transform.position = PMath.Add(transform.position, move);
            }
            return move;
        }
    }
}
