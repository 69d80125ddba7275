// Seeded gradient (Perlin) noise in 2D, scaled to 0..1.
using System;

namespace RandomNumbers
{
    public class PerlinProvider : NoiseProvider
    {
        public PerlinProvider(int seed) : base(seed)
        {
        }

        public override float Evaluate(float x, float y)
        {
            double fx = Math.Floor(x);
            double fy = Math.Floor(y);
            // Masking the long with 255 wraps the cell onto the 256-entry lattice, negatives
            // included (-1 & 255 = 255), so the index plus one still lands inside the 512-entry
            // table.
            int xi = (int)((long)fx & 255);
            int yi = (int)((long)fy & 255);
            float xf = (float)(x - fx);
            float yf = (float)(y - fy);

            float u = Fade(xf);
            float v = Fade(yf);

            // Each corner's hash reads the table twice; permutation[xi] is at most 255, so adding
            // yi + 1 stays below 512.
            int aa = permutation[permutation[xi] + yi];
            int ab = permutation[permutation[xi] + yi + 1];
            int ba = permutation[permutation[xi + 1] + yi];
            int bb = permutation[permutation[xi + 1] + yi + 1];

            // Blends the corner contributions along x by u, and the two results are then blended
            // along y by v.
            float x1 = Lerp(Gradient(aa, xf, yf), Gradient(ba, xf - 1, yf), u);
            float x2 = Lerp(Gradient(ab, xf, yf - 1), Gradient(bb, xf - 1, yf - 1), u);

            // The 2D gradient sum stays within about -1..1.
            return (Lerp(x1, x2, v) + 1f) / 2f;
        }

        static float Fade(float t)
        {
            // Gives 6t^5 - 15t^4 + 10t^3, flat at 0 and 1 so cells join smoothly; t = 0.5 gives
            // 0.5.
            return t * t * t * (t * (t * 6 - 15) + 10);
        }

        static float Lerp(float a, float b, float t)
        {
            return a + t * (b - a);
        }

        static float Gradient(int hash, float x, float y)
        {
            // The low three bits pick one of eight directions, dotted with the offset from that
            // corner.
            switch (hash & 7)
            {
                case 0: return x + y;
                case 1: return -x + y;
                case 2: return x - y;
                case 3: return -x - y;
                case 4: return x;
                case 5: return -x;
                case 6: return y;
                default: return -y;
            }
        }
    }
}
