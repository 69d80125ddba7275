/*
 * Replaces each corner's moisture with its rank among all corners divided by the corner count, so
 * values spread evenly from 0 to just below 1. It then applies the replaceable
 * moistureRedistribution function, which by default returns its input.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WorldGenerator
{
    namespace MapAssigners
    {
        public class MoistureRedistributionMapAssigner : MapAssigner
        {
            public delegate float MoistureRedistributionFunction( float normalizedMoisture );
            public MoistureRedistributionFunction moistureRedistribution = ( float v ) => { return v; };
            
            public MoistureRedistributionMapAssigner() : base()
            {
            }

            public override void Assign( Sector sector )
            {
                List<Corner> corners = new List<Corner>( sector.corners );

                corners.Sort( ( Corner a, Corner b ) => { return (int)Mathf.Sign( a.moisture - b.moisture ); } );
                
                for( int i = 0; i < sector.corners.Length; i++ )
                {
                    var corner = corners[i];
                    // Four corners get 0, 0.25, 0.5 and 0.75 from driest to wettest, however close
                    // their raw values were.
                    corner.moisture = ( float )i / sector.corners.Length;
                    corner.moisture = moistureRedistribution( corner.moisture );
                }
            }
        }
    }
}
