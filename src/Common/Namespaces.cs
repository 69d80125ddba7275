// Namespaces the game only names in using lines.
namespace BrarimexCommon
{
    /// <summary>
    /// A using directive must name a namespace that exists, and an empty namespace does not. This
    /// empty internal class gives the namespace a member; nothing uses it.
    /// </summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace BrarimexCore
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Common.Managers.Localization
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Common.Extensions
{
    internal static class NamespaceAnchor
    {
    }
}

namespace RTS
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Common.Util
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Common.Extensions.Windowy
{
    internal static class NamespaceAnchor
    {
    }
}
