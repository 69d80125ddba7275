// Stand-in for the Unity engine: Canvas (the root of a UI tree; nothing is drawn).
using UnityEngine;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
    }
}
