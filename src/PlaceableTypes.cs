// Categories of resource-generating placeables; the value indexes
// PassiveResourceGeneratorsManager.spriteForCategory.
public enum PlaceableTypes
{
    Production,
    Animals,
    Fields
}
