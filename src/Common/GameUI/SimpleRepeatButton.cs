// An area held by a finger (fingerId, -1 for the mouse): reports the press, every frame it stays
// pressed, and the release. Touches are read from Input; pointer events press it too.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Common.GameUI
{
    public class SimpleRepeatButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// While true, fingerId names the finger holding the button; set by Press, cleared by
        /// Release or OnDisable.
        /// </summary>
        public bool pressed;
        /// <summary>
        /// Keeps the last press's finger even after release; UniversalAnalogInput reads it to pick
        /// the touch that drives the stick.
        /// </summary>
        public int fingerId = -1;
        public Action<int> onFingerDown;
        public Action<int> onFingerUp;
        /// <summary>
        /// Called with fingerId each later frame the press lasts, but not in the Update that makes
        /// the press.
        /// </summary>
        public Action<int> onFingerStay;

        private bool byPointer;

        public RectTransform rectTransform
        {
            get
            {
                return transform as RectTransform;
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            byPointer = true;
            // The event's pointer id matches Touch.fingerId for touches and is -1 for the left
            // mouse button, so fingerId means the same as when Update presses.
            Press(eventData.pointerId);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            byPointer = false;
            Release();
        }

        private void Update()
        {
            if (!pressed)
            {
                // Only a touch that begins inside presses the button: unlike SimpleRepeatArea, a
                // finger sliding onto it does nothing.
                foreach (Touch touch in Input.touches)
                {
                    if (touch.phase == TouchPhase.Began && Contains(touch.position))
                    {
                        Press(touch.fingerId);
                        // The first such touch wins; other touches beginning in the same frame are
                        // ignored.
                        return;
                    }
                }
                // The mouse presses only when no touches exist, and only on the frame its button
                // goes down.
                if (Input.touchCount == 0 && Input.GetMouseButtonDown(0) && Contains(Input.mousePosition))
                {
                    Press(-1);
                }
                return;
            }
            // While a pointer press is active, polling is skipped and only OnPointerUp releases
            // it.
            if (!byPointer && !StillHeld())
            {
                Release();
                return;
            }
            if (onFingerStay != null)
            {
                onFingerStay(fingerId);
            }
        }

        private bool StillHeld()
        {
            if (fingerId < 0)
            {
                return Input.GetMouseButton(0);
            }
            // The holding finger may move off the area and still hold the button; only lifting it,
            // or losing the touch, releases it.
            foreach (Touch touch in Input.touches)
            {
                if (touch.fingerId == fingerId)
                {
                    return touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled;
                }
            }
            // A finger no longer among the touches counts as released.
            return false;
        }

        private bool Contains(Vector2 screenPoint)
        {
            Vector2 local;
            return rectTransform != null
                && RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint, null, out local)
                && rectTransform.rect.Contains(local);
        }

        private void Press(int finger)
        {
            pressed = true;
            fingerId = finger;
            if (onFingerDown != null)
            {
                onFingerDown(finger);
            }
        }

        private void Release()
        {
            // fingerId is kept, so onFingerUp receives the finger that pressed.
            pressed = false;
            if (onFingerUp != null)
            {
                onFingerUp(fingerId);
            }
        }

        private void OnDisable()
        {
            // No onFingerUp is sent for a release caused by disabling.
            pressed = false;
            byPointer = false;
        }
    }
}
