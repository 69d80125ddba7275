// Stand-in for the Unity engine: RectTransformUtility (screen point to a point on a RectTransform's plane).
using UnityEngine;

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            Ray ray = ScreenPointToRay(cam, screenPoint);
            Plane plane = new Plane(rect.rotation * Vector3.back, rect.position);
            float distance;
            if (!plane.Raycast(ray, out distance))
            {
                return false;
            }
            worldPoint = ray.GetPoint(distance);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 worldPoint;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out worldPoint))
            {
                return false;
            }
            localPoint = rect.InverseTransformPoint(worldPoint);
            return true;
        }

        // With no camera (a Screen Space Overlay canvas) screen pixels are world units: the ray starts
        // in front of the screen point and looks along +z.
        private static Ray ScreenPointToRay(Camera cam, Vector2 screenPoint)
        {
            if (cam != null)
            {
                return cam.ScreenPointToRay(screenPoint);
            }
            return new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward);
        }
    }
}
