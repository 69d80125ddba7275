// Base for the makers of the polygon centres of a sector.
using RandomNumbers;

namespace WorldGenerator
{
    namespace PointsGenerators
    {
        public abstract class PointsGenerator
        {
            public abstract Vector2i[] Generate(int width, int height, RandomNumbersGenerator random);
        }
    }
}
