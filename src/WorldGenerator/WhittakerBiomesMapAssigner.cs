/*
 * Picks a biome for every land polygon from a table indexed by height and dryness. Assign averages
 * the elevation and moisture of the polygon's corners. GetAppropriateBiome turns those averages
 * into a row and column of the configured table and maps the chosen enum value to a provider biome
 * ID.
 */
using System;
using UnityEngine;

namespace WorldGenerator
{
    namespace MapAssigners
    {
        [Serializable]
        public class WhittakerBiomesMapAssigerConfig
        {
            public enum Biome
            {
                SNOW, TUNDRA, BARE, DESERT, GRASSLAND, RAINFOREST
            }

            [Serializable]
            public class WhittakerRowConfig
            {
                /// <summary>
                /// A row built without its own list holds six SNOW entries, because SNOW is the
                /// enum's zero value.
                /// </summary>
                public Biome[] columns = new Biome[6];
            }

            /// <summary>
            /// Row 0 is the lowest elevation band and column 0 the wettest; every row must be at
            /// least as long as row 0, whose length sets the column count.
            /// </summary>
            public WhittakerRowConfig[] rows = new WhittakerRowConfig[]
            {
                new WhittakerRowConfig{ columns = new Biome[] { Biome.RAINFOREST, Biome.RAINFOREST, Biome.RAINFOREST, Biome.RAINFOREST, Biome.GRASSLAND, Biome.DESERT } },
                new WhittakerRowConfig{ columns = new Biome[] { Biome.RAINFOREST, Biome.RAINFOREST, Biome.GRASSLAND, Biome.GRASSLAND, Biome.GRASSLAND, Biome.DESERT } },
                new WhittakerRowConfig{ columns = new Biome[] { Biome.TUNDRA, Biome.TUNDRA, Biome.GRASSLAND, Biome.GRASSLAND, Biome.DESERT, Biome.DESERT } },
                new WhittakerRowConfig{ columns = new Biome[] { Biome.SNOW, Biome.SNOW, Biome.SNOW, Biome.TUNDRA, Biome.BARE, Biome.BARE } }
            };
        }

        public class WhittakerBiomesMapAssigner : MapAssigner
        {
            public WhittakerBiomesMapAssigerConfig config = new WhittakerBiomesMapAssigerConfig();

            public WhittakerBiomesMapAssigner() : base()
            {
            }

            public override void Assign( Sector sector )
            {
                foreach( Polygon polygon in sector.polygons )
                {
                    if( provider.IDToPixelType( polygon.biomeID ) == TilemapPixelType.LAND )
                    {
                        float elevation = 0;
                        float moisture = 0;

                        foreach( Corner corner in polygon.corners )
                        {
                            elevation += corner.elevation;
                            moisture += corner.moisture;
                        }

                        elevation = elevation / polygon.corners.Count;
                        moisture = moisture / polygon.corners.Count;

                        int id = GetAppropriateBiome( elevation, moisture );
                        polygon.biomeID = id;
                    }
                }
            }

            private int GetAppropriateBiome( float elevation, float moisture )
            {
                // Clamping to 0.999 keeps the index below the length. Elevation 0.6 gives 0.6 * 4
                // = 2.4, which is row 2, and moisture 0.9 gives (1 - 0.9) * 6 = 0.6, which is
                // column 0, so the result is TUNDRA; an elevation of 1 gives row 3.
                int rowIndex = Mathf.FloorToInt( Mathf.Clamp( elevation, 0f, 0.999f ) * config.rows.Length );
                int columnIndex = Mathf.FloorToInt( Mathf.Clamp( 1f - moisture, 0f, 0.999f ) * config.rows[ 0 ].columns.Length );

                switch( config.rows[ rowIndex ].columns[ columnIndex ] )
                {
                    case WhittakerBiomesMapAssigerConfig.Biome.BARE: return provider.GetBareID();
                    case WhittakerBiomesMapAssigerConfig.Biome.DESERT: return provider.GetDesertID();
                    case WhittakerBiomesMapAssigerConfig.Biome.RAINFOREST: return provider.GetRainForestID();
                    case WhittakerBiomesMapAssigerConfig.Biome.GRASSLAND: return provider.GetGrasslandID();
                    case WhittakerBiomesMapAssigerConfig.Biome.SNOW: return provider.GetSnowID();
                    case WhittakerBiomesMapAssigerConfig.Biome.TUNDRA: return provider.GetTundraID();
                }

                // Reached only if the table holds a value that none of the cases above names.
                return provider.GetGrasslandID();
            }
        }
    }
}
