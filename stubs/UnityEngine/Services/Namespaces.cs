// Stand-in for the Unity engine: namespaces the game only names in using lines (Serialization, Scripting).
namespace UnityEngine.Serialization
{
    internal static class NamespaceAnchor
    {
    }
}

namespace UnityEngine.Scripting
{
    internal static class NamespaceAnchor
    {
    }
}
