// Stand-in for Unity's Standard Assets: BlurOptimized image effect (keeps its shader; nothing is drawn).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour
    {
        public Shader blurShader;
    }
}
