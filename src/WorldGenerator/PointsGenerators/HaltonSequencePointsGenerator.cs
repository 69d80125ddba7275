// Evenly spread polygon centres from the Halton sequence in bases 2 and 3. It starts at (0, 0), so
// the first polygon is in the sector's corner, out at sea, where the ocean fill starts.
using RandomNumbers;

namespace WorldGenerator
{
    namespace PointsGenerators
    {
        public class HaltonSequencePointsGenerator : PointsGenerator
        {
            public int pointsCount = 100;

            public override Vector2i[] Generate(int width, int height, RandomNumbersGenerator random)
            {
                Vector2i[] points = new Vector2i[pointsCount];
                for (int i = 0; i < pointsCount; i++)
                {
                    points[i] = new Vector2i((int)(Halton(i, 2) * width), (int)(Halton(i, 3) * height));
                }

                return points;
            }

            static float Halton(int index, int radix)
            {
                float result = 0f;
                float fraction = 1f / radix;

                while (index > 0)
                {
                    result += (index % radix) * fraction;
                    index /= radix;
                    fraction /= radix;
                }

                return result;
            }
        }
    }
}
