/*
 * Scales corner heights into a 0 to 1 range by dividing by the highest height, but never by less
 * than 4. Each result then passes through the replaceable elevationRedistribution function, which
 * by default returns its input.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WorldGenerator
{
    namespace MapAssigners
    {
        public class ElevationRedistributionMapAssigner : MapAssigner
        {
            public delegate float ElevationRedistributionFunction( float value );
            public ElevationRedistributionFunction elevationRedistribution = ( float v ) => { return v; };

            public ElevationRedistributionMapAssigner() : base()
            {
            }

            public override void Assign( Sector sector )
            {
                float elevationMax = 4f;

                List<Corner> corners = new List<Corner>( sector.corners );

                // Ascending order puts the highest corner last, where the maximum below reads it;
                // ties fall back to the x coordinate.
                corners.Sort( ( Corner a, Corner b ) => 
                { 
                    if( a.elevation != b.elevation )
                    {
                        return (int)Mathf.Sign( a.elevation - b.elevation );
                    }

                    return a.position.x - b.position.x;
                });

                // With a peak of 8, a corner at 2 becomes 0.25; if every height is below 4 the
                // divisor stays 4, so that corner becomes 0.5.
                elevationMax = Mathf.Max( elevationMax, corners[ corners.Count - 1 ].elevation );
                
                for( int i = 0; i < sector.corners.Length; i++ )
                {
                    var corner = corners[i];
                    corner.elevation /= elevationMax;
                    corner.elevation = elevationRedistribution( corner.elevation );
                }
            }
        }
    }
}
