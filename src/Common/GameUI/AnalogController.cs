// The on-screen stick: turns a screen point into a stick position (-1..1 on each axis, at most 1
// long) measured from this widget's centre in units of radius, and moves the knob there.
using UnityEngine;

namespace Common.GameUI
{
    public class AnalogController : MonoBehaviour
    {
        public RectTransform knob;
        public float radius = 100f;

        public Vector2 GetPosition(Vector2 screenPoint)
        {
            Vector2 local;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, screenPoint, null, out local))
            {
                return ResetPosition();
            }
            Vector2 position = local / radius;
            if (position.magnitude > 1f)
            {
                position = position.normalized;
            }
            if (knob != null)
            {
                knob.anchoredPosition = position * radius;
            }
            return position;
        }

        public Vector2 ResetPosition()
        {
            if (knob != null)
            {
                knob.anchoredPosition = Vector2.zero;
            }
            return Vector2.zero;
        }
    }
}
