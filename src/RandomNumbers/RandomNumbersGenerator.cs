// Base for the game's seeded random number generators: the same seed, or a Restart, replays the
// same numbers.
namespace RandomNumbers
{
    public abstract class RandomNumbersGenerator
    {
        // A number in [0, 1).
        public abstract float NextFloat();

        // Back to the state the seed gave.
        public abstract void Restart();

        public float Range(float min, float max)
        {
            return min + (max - min) * NextFloat();
        }

        // min inclusive, max exclusive; min when the range is empty.
        public int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }

            return (int)(min + (long)((max - (long)min) * (double)NextFloat()));
        }
    }
}
