// Namespaces that TitleState and NotificationKeeper only name in using lines.
namespace Common.Managers.CommonManager
{
    /// <summary>
    /// Each anchor class exists only so its namespace is declared, which lets the using lines that
    /// name it compile; the classes have no members and nothing calls them.
    /// </summary>
    internal static class TitleNamespaceAnchor
    {
    }
}

namespace Common.Events.Requests
{
    internal static class TitleNamespaceAnchor
    {
    }
}

namespace Common.Localization.Localization
{
    internal static class TitleNamespaceAnchor
    {
    }
}

namespace Common.Utils.Extension
{
    internal static class TitleNamespaceAnchor
    {
    }
}

namespace Common.Handlers
{
    internal static class TitleNamespaceAnchor
    {
    }
}

namespace FMP
{
    internal static class NotificationsNamespaceAnchor
    {
    }
}

namespace StringOperations
{
    internal static class NotificationsNamespaceAnchor
    {
    }
}
