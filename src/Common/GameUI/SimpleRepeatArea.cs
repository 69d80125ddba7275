// An area of the screen that counts as pressed while a finger (or the mouse button) is on it,
// including a finger that slides onto it; pointer events press it too.
using UnityEngine;
using UnityEngine.EventSystems;

namespace Common.GameUI
{
    public class SimpleRepeatArea : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Set by the pointer events and otherwise recomputed by polling every frame.
        /// </summary>
        public bool pressed;

        /// <summary>
        /// True between pointer down and up; while set, Update leaves pressed alone so polling
        /// cannot clear a press the event system still holds.
        /// </summary>
        private bool byPointer;

        public void OnPointerDown(PointerEventData eventData)
        {
            byPointer = true;
            pressed = true;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            byPointer = false;
            pressed = false;
        }

        private void Update()
        {
            if (byPointer)
            {
                return;
            }
            // Polling each frame lets a finger that slides on press the area and one that slides
            // off release it, with no down or up event.
            pressed = IsTouched();
        }

        private bool IsTouched()
        {
            foreach (Touch touch in Input.touches)
            {
                if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled && Contains(touch.position))
                {
                    return true;
                }
            }
            // The mouse is checked only when there are no touches, so touches that Unity also
            // reports as mouse input are judged only as touches.
            return Input.touchCount == 0 && Input.GetMouseButton(0) && Contains(Input.mousePosition);
        }

        private bool Contains(Vector2 screenPoint)
        {
            RectTransform rectTransform = transform as RectTransform;
            Vector2 local;
            // Without a RectTransform the area is never pressed by polling; the null camera suits
            // a Screen Space Overlay canvas.
            return rectTransform != null
                && RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint, null, out local)
                && rectTransform.rect.Contains(local);
        }

        private void OnDisable()
        {
            // Clearing both means the area starts unpressed when re-enabled and polling takes over
            // again.
            pressed = false;
            byPointer = false;
        }
    }
}
