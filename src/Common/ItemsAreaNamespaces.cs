// Namespaces the game only names in using lines (items, coins and generators).
namespace Advertisement
{
    internal static class ItemsNamespaceAnchor
    {
    }
}

namespace Common.UI
{
    internal static class ItemsNamespaceAnchor
    {
    }
}

namespace Common.UI.Special
{
    internal static class ItemsNamespaceAnchor
    {
    }
}

namespace Common.Utils.Tests
{
    internal static class ItemsNamespaceAnchor
    {
    }
}
