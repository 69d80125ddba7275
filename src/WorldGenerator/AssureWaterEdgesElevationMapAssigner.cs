/*
 * Splits every edge whose two corners are beach and whose two polygons are both ocean, inserting a
 * new corner at the edge's midpoint. The new corner and the new second half-edge are added to both
 * polygons' corner and edge lists. The original edge is then shortened so it ends at the new
 * corner.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WorldGenerator
{
    namespace MapAssigners
    {
        public class AssureWaterEdgesElevationMapAssigner : MapAssigner
        {
            public AssureWaterEdgesElevationMapAssigner() : base()
            {
            }

            public override void Assign( Sector sector )
            {
                foreach( Edge edge in sector.edges )
                {
                    if( edge.corner1.type == CornerType.BEACH && edge.corner2.type == CornerType.BEACH 
                        && edge.polygon1.biomeID == provider.GetOceanID() && edge.polygon2.biomeID == provider.GetOceanID() )
                    {
                        Corner corner = new Corner() { touchingPolygons = new HashSet<Polygon>{ edge.polygon1, edge.polygon2 } };

                        // new corner sits midway between the original ones
                        corner.position = (edge.corner1.position + edge.corner2.position) / 2;
                        corner.moisture = edge.corner1.moisture;
                        // Half the average of the two end heights: ends at 0.3 and 0.5 give 0.8 /
                        // 4 = 0.2, so the midpoint sits lower than either end.
                        corner.elevation = (edge.corner1.elevation + edge.corner2.elevation) / 4;

                        edge.polygon1.corners.Add( corner );
                        edge.polygon2.corners.Add( corner );

                        Edge newEdge = new Edge();
                        newEdge.polygon1 = edge.polygon1;
                        newEdge.polygon2 = edge.polygon2;
                        newEdge.polygon1.edges.Add( newEdge );
                        newEdge.polygon2.edges.Add( newEdge );

                        newEdge.corner1 = corner;
                        // This must read edge.corner2 before the line below overwrites it, or the
                        // new half would run from the new corner back to itself.
                        newEdge.corner2 = edge.corner2;

                        edge.corner2 = corner;
                    }
                }
            }
        }
    }
}
