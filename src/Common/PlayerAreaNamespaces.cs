// Namespaces the game only names in using lines.
namespace Common.Gameplay.Logic
{
    /// <summary>
    /// The namespaces here hold no other types, so without these empty classes the using lines
    /// naming them would not compile.
    /// </summary>
    internal static class PlayerAreaNamespaceAnchor
    {
    }
}

namespace Common.Managers.Worlds
{
    internal static class PlayerAreaNamespaceAnchor
    {
    }
}

namespace Game.Utils
{
    internal static class PlayerAreaNamespaceAnchor
    {
    }
}

namespace Menu.Market
{
    internal static class PlayerAreaNamespaceAnchor
    {
    }
}

namespace Menu.States
{
    internal static class PlayerAreaNamespaceAnchor
    {
    }
}

namespace Network
{
    internal static class PlayerAreaNamespaceAnchor
    {
    }
}

namespace UI
{
    internal static class PlayerAreaNamespaceAnchor
    {
    }
}
