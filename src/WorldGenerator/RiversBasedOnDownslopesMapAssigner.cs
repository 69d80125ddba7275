/*
 * Places a random number of rivers per sector. For each river it samples random corners until it
 * finds a land corner whose elevation lies strictly inside the configured start range. It then
 * follows the downslope links, marking each visited corner as river and the edge to its downslope
 * as river.
 */
using Common.Utils;
using UnityEngine;

namespace WorldGenerator
{
    namespace MapAssigners
    {
        [System.Serializable]
        public class RiversBasedOnDownslopesMapAssignerConfig
        {
            public IMinMax randomRivers = new IMinMax{ min = 5, max = 15 };
            public MinMax riverStartElevation = new MinMax{ min = 0.3f, max = 0.9f };
            public RiversBasedOnDownslopesMapAssignerConfig()
            {
            }
        }

        public class RiversBasedOnDownslopesMapAssigner : MapAssigner
        {
            public RiversBasedOnDownslopesMapAssignerConfig config = new RiversBasedOnDownslopesMapAssignerConfig();

            public RiversBasedOnDownslopesMapAssigner() : base()
            {
            }

            public override void Assign( Sector sector )
            {
                int riverCount = random.Range( config.randomRivers.min, config.randomRivers.max ); //5, 15;
                // One shared bound for both the search for a start corner and the length of a
                // single river walk.
                int findTriesCount = 50;

                for( int s = 0; s < riverCount; s++ )
                {
                    int count = 0;
                    Corner corner = null;
                    // try findTriesCount times to find proper place for a river on a map
                    bool found = false;

                    // find try
                    do
                    {
                        // find random corner
                        corner = sector.corners[ random.Range( 0, sector.corners.Length ) ];
                        // vertical coordinate of a corner is important for water calculations, so start channels from higher up the mountains
                        found = corner.type == CornerType.LAND && corner.elevation > config.riverStartElevation.min && corner.elevation < config.riverStartElevation.max;

                        // found a proper corner, stop trying
                        if( found )
                            break;
                    } while( count++ < findTriesCount );

                    // new river cannot be placed :( skip this pond :(
                    if( !found )
                    {
                        Debug.Log( "Couldn't find proper place for a river in " + findTriesCount + " tries!" );
                    }
                    else
                    {
                        // start placing river from this corner
                        // traverse down the mesh using corner.downslope property

                        count = 0;
                        
                        // The walk ends at a corner with no downslope, at a corner already marked
                        // river (which joins this river to an earlier one), or after 50 steps,
                        // since count++ compares before adding. The do-while search above, by the
                        // same rule, makes up to 51 draws.
                        while( corner != null && corner.type != CornerType.RIVER && count++ < findTriesCount )
                        {
                            // Read before the type is overwritten on the next line; after that the
                            // corner would always look like river.
                            bool cornerIsLake = corner.type == CornerType.LAKE;
                            // Marking the corner before moving on also ends the walk if the
                            // downslope links lead back to a corner this river has already
                            // visited.
                            corner.type = CornerType.RIVER;

                            // there must be an edge linking corner with it's downslope
                            if( corner.downslope != null )
                            {
                                Edge lookupRiver = sector.LookupEdgeFromCorner( corner, corner.downslope );

                                bool downslopeIsLake = corner.downslope.type == CornerType.LAKE;

                                // make sure the found edge is not water-to-land edge
                                if( lookupRiver.type != EdgeType.BEACH )
                                {
                                    // don't create the river if make the edge between lake and river corner
                                    if( !cornerIsLake || !downslopeIsLake )
                                    {
                                        // The edge becomes river only when it is not a beach edge
                                        // and at least one end was not a lake, so a link between
                                        // two lake corners stays as it is.
                                        lookupRiver.type = EdgeType.RIVER;
                                    }
                                }
                            }

                            corner = corner.downslope;
                        }
                    }
                }
            }
        }
    }
}
