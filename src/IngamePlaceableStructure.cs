// The IngamePlaceable a placed building piece gets (StructureGenerator adds it).
public class IngamePlaceableStructure : IngamePlaceable
{
}
