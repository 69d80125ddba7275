/*
 * Base for passes that rewrite a sector's corners, edges or polygons. Prepare stores the sector
 * size, random generator, noise source and pixel colour provider in protected fields, and it must
 * run before Assign because subclasses read those fields there.
 */
using RandomNumbers;
using UnityEngine;

namespace WorldGenerator
{
    namespace MapAssigners
    {
        public abstract class MapAssigner
        {
            protected int sectorWidth;
            protected int sectorHeight;

            protected PixelColorsProvider provider;
            protected RandomNumbersGenerator random;
            protected NoiseProvider noise;

            protected MapAssigner()
            {
            }

            public void Prepare( int width, int height, RandomNumbersGenerator random, NoiseProvider noise, PixelColorsProvider prov )
            {
                this.sectorWidth = width;
                this.sectorHeight = height;
                this.random = random;
                this.noise = noise;
                this.provider = prov;
            }
            
            public abstract void Assign( Sector sector );
        }
    }
}
