// Seeded simplex noise in 2D, scaled to 0..1.
using System;

namespace RandomNumbers
{
    public class SimplexProvider : NoiseProvider
    {
        /// <summary>
        /// F2 skews a point onto the triangle grid and G2 undoes it; F2 is about 0.366 and G2 about
        /// 0.211.
        /// </summary>
        static readonly float F2 = 0.5f * ((float)Math.Sqrt(3) - 1);
        static readonly float G2 = (3 - (float)Math.Sqrt(3)) / 6;

        static readonly float[,] gradients =
        {
            { 1, 1 }, { -1, 1 }, { 1, -1 }, { -1, -1 },
            { 1, 0 }, { -1, 0 }, { 0, 1 }, { 0, -1 }
        };

        public SimplexProvider(int seed) : base(seed)
        {
        }

        public override float Evaluate(float x, float y)
        {
            // Skew to the simplex grid and find the triangle the point lies in.
            float s = (x + y) * F2;
            double i = Math.Floor(x + s);
            double j = Math.Floor(y + s);
            float t = (float)(i + j) * G2;
            float x0 = (float)(x - (i - t));
            float y0 = (float)(y - (j - t));

            // Picks the middle corner of the triangle: x0 = 0.6, y0 = 0.2 lies in the lower one,
            // so i1 = 1, j1 = 0.
            int i1 = x0 > y0 ? 1 : 0;
            int j1 = 1 - i1;

            // Offsets to the middle corner, and below to the far corner at (1, 1) on the skewed
            // grid.
            float x1 = x0 - i1 + G2;
            float y1 = y0 - j1 + G2;
            float x2 = x0 - 1 + 2 * G2;
            float y2 = y0 - 1 + 2 * G2;

            // Wraps the cell to 0..255 so each lookup below, at most 255 + 1 + 255, stays in the
            // 512-entry table.
            int ii = (int)((long)i & 255);
            int jj = (int)((long)j & 255);

            float n = Corner(permutation[ii + permutation[jj]], x0, y0)
                + Corner(permutation[ii + i1 + permutation[jj + j1]], x1, y1)
                + Corner(permutation[ii + 1 + permutation[jj + 1]], x2, y2);

            // 70 brings the sum to about -1..1.
            return (70f * n + 1f) / 2f;
        }

        static float Corner(int hash, float x, float y)
        {
            // A corner adds nothing once the squared distance reaches 0.5, so only nearby corners
            // count.
            float t = 0.5f - x * x - y * y;
            if (t < 0)
            {
                return 0;
            }

            int g = hash & 7;
            // Raises the falloff to the fourth power before weighting the gradient's dot product
            // with the offset.
            t *= t;
            return t * t * (gradients[g, 0] * x + gradients[g, 1] * y);
        }
    }
}
