// Size classes of structure groups; WorldCreatorConfig gives each its rect size.
public enum SizeClass
{
    Small,
    Medium,
    Big
}
