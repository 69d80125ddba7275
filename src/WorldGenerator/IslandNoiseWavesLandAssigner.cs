/*
 * Marks each polygon land when its distance from the sector centre is below a radius that varies
 * with angle. Noise sampled along the angle, with the bump count as frequency, raises or lowers
 * that radius. One randomly placed wedge of angles, the dip, pins the radius to a small value to
 * cut a bay. The bump count and angles are drawn once per sector, so every polygon shares one
 * shape.
 */
using Common.Utils;
using UnityEngine;

namespace WorldGenerator
{
    namespace LandAssigners
    {
        [System.Serializable]
        public class IslandNoiseWavesLandAssignerConfig
        {
            public IMinMax bumps = new IMinMax { min = 1, max = 6 };
            public MinMax startAngle = new MinMax { min = 0, max = 2 * Mathf.PI };
            public MinMax dipAngle = new MinMax { min = 0, max = 2 * Mathf.PI };
            public MinMax dipWidth = new MinMax { min = 0.2f, max = 0.7f };
            public float dipStartsFrom = 0.2f;
            public float mainIslandBaseRadius = 0.5f;
            public float mainIslandDeviation = 0.5f;
        }

        public class IslandNoiseWavesLandAssigner : LandAssigner
        {
            public IslandNoiseWavesLandAssignerConfig config = new IslandNoiseWavesLandAssignerConfig();

            public IslandNoiseWavesLandAssigner() : base()
            {
            }

            public override void Assign( Sector sector )
            {
                int NUM_BUMPS = random.Range( config.bumps.min, config.bumps.max );
                float startAngle = random.Range( config.startAngle.min, config.startAngle.max );
                float dipAngle = random.Range( config.dipAngle.min, config.dipAngle.max );
                float dipWidth = random.Range( config.dipWidth.min, config.dipWidth.max );

                foreach( Polygon p in sector.polygons )
                {
                    // decide whether a point is land or water. positions are normalized - from -1 to 1
                    var nx = 2 * ( ( float )p.position.x / sectorWidth ) - 1;
                    var ny = 2 * ( ( float )p.position.y / sectorHeight ) - 1;

                    float angle = Mathf.Atan2( ny, nx );

                    float roundness = 0.5f;
                    float distance = Mathf.Max( Mathf.Abs( nx ), Mathf.Abs( ny ) );
                    // Averages the square and circular distance: 0 at the centre, 1 at the edge
                    // midpoints and about 1.21 at the sector corners.
                    float elevation = ( distance + new Vector2( nx, ny ).magnitude ) * roundness;

                    float mainIslandRadius = config.mainIslandBaseRadius + config.mainIslandDeviation * noise.Evaluate( 0, ( startAngle + NUM_BUMPS * angle ) * 1000 );


                    // Atan2 gives -π..π while dipAngle comes from 0..2π, and the ±2π variants
                    // cover the wrap. With dipAngle 6.0 and angle -0.2 the plain difference is
                    // 6.2, but adding 2π gives about 0.08, which is inside any width of 0.2 or
                    // more.
                    if( Mathf.Abs( angle - dipAngle ) < dipWidth
                    || Mathf.Abs( angle - dipAngle + 2 * Mathf.PI ) < dipWidth
                    || Mathf.Abs( angle - dipAngle - 2 * Mathf.PI ) < dipWidth )
                    {
                        mainIslandRadius = config.dipStartsFrom;
                    }

                    p.land = ( elevation < mainIslandRadius );
                }
            }
        }
    }
}
