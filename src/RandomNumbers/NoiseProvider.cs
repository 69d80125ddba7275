// Base for the game's seeded 2D noises: Evaluate gives about 0..1 and depends only on the seed
// and the point.
namespace RandomNumbers
{
    public abstract class NoiseProvider
    {
        readonly int seed;
        // The lattice hash: a seeded shuffle of 0..255, written twice so that i + 1 needs no wrap.
        protected int[] permutation = new int[512];

        protected NoiseProvider(int seed)
        {
            this.seed = seed;
            Restart();
        }

        public abstract float Evaluate(float x, float y);

        public virtual void Restart()
        {
            var random = new DeterministicRNGGenerator(seed);
            int[] values = new int[256];

            for (int i = 0; i < 256; i++)
            {
                values[i] = i;
            }
            for (int i = 255; i > 0; i--)
            {
                int j = random.Range(0, i + 1);
                int swap = values[i];
                values[i] = values[j];
                values[j] = swap;
            }
            for (int i = 0; i < 512; i++)
            {
                permutation[i] = values[i & 255];
            }
        }
    }
}
