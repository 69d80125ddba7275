// Stand-in for the Unity engine: RectTransform (anchors, pivot, size; rect computed from the parent rect).
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchoredPosition;
        private Vector2 m_SizeDelta = new Vector2(100f, 100f);

        internal RectTransform()
        {
        }

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { m_AnchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { m_AnchorMax = value; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; }
        }

        public Vector2 anchoredPosition
        {
            get { return m_AnchoredPosition; }
            set { m_AnchoredPosition = value; }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        public Rect rect
        {
            get
            {
                // A root canvas here always measures Screen.width by Screen.height, whatever its
                // render mode, whereas in Unity a world-space canvas keeps its own size.
                float w = Screen.width;
                float h = Screen.height;
                if (!IsRootCanvas())
                {
                    Rect parentRect = ParentRect();
                    w = (m_AnchorMax.x - m_AnchorMin.x) * parentRect.width + m_SizeDelta.x;
                    h = (m_AnchorMax.y - m_AnchorMin.y) * parentRect.height + m_SizeDelta.y;
                }
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
            }
        }

        // A root canvas covers the screen, its pivot at the screen point pivot * size.
        private bool IsRootCanvas()
        {
            return m_Parent == null && m_GameObject.GetComponent<Canvas>() != null;
        }

        private Rect ParentRect()
        {
            return m_Parent is RectTransform parentRect ? parentRect.rect : new Rect(0f, 0f, 0f, 0f);
        }

        // The point in the parent's space that anchoredPosition is measured from.
        private Vector2 AnchorReference()
        {
            if (IsRootCanvas())
            {
                return new Vector2(Screen.width * m_Pivot.x, Screen.height * m_Pivot.y);
            }
            Rect p = ParentRect();
            float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
            float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
            return new Vector2(p.x + p.width * ax, p.y + p.height * ay);
        }

        internal override Vector3 GetLocalPosition()
        {
            Vector2 reference = AnchorReference();
            return new Vector3(reference.x + m_AnchoredPosition.x, reference.y + m_AnchoredPosition.y, m_LocalPosition.z);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            Vector2 reference = AnchorReference();
            m_AnchoredPosition = new Vector2(value.x - reference.x, value.y - reference.y);
            m_LocalPosition = new Vector3(0f, 0f, value.z);
        }

        internal void CopyRectFrom(RectTransform source)
        {
            m_AnchorMin = source.m_AnchorMin;
            m_AnchorMax = source.m_AnchorMax;
            m_Pivot = source.m_Pivot;
            m_AnchoredPosition = source.m_AnchoredPosition;
            m_SizeDelta = source.m_SizeDelta;
        }
    }
}
