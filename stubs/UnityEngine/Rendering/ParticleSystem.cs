// Stand-in for the Unity engine: ParticleSystem (play state and settings kept, no particles simulated).
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        [SerializeField]
        private bool m_PlayOnAwake = true;

        [SerializeField]
        private float m_RateOverTime = 10f;

        [SerializeField]
        private Vector3 m_ShapeBox = Vector3.one;

        private bool m_Played;

        // Writes through to the system, like Unity's module structs.
        public struct ShapeModule
        {
            internal ParticleSystem m_System;

            public Vector3 box
            {
                get { return m_System.m_ShapeBox; }
                set { m_System.m_ShapeBox = value; }
            }
        }

        public ShapeModule shape
        {
            get { return new ShapeModule { m_System = this }; }
        }

        public float emissionRate
        {
            get { return m_RateOverTime; }
            set { m_RateOverTime = value; }
        }

        public bool playOnAwake
        {
            get { return m_PlayOnAwake; }
            set { m_PlayOnAwake = value; }
        }

        // A looping system plays from Play() on, or from the start when it plays on awake, while its object is active.
        public bool isPlaying
        {
            get { return (m_Played || m_PlayOnAwake) && gameObject.activeInHierarchy; }
        }

        public void Play(bool withChildren = true)
        {
            m_Played = true;
            if (withChildren)
            {
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
                {
                    child.m_Played = true;
                }
            }
        }
    }
}
