// Where the game gets its seeded generators and noises.
using System;

namespace RandomNumbers
{
    public static class RNG
    {
        public static RandomNumbersGenerator GetRandom(int seed)
        {
            return new DeterministicRNGGenerator(seed);
        }

        public static NoiseProvider GetNoise(int seed)
        {
            return new PerlinProvider(seed);
        }

        public static T GetNoise<T>() where T : NoiseProvider
        {
            // Passes 0 as the single constructor argument, so T needs a public int constructor and
            // every noise made here has seed 0.
            return (T)Activator.CreateInstance(typeof(T), 0);
        }
    }
}
