/// <summary>
/// Returns the next lower SizeClass value, or SizeClass.Small when the value is already the lowest.
/// </summary>
public static class SizeClassOperator
{
    public static SizeClass GetSmaller(SizeClass sizeClass)
    {
        int idx = (int)sizeClass;

        if (idx == 0)
        {
            return SizeClass.Small;
        }
        
        return (SizeClass)(--idx);
    }
}
