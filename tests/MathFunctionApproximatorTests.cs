/*
 * With three points tabulated from 0 in steps of 0.5, GetClosest gives the nearest point's power
 * of two: 0.7 gives 2^0.5 and 5 gives 2^1.
 */
using Xunit;

public class MathFunctionApproximatorTests
{
    [Fact]
    public void AnswersWithThePowerOfTwoAtTheNearestTabulatedPoint()
    {
        MathFunctionApproximator approximator = new MathFunctionApproximator();
        approximator.CalculateValues(3, 0, 0.5f);

        Assert.Equal(1.41421f, approximator.GetClosest(0.7f), 4);
        Assert.Equal(2f, approximator.GetClosest(5f), 4);
    }
}
