/*
 * Gives every corner a height equal to a weighted distance from the sector border, spreading
 * outward breadth-first from border corners set to zero. A corner is queued again whenever a
 * cheaper path lowers its height, so the loop settles on the minimum over all paths.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WorldGenerator
{
    namespace MapAssigners
    {
        public class ElevationByDistanceMapAssigner : MapAssigner
        {
            public ElevationByDistanceMapAssigner() : base()
            {
            }

            public override void Assign( Sector sector )
            {
                const float inf = float.PositiveInfinity;

                Queue<Corner> queue = new Queue<Corner>();

                foreach (Corner corner in sector.corners )
                {
                    if( corner.border )
                    {
                        corner.elevation = 0f;
                        queue.Enqueue( corner );
                    }
                    else
                    {
                        // Infinity marks unreached corners so that any first path lowers them;
                        // corners that no path reaches keep it.
                        corner.elevation = inf;
                    }
                }

                while( queue.Count > 0 )
                {
                    var corner = queue.Dequeue();
                    
                    foreach( var neighbour in corner.neighbors )
                    {
                        // This is the cost of stepping onto the neighbour: land adds 1.01 per step
                        // and lake 0.21, while beach is pinned to the water height and ocean to
                        // zero. From a border corner at 0, two land steps give 1.01 and then 2.02.
                        float newElevation = 0.01f + corner.elevation;

                        if (neighbour.type == CornerType.BEACH) 
                        {
                             newElevation = sector.normalizedWaterHeight; 
                        }
                        else if( neighbour.type == CornerType.OCEAN )
                        {
                            newElevation = 0f;
                        }
                        else if (neighbour.type == CornerType.LAKE) 
                        {
                            newElevation += 0.2f;
                        }
                        else
                        {
                            newElevation += 1;
                        }


                        if( newElevation < neighbour.elevation )
                        {
                            neighbour.elevation = newElevation;
                            queue.Enqueue( neighbour );
                        }
                    }
                }
            }
        }
    }
}
