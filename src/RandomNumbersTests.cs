/*
 * Editor context-menu checks for the noise and random-number generators. The speed test evaluates
 * a 512x512 grid of points several times and logs tick counts. The determinism tests build each
 * generator type through its int-seed constructor with a random seed, read a fixed-length
 * sequence, call Restart, and require exactly the same sequence after every restart. They throw on
 * the first mismatch and log a pass message only when every seed and restart matched.
 */
using RandomNumbers;
using System;
using UnityEngine;

public class RandomNumbersTests : MonoBehaviour
{
    [ContextMenu("Test Noises Speed")]
    public void TestNoisesSpeed()
    {
        var perlin = RNG.GetNoise<PerlinProvider>();
        var simplex = RNG.GetNoise<SimplexProvider>();

        TestNoiseSpeed("Perlin", perlin, 10);
        TestNoiseSpeed("Simplex", simplex, 10);
    }

    void TestNoiseSpeed(string name, NoiseProvider noisep, int tries)
    {
        const int size = 512;
        long maxtime = long.MinValue;
        long mintime = long.MaxValue;
        long avg = 0;
        for (int rep = 0; rep < tries; rep++)
        {
            var time = DateTime.Now;
            // The float counters step by 1 from 0 to 511, so each repetition makes 512 * 512 =
            // 262144 Evaluate calls.
            for (float x = 0; x < size; x++)
            {
                for (float y = 0; y < size; y++)
                {
                    noisep.Evaluate(x, y);
                }
            }
            // The elapsed ticks for this repetition, measured from the DateTime taken just before
            // the grid loop.
            var end = time.GetTicksSince();
            avg += end;
            maxtime = end <= maxtime ? maxtime : end;
            mintime = end >= mintime ? mintime : end;
        }
        // Integer division truncates; for example, a total of 1005 ticks over 10 tries logs an
        // average of 100.
        avg /= tries;
        Debug.Log($"{name} {size}x{size} x {tries} min ticks: {mintime}");
        Debug.Log($"{name} {size}x{size} x {tries} max ticks: {maxtime}");
        Debug.Log($"{name} {size}x{size} x {tries} avg ticks: {avg}");
    }

    [ContextMenu("Test Noises Determinity")]
    public void TestNoisesDeterminity()
    {
        TestNoiseDeterminity<PerlinProvider>("Perlin", 50, 50, 50);
        TestNoiseDeterminity<SimplexProvider>("Simplex", 50, 50, 50);
    }

    /// <summary>
    /// The first pass for each seed only records values; every later pass compares against the
    /// values stored by the pass before it.
    /// </summary>
    private void TestNoiseDeterminity<T>(string name, int seeds, int restarts, int numbers) where T : NoiseProvider
    {
        float[] values = new float[numbers];
        for (int seednum = 0; seednum < seeds; seednum++)
        {
            // Range with int arguments excludes the upper bound, so the seed is never
            // int.MaxValue.
            int randomSeed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
            // The type must have a public constructor taking a single int, or CreateInstance
            // throws.
            var provider = Activator.CreateInstance(typeof(T), randomSeed) as NoiseProvider;
            for (int restart = 0; restart < restarts; restart++)
            {
                for (int num = 0; num < numbers; num++)
                {
                    // The y coordinate is the hash of the number's text; it stays the same within
                    // one run, which is all the comparison needs.
                    float value = provider.Evaluate(num, num.ToString().GetHashCode());
                    // Equality is exact float equality, so any drift after Restart fails the test.
                    if (restart != 0 && value != values[num])
                        throw new Exception($"After restart, provider didn't repeat it's results! s {seednum} r {restart} x {num} value {value} vs value {values[num]}");
                    values[num] = value;
                }
                // Restart must put the provider back into the state its seed gave it; the next
                // pass then replays from the start.
                provider.Restart();
            }
        }
        Debug.Log("Test passed!");
    }

    [ContextMenu("Test Randoms Determinity")]
    public void TestRandomsDeterminity()
    {
        // 5 seeds, each read 5 times from a restart, with 5 numbers per read.
        TestRandomDeterminity<DeterministicRNGGenerator>("DeterministincRNG", 5, 5, 5);

    }

    private void TestRandomDeterminity<T>(string name, int seeds, int restarts, int numbers) where T : RandomNumbersGenerator
    {
        float[] values = new float[numbers];
        for (int seednum = 0; seednum < seeds; seednum++)
        {
            int randomSeed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
            var provider = Activator.CreateInstance(typeof(T), randomSeed) as RandomNumbersGenerator;
            for (int restart = 0; restart < restarts; restart++)
            {
                for (int num = 0; num < numbers; num++)
                {
                    // NextFloat advances the generator, so the k-th call of this pass is compared
                    // with the k-th call of the previous pass.
                    float value = provider.NextFloat();
                    if (restart != 0 && value != values[num])
                        throw new Exception($"After restart, provider didn't repeat it's results! s {seednum} r {restart} x {num} value {value} vs value {values[num]}");
                    values[num] = value;
                }
                provider.Restart();
            }
        }
        Debug.Log("Test passed!");
    }
}
