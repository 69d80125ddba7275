// Stand-in for the Unity engine: Renderer, MeshRenderer, SpriteRenderer and LineRenderer (settings kept, nothing drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Renderers here hold materials and settings and draw nothing. Each subclass supplies a local
    /// box through GetLocalBounds: the MeshFilter's mesh, the sprite, or the line's points. The
    /// base class carries that box's eight corners through the transform and wraps them in a world
    /// box, while a world-space LineRenderer boxes its points directly. Reading material or
    /// materials swaps in copies named with " (Instance)", which this renderer then keeps reusing.
    /// </summary>
    public class Renderer : Component
    {
        [SerializeField]
        private bool m_Enabled = true;

        [SerializeField]
        private Material[] m_Materials = new Material[0];

        // Materials this renderer cloned for itself through .material / .materials.
        private HashSet<Material> m_Instances = new HashSet<Material>();

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { SetFirst(value); }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        // Like Unity, reading .material gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0)
                {
                    return null;
                }
                m_Materials[0] = Instance(m_Materials[0]);
                return m_Materials[0];
            }
            set { SetFirst(value); }
        }

        // A copy of the array of this renderer's own materials: writing into it changes nothing.
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++)
                {
                    m_Materials[i] = Instance(m_Materials[i]);
                }
                return (Material[])m_Materials.Clone();
            }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        // World-space box around what the renderer shows; a point at the object when it shows nothing.
        public Bounds bounds
        {
            get { return WorldBounds(); }
        }

        internal virtual Bounds WorldBounds()
        {
            Bounds local;
            if (!GetLocalBounds(out local))
            {
                return new Bounds(transform.position, Vector3.zero);
            }
            Vector3 min = local.min;
            Vector3 max = local.max;
            Bounds world = new Bounds(transform.TransformPoint(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
                world.Encapsulate(transform.TransformPoint(corner));
            }
            return world;
        }

        internal virtual bool GetLocalBounds(out Bounds local)
        {
            local = default(Bounds);
            return false;
        }

        private void SetFirst(Material value)
        {
            if (m_Materials.Length == 0)
            {
                m_Materials = new Material[1];
            }
            m_Materials[0] = value;
        }

        private Material Instance(Material shared)
        {
            if (shared is null || shared.m_Destroyed)
            {
                return shared;
            }
            if (m_Instances.Contains(shared))
            {
                return shared;
            }
            Material copy = new Material(shared);
            copy.name = shared.name + " (Instance)";
            m_Instances.Add(copy);
            return copy;
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override bool GetLocalBounds(out Bounds local)
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            Mesh mesh = filter != null ? filter.sharedMesh : null;
            local = mesh != null ? mesh.bounds : default(Bounds);
            return mesh != null;
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField]
        private Sprite m_Sprite;

        [SerializeField]
        private Color m_Color = Color.white;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        internal override bool GetLocalBounds(out Bounds local)
        {
            local = m_Sprite != null ? m_Sprite.bounds : default(Bounds);
            return m_Sprite != null;
        }
    }

    public sealed class LineRenderer : Renderer
    {
        [SerializeField]
        private Vector3[] m_Positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };

        [SerializeField]
        private bool m_UseWorldSpace = true;

        public int positionCount
        {
            get { return m_Positions.Length; }
            set
            {
                Vector3[] resized = new Vector3[System.Math.Max(value, 0)];
                System.Array.Copy(m_Positions, resized, System.Math.Min(m_Positions.Length, resized.Length));
                m_Positions = resized;
            }
        }

        public bool useWorldSpace
        {
            get { return m_UseWorldSpace; }
            set { m_UseWorldSpace = value; }
        }

        // Out-of-range indices are refused, as in Unity.
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            m_Positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= m_Positions.Length)
            {
                Debug.LogError("LineRenderer.GetPosition index out of bounds!");
                return Vector3.zero;
            }
            return m_Positions[index];
        }

        // The box around the points, which are kept in world space or in the object's space.
        internal override Bounds WorldBounds()
        {
            if (!m_UseWorldSpace || m_Positions.Length == 0)
            {
                return base.WorldBounds();
            }
            Bounds world = new Bounds(m_Positions[0], Vector3.zero);
            foreach (Vector3 p in m_Positions)
            {
                world.Encapsulate(p);
            }
            return world;
        }

        internal override bool GetLocalBounds(out Bounds local)
        {
            local = default(Bounds);
            if (m_Positions.Length == 0)
            {
                return false;
            }
            local = new Bounds(m_Positions[0], Vector3.zero);
            foreach (Vector3 p in m_Positions)
            {
                local.Encapsulate(p);
            }
            return true;
        }
    }
}
