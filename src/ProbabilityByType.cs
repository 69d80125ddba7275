// The chance of each structure type in one cell of GridRandomStructureProvider; the chance left
// over (up to 1) leaves the cell empty (Structures.Type.NONE).
using System;
using System.Collections.Generic;
using RandomNumbers;

[Serializable]
public class ProbabilityByType
{
    [Serializable]
    public class TypeProbability
    {
        public Structures.Type type;
        public float probability;
    }

    public List<TypeProbability> probabilities = new List<TypeProbability>();

    public Structures.Type GetRandom(RandomNumbersGenerator rng)
    {
        float value = rng.Range(0f, 1f);
        float sum = 0;
        foreach (TypeProbability entry in probabilities)
        {
            sum += entry.probability;
            if (value < sum)
            {
                return entry.type;
            }
        }
        return Structures.Type.NONE;
    }
}
