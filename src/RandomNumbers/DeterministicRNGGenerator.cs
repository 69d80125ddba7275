// A seeded SplitMix64 generator: the same numbers on every platform and after every Restart.
namespace RandomNumbers
{
    public class DeterministicRNGGenerator : RandomNumbersGenerator
    {
        readonly int seed;
        ulong state;

        public DeterministicRNGGenerator(int seed)
        {
            this.seed = seed;
            Restart();
        }

        public override void Restart()
        {
            state = (ulong)(long)seed;
        }

        public override float NextFloat()
        {
            state += 0x9E3779B97F4A7C15UL;
            ulong z = state;
            z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
            z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
            z ^= z >> 31;

            // The top 24 bits give every float step of [0, 1) evenly.
            return (z >> 40) / 16777216f;
        }
    }
}
