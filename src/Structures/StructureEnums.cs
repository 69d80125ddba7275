// The kinds and placement rules a StructureInfo asset picks from.
namespace Structures
{
    // What a structure is; NONE is an empty grid cell for ProbabilityByType.
    public enum Type
    {
        NONE,
        Tree,
        Rock,
        Bush,
        Grass,
        Building
    }

    // Full: any angle; Fixed: steps of 90 degrees; None: no rotation.
    public enum RotationMode
    {
        Full,
        Fixed,
        None
    }

    // None: the prefab's own scale; Fixed: a random scale between scaleMin and scaleMax.
    public enum ScaleMode
    {
        None,
        Fixed
    }

    // How a structure meets the ground: not at all, tilted to the terrain normal, or flattening
    // the terrain under its rect (xRange by yRange) or under its placement region.
    public enum TerrainEffect
    {
        None,
        AsPlaneNormal,
        FlattenRect,
        FlattenRange
    }
}
