// Stand-in for the Unity engine: UI LayoutElement (preferred sizes; -1 means unset).
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        [SerializeField]
        private float m_PreferredWidth = -1f;

        [SerializeField]
        private float m_PreferredHeight = -1f;

        public virtual float preferredWidth
        {
            get { return m_PreferredWidth; }
            // Only stores it; Unity also marks the layout for rebuild.
            set { m_PreferredWidth = value; }
        }

        public virtual float preferredHeight
        {
            get { return m_PreferredHeight; }
            set { m_PreferredHeight = value; }
        }
    }
}
