// Stand-in for the Unity engine: UI Selectable (interactable, transition, pointer down/up).
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public enum Transition
        {
            None,
            ColorTint,
            SpriteSwap,
            Animation
        }

        [SerializeField]
        private Transition m_Transition = Transition.ColorTint;

        [SerializeField]
        private bool m_Interactable = true;

        public Transition transition
        {
            get { return m_Transition; }
            set { m_Transition = value; }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public virtual bool IsInteractable()
        {
            return m_Interactable;
        }

        // Press and release only change the pressed look in Unity; nothing is drawn here.
        public virtual void OnPointerDown(PointerEventData eventData)
        {
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }
    }
}
