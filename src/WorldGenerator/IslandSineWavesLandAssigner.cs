/*
 * Marks each polygon land if it lies inside a main island whose radius ripples with angle, or
 * inside a ring of outer islands beyond it. All shape values are drawn once per sector from the
 * config ranges. A random wedge of angles, the dip, flattens both radii to one depth.
 */
using Common.Utils;
using UnityEngine;

namespace WorldGenerator
{
    namespace LandAssigners
    {
        [System.Serializable]
        public class IslandSineWavesLandAssignerConfig
        {
            public IMinMax randomBumpsFrequency = new IMinMax { min = 3, max = 10 };
            public MinMax randomStartAngle = new MinMax { min = 0, max = 2 * Mathf.PI };
            public MinMax randomDipAngle = new MinMax { min = 0, max = 2 * Mathf.PI };
            public MinMax randomDipWidth = new MinMax { min = 0.2f, max = 0.7f };
            public MinMax randomDipDepth = new MinMax { min = 0.2f, max = 0.55f };
            public MinMax randomMainIslandBaseRadius = new MinMax { min = 0.3f, max = 0.6f };
            public MinMax randomMainIslandDeviation = new MinMax { min = 0.1f, max = 0.3f };
            public float extraIslandsDistanceFromShore = 1.5f;
            public MinMax randomExtraIslandDeviation = new MinMax { min = 0.1f, max = 0.2f };
        }

        public class IslandSineWavesLandAssigner : LandAssigner
        {
            public IslandSineWavesLandAssignerConfig config = new IslandSineWavesLandAssignerConfig();
            public IslandSineWavesLandAssigner() : base()
            {
            }

            public override void Assign( Sector sector )
            {
                int NUM_BUMPS = random.Range( config.randomBumpsFrequency.min, config.randomBumpsFrequency.max );
                float startAngle = random.Range( config.randomStartAngle.min, config.randomStartAngle.max );
                float dipAngle = random.Range( config.randomDipAngle.min, config.randomDipAngle.max );
                float dipWidth = random.Range( config.randomDipWidth.min, config.randomDipWidth.max );
                float dipDepth = random.Range( config.randomDipDepth.min, config.randomDipDepth.max );
                float islandRadius = random.Range( config.randomMainIslandBaseRadius.min, config.randomMainIslandBaseRadius.max );
                float islandDeviation = random.Range( config.randomMainIslandDeviation.min, config.randomMainIslandDeviation.max );
                float extraIslandDeviation = random.Range( config.randomExtraIslandDeviation.min, config.randomExtraIslandDeviation.max );

                foreach( Polygon p in sector.polygons )
                {
                    // decide whether a point is land or water. positions are normalized - from -1 to 1
                    var nx = 2 * ( ( float )p.position.x / sectorWidth ) - 1;
                    var ny = 2 * ( ( float )p.position.y / sectorHeight ) - 1;

                    float angle = Mathf.Atan2( ny, nx );

                    float roundness = 0.5f;
                    float distance = Mathf.Max( Mathf.Abs( nx ), Mathf.Abs( ny ) );
                    float elevation = ( distance + new Vector2( nx, ny ).magnitude ) * roundness;

                    // A sine in angle with the bump count as frequency, bent by the cosine term so
                    // the bumps are uneven. The radius swings between islandRadius minus and plus
                    // islandDeviation, for example 0.2 to 0.6 for values of 0.4 and 0.2.
                    float mainIslandRadius = islandRadius + islandDeviation * Mathf.Sin( ( startAngle + NUM_BUMPS * angle + Mathf.Cos( ( NUM_BUMPS + 3 ) * angle ) ) );

                    // Computed before the dip can change the radius, so inside the dip the ring's
                    // inner bound still follows the undipped main radius.
                    float extraIslandsDistanceFromShore = mainIslandRadius * config.extraIslandsDistanceFromShore;

                    // The outer limit of the ring lies between 0.9 minus twice
                    // extraIslandDeviation and 0.9; with a deviation of 0.15 it spans 0.6 to 0.9.
                    // With a main radius of 0.4 the ring starts at 0.4 * 1.5 = 0.6, so outer
                    // islands appear only where this limit passes 0.6.
                    float extraIslandsRadius = 0.9f - extraIslandDeviation - extraIslandDeviation * Mathf.Sin( startAngle + NUM_BUMPS * angle - Mathf.Sin( ( NUM_BUMPS + 2 ) * angle ) );

                    // The ±2π comparisons let a dip that straddles the -π/π seam of Atan2 still
                    // match.
                    if( Mathf.Abs( angle - dipAngle ) < dipWidth
                    || Mathf.Abs( angle - dipAngle + 2 * Mathf.PI ) < dipWidth
                    || Mathf.Abs( angle - dipAngle - 2 * Mathf.PI ) < dipWidth )
                    {
                        mainIslandRadius = extraIslandsRadius = dipDepth;
                    }

                    p.land = ( elevation < mainIslandRadius
                        // extra islands around the main one
                        || ( elevation > extraIslandsDistanceFromShore && elevation < extraIslandsRadius ) );
                }
            }
        }
    }
}
