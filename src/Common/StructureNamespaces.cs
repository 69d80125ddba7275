// Namespaces the structure and building files only name in using lines.
namespace Structure
{
    internal static class StructureNamespaceAnchor
    {
    }
}

namespace Structure.WorldRepresentations
{
    internal static class StructureNamespaceAnchor
    {
    }
}

namespace Common.Constants
{
    internal static class StructureNamespaceAnchor
    {
    }
}

namespace BuildSystem
{
    internal static class StructureNamespaceAnchor
    {
    }
}

namespace WorldGenerator.Tiles
{
    internal static class StructureNamespaceAnchor
    {
    }
}
