/// <summary>
/// Global flags for resource saving and for building and furniture grid placement.
/// </summary>
public static class ToggleEditorSaving {

    public static bool resourceSaving;
    public static bool buildingOnGrid;
    public static bool furnitureOnGrid;
}
