// Kinds of items; the lower-case name starts an item's default translation key ("resource.wood").
namespace Equipment
{
    public enum ItemTypes
    {
        Resource,
        Object
    }
}
