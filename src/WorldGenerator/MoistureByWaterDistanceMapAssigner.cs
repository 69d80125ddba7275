/*
 * Sets corner moisture by distance from fresh water. River and lake corners seed a breadth-first
 * spread in which each hop multiplies moisture by a decay factor, and ocean corners are then
 * overwritten with a fixed value. The start values and the factor are tunable in the serializable
 * config class.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WorldGenerator
{
    namespace MapAssigners
    {
        [System.Serializable]
        public class MoistureByWaterDistanceMapAssignerConfig
        {
            public float startRiverMoisture = 0.5f;
            public float oceanMoisture = 0.4f;
            public float startLakeMoisture = 1f;
            /// <summary>
            /// Must stay at most 1; above it, a neighbour could keep receiving more moisture around
            /// a cycle and the queue would never empty.
            /// </summary>
            public float decreaseMoistureByPolygonMultiplier = 0.5f;
            public MoistureByWaterDistanceMapAssignerConfig()
            {
            }
        }

        public class MoistureByWaterDistanceMapAssigner : MapAssigner
        {
            public MoistureByWaterDistanceMapAssignerConfig config = new MoistureByWaterDistanceMapAssignerConfig();

            public MoistureByWaterDistanceMapAssigner() : base()
            {
            }

            public override void Assign( Sector sector )
            {
                Queue<Corner> bfsQueue = new Queue<Corner>();

                // Fill the bfsQueue with river and lake corners and reset the moisture of all other corners to 0.
                foreach( Corner corner in sector.corners )
                {
                    if( corner.type == CornerType.RIVER )
                    {
                        corner.moisture = config.startRiverMoisture;
                        bfsQueue.Enqueue( corner );
                    }
                    else if( corner.type == CornerType.LAKE )
                    {
                        corner.moisture = config.startLakeMoisture;
                        bfsQueue.Enqueue( corner );
                    }
                    else
                    {
                        // Zero lets any reached corner take the spread value, since a neighbour is
                        // only updated when its moisture rises.
                        corner.moisture = 0;
                    }
                }

                // Traverse the graph by BFS, each step multiplies the moisture by the decrease multiplier
                while( bfsQueue.Count > 0 )
                {
                    var corner = bfsQueue.Dequeue();

                    foreach( var neighbor in corner.neighbors )
                    {
                        float newMoisture = 0;

                        // With the default 0.5, a lake corner at 1 gives 0.5 to its neighbours and
                        // 0.25 two hops out, and a river corner at 0.5 gives 0.25.
                        newMoisture = corner.moisture * config.decreaseMoistureByPolygonMultiplier;

                        if( neighbor.moisture < newMoisture )
                        {
                            neighbor.moisture = newMoisture;
                            bfsQueue.Enqueue( neighbor );
                        }
                    }
                }

                // Set all ocean corners to the ocean moisture
                foreach( Corner corner in sector.corners )
                {
                    // This runs after the spread, so ocean corners end at the fixed value whatever
                    // the spread gave them.
                    if( corner.type == CornerType.OCEAN )
                    {
                        corner.moisture = config.oceanMoisture;
                    }
                }
            }
        }
    }
}
