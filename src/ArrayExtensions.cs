// Scaling of height grids in place; the array is handed back for chained use.
public static class ArrayExtensions
{
    public static float[,] MultiplyScalar(this float[,] values, float scalar)
    {
        for (int x = 0; x < values.GetLength(0); x++)
        {
            for (int y = 0; y < values.GetLength(1); y++)
            {
                values[x, y] *= scalar;
            }
        }

        return values;
    }
}
