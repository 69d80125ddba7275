// Categories of resource-generating placeables (Buildings: the others); the value indexes
// PassiveResourceGeneratorsManager.spriteForCategory.
public enum PlaceableTypes
{
    Production,
    Animals,
    Fields,
    Buildings
}
