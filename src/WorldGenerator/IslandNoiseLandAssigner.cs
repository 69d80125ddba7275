/*
 * Marks each polygon land or water by scaling a noise sample with the square of its distance from
 * the sector centre. Positions map to -1..1, and the distance averages the square and circular
 * norms. Land is wherever the product falls below islandAnchor, so the centre, at distance 0, is
 * always land.
 */
using UnityEngine;

namespace WorldGenerator
{
    namespace LandAssigners
    {
        public class IslandNoiseLandAssigner : LandAssigner
        {
            public float islandAnchor = 0.2f;
            public float perlinScale = 500;

            public IslandNoiseLandAssigner() : base()
            {
            }

            public override void Assign( Sector sector )
            {
                foreach( Polygon p in sector.polygons )
                {
                    var polygonNormalizedPosition = new { x = 2 * ( ( float )p.position.x / sectorWidth ) - 1, y = 2 * ( ( float )p.position.y / sectorHeight ) - 1 };

                    float roundness = 0.5f;
                    float distance = Mathf.Max( Mathf.Abs( polygonNormalizedPosition.x ), Mathf.Abs( polygonNormalizedPosition.y ) );
                    float elevation = ( distance + new Vector2( polygonNormalizedPosition.x, polygonNormalizedPosition.y ).magnitude ) * roundness;

                    // Shifting to 0..2 and multiplying by perlinScale samples the noise over 0 to
                    // 1000 with the default scale.
                    float noiseValue = noise.Evaluate( ( polygonNormalizedPosition.x + 1 ) * perlinScale, ( polygonNormalizedPosition.y + 1 ) * perlinScale );

                    p.land = ( noiseValue * elevation * elevation ) < islandAnchor;
                }
            }
        }
    }
}
