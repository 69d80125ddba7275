// Namespaces the world files only name in using lines.
namespace CustomExtension
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Common.Utility
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Analytics
{
    internal static class NamespaceAnchor
    {
    }
}
