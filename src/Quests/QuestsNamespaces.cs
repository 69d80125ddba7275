// Namespaces that the quest, tutorial and goal files only name in using lines.
namespace Quests
{
    internal static class QuestsNamespaceAnchor
    {
    }
}

namespace Common.Settings
{
    internal static class SettingsNamespaceAnchor
    {
    }
}
