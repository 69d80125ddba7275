// The animated title backdrop; ChangeWorldState blurs its camera.
using UnityEngine;

namespace Common.GameUI
{
    public class AnimatedTitleScreen : MonoBehaviour
    {
        public Camera mainCamera;
    }
}
