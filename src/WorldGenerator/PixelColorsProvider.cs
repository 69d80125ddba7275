// The biome palette: each biome ID is a PixelType and has one exact colour in the world textures.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WorldGenerator
{
    public enum TilemapPixelType
    {
        WATER,
        LAND
    }

    public class PixelColorsProvider
    {
        /// <summary>
        /// Members after LAKE count on from 2, so RIVER is 3 through TUNDRA at 12; these numbers
        /// are the biome IDs that polygons store and that the Get...ID methods return.
        /// </summary>
        public enum PixelType
        {
            NOT_PROGRAMED = -1,
            UNASSIGNED = 0,
            OCEAN = 1,
            LAKE = 2,
            RIVER,
            LAND,
            BEACH,
            BARE,
            DESERT,
            RAINFOREST,
            GRASSLAND,
            SNOW,
            TUNDRA
        }

        /// <summary>
        /// Each type needs its own colour, because the static constructor inverts this table with
        /// Dictionary.Add, which throws on a repeated key.
        /// </summary>
        static readonly Dictionary<PixelType, Color> colors = new Dictionary<PixelType, Color>()
        {
            { PixelType.NOT_PROGRAMED, Rgb(0, 0, 0) },
            { PixelType.UNASSIGNED, Rgb(255, 0, 255) },
            { PixelType.OCEAN, Rgb(68, 68, 122) },
            { PixelType.LAKE, Rgb(51, 102, 153) },
            { PixelType.RIVER, Rgb(34, 85, 136) },
            { PixelType.LAND, Rgb(100, 150, 80) },
            { PixelType.BEACH, Rgb(160, 144, 119) },
            { PixelType.BARE, Rgb(136, 136, 136) },
            { PixelType.DESERT, Rgb(201, 210, 155) },
            { PixelType.RAINFOREST, Rgb(68, 136, 85) },
            { PixelType.GRASSLAND, Rgb(136, 170, 85) },
            { PixelType.SNOW, Rgb(248, 248, 248) },
            { PixelType.TUNDRA, Rgb(187, 187, 170) }
        };

        /// <summary>
        /// Colour keys match only when all four float components are equal, so a colour must equal
        /// one made by Rgb exactly to be found.
        /// </summary>
        static readonly Dictionary<Color, PixelType> types = new Dictionary<Color, PixelType>();

        static PixelColorsProvider()
        {
            foreach (var pair in colors)
            {
                types.Add(pair.Value, pair.Key);
            }
        }

        /// <summary>
        /// Turns 0–255 channels into Unity's 0–1 floats with full alpha; 68 becomes about 0.267.
        /// </summary>
        static Color Rgb(int r, int g, int b)
        {
            return new Color(r / 255f, g / 255f, b / 255f, 1f);
        }

        public int GetOceanID() { return (int)PixelType.OCEAN; }
        public int GetLakeID() { return (int)PixelType.LAKE; }
        public int GetRiverID() { return (int)PixelType.RIVER; }
        public int GetBeachID() { return (int)PixelType.BEACH; }
        public int GetBareID() { return (int)PixelType.BARE; }
        public int GetDesertID() { return (int)PixelType.DESERT; }
        public int GetRainForestID() { return (int)PixelType.RAINFOREST; }
        public int GetGrasslandID() { return (int)PixelType.GRASSLAND; }
        public int GetSnowID() { return (int)PixelType.SNOW; }
        public int GetTundraID() { return (int)PixelType.TUNDRA; }

        /// <summary>
        /// Only ocean, lake and river count as water; every other id gives LAND, including 0, -1
        /// and ids outside the enum.
        /// </summary>
        public TilemapPixelType IDToPixelType(int id)
        {
            if (id == GetOceanID() || id == GetLakeID() || id == GetRiverID())
            {
                return TilemapPixelType.WATER;
            }

            return TilemapPixelType.LAND;
        }

        public Color PixelTypeIDToColor(int id)
        {
            return PixelTypeColor(id);
        }

        /// <summary>
        /// The cast is not checked, so an id with no entry in colors makes the dictionary lookup
        /// throw KeyNotFoundException.
        /// </summary>
        public static Color PixelTypeColor(int id)
        {
            return GetColor((PixelType)id);
        }

        public static Color GetColor(PixelType type)
        {
            return colors[type];
        }

        /// <summary>
        /// A colour not in the table gives NOT_PROGRAMED instead of throwing.
        /// </summary>
        public static PixelType ColorToPixelType(Color color)
        {
            PixelType type;
            return types.TryGetValue(color, out type) ? type : PixelType.NOT_PROGRAMED;
        }

        // The n-th entry of the enumeration, as a dropdown of Enum.GetValues lists them.
        public static PixelType GetPixelTypeFromEnumeration(int index)
        {
            // Enum.GetValues orders members by unsigned magnitude, so NOT_PROGRAMED (-1) comes
            // last: index 0 is UNASSIGNED, 1 is OCEAN and 12 is NOT_PROGRAMED, and any index
            // outside 0–12 throws.
            return (PixelType)Enum.GetValues(typeof(PixelType)).GetValue(index);
        }
    }
}
