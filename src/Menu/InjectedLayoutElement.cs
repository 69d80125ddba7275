/*
 * On Start, copies its preferred width and height into the nearest LayoutElement, or does nothing
 * if none exists.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
    public class InjectedLayoutElement : MonoBehaviour
    {
        public float preferredWidth = 100;
        public float preferredHeight = 100;

        private void Start()
        {
            // GetComponentInParent also checks this object itself before its parents.
            var layout = GetComponentInParent<LayoutElement>();
            if(layout == null)
            {
                return;
            }
            layout.preferredWidth = preferredWidth;
            layout.preferredHeight = preferredHeight;
        }
    }
}
