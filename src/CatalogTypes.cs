// Categories of the catalog screen; Editor holds every structure and is shown only in the editor.
public enum CatalogTypes
{
    Decorations,
    Furniture,
    Plants,
    Editor
}
