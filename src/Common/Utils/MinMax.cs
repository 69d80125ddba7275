// A range of floats (MinMax) or ints (IMinMax) that a config draws a value from.
namespace Common.Utils
{
    [System.Serializable]
    public class MinMax
    {
        public float min;
        public float max;
    }

    [System.Serializable]
    public class IMinMax
    {
        public int min;
        public int max;
    }
}
