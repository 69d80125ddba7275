/*
 * Tabulates 2 to the power x at evenly stepped points, then answers with the value stored for the
 * nearest tabulated point.
 */
using System.Collections.Generic;
using UnityEngine;

public class MathFunctionApproximator
{
    Dictionary<float, float> values = new Dictionary<float, float>();

    public void CalculateValues(int number, float start, float step)
    {
        var point = start;

        for (int i = 0; i < number; i++)
        {
            values.Add(point, Mathf.Pow(2, point));
            point += step;
        }
    }

    public float GetClosest(float val)
    {
        float closestValue = 0;
        float min = float.MaxValue;

        foreach (var item in values)
        {
            // With start 0, step 0.5 and number 3, GetClosest(0.7) picks key 0.5 (distance 0.2
            // against 0.3) and returns about 1.414; on a tie the first key seen is kept.
            var diff = Mathf.Abs(item.Key - val);

            if (diff < min)
            {
                closestValue = item.Key;
                min = diff;
            }
        }

        return values[closestValue];
    }
}
