/*
 * Base for passes that decide which polygons are land. Prepare stores the sector size, random
 * generator and noise source, and it must run before Assign because subclasses read them there.
 */
using RandomNumbers;

namespace WorldGenerator
{
    namespace LandAssigners
    {
        public abstract class LandAssigner
        {
            protected int sectorWidth;
            protected int sectorHeight;
            protected RandomNumbersGenerator random;
            protected NoiseProvider noise;
            
            protected LandAssigner()
            {
            }

            public void Prepare( int width, int height, RandomNumbersGenerator random, NoiseProvider noise )
            {
                this.sectorWidth = width;
                this.sectorHeight = height;
                this.random = random;
                this.noise = noise;
            }

            public abstract void Assign( Sector sector );
        }
    }
}
