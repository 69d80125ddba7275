/*
 * Points each inland corner at its lowest neighbour, and the river pass follows these links step
 * by step.
 */
namespace WorldGenerator
{
    namespace MapAssigners
    {
        public class CornerDownslopesAssigner : MapAssigner
        {
            public CornerDownslopesAssigner() : base()
            {
            }

            public override void Assign( Sector sector )
            {
                // Determine downslope paths.
                foreach( Corner corner in sector.corners )
                {
                    // Cleared first so that ocean and beach corners, which are skipped, end with
                    // no downslope.
                    corner.downslope = null;

                    if( corner.type == CornerType.OCEAN || corner.type == CornerType.BEACH )
                    {
                        continue;
                    }

                    foreach( Corner neighbour in corner.neighbors )
                    {
                        // The first neighbour seeds the choice and a lower one replaces it; the
                        // corner's own elevation is never compared, so a corner lower than all its
                        // neighbours still points at the lowest of them.
                        if( corner.downslope == null )
                        {
                            corner.downslope = neighbour;
                        }
                        else if( neighbour.elevation < corner.downslope.elevation ) 
                        {
                            corner.downslope = neighbour;
                        }
                    }
                }
            }
        }
    }
}
