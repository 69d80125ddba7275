// Stand-in for the Unity engine: namespaces the game only names in using lines (TMPro, SocialPlatforms, Profiling).
namespace TMPro
{
    internal static class NamespaceAnchor
    {
    }
}

namespace UnityEngine.SocialPlatforms
{
    internal static class NamespaceAnchor
    {
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    internal static class NamespaceAnchor
    {
    }
}

namespace UnityEngine.Profiling
{
    internal static class NamespaceAnchor
    {
    }
}
