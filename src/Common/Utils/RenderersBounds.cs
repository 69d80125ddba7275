// The box around everything an object and its children show, with its centre relative to the
// object's position; called both as a static and as a GameObject extension.
using UnityEngine;

namespace Common.Utils
{
    public static class RenderersBounds
    {
        public static Bounds MaximumBounds(this GameObject gameObject)
        {
            Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
            if (renderers.Length == 0)
            {
                return new Bounds(Vector3.zero, Vector3.zero);
            }
            Bounds bounds = renderers[0].bounds;
            for (int i = 1; i < renderers.Length; i++)
            {
                bounds.Encapsulate(renderers[i].bounds);
            }
            bounds.center -= gameObject.transform.position;
            return bounds;
        }
    }
}
