// The catalog: the structures the player can place from the inventory, by category, with a
// sprite and a debug color per category (both indexed by the CatalogTypes value).
using System.Collections.Generic;
using Common.Managers;
using UnityEngine;

/// <summary>
/// Structures from catalogStructures are filed under their own catalogType. AddListToCategory can
/// file more under any category.
/// </summary>
public class CatalogManager : Manager
{
    public List<BaseStructure> catalogStructures = new List<BaseStructure>();
    public Sprite[] spriteForCategory = new Sprite[0];
    public Color[] debugColors = new Color[0];

    /// <summary>
    /// Stays null until CheckCategories first runs. Every public reader calls CheckCategories, so
    /// the order of calls to Init does not matter.
    /// </summary>
    private Dictionary<CatalogTypes, List<BaseStructure>> structuresByCategory;

    public override void Init()
    {
        CheckCategories();
    }

    private void CheckCategories()
    {
        // Built once. Later edits to catalogStructures are not picked up, and only
        // AddListToCategory adds afterwards.
        if (structuresByCategory != null)
        {
            return;
        }
        structuresByCategory = new Dictionary<CatalogTypes, List<BaseStructure>>();
        foreach (BaseStructure structure in catalogStructures)
        {
            AddToCategory(structure.catalogType, structure);
        }
    }

    private void AddToCategory(CatalogTypes type, BaseStructure structure)
    {
        if (structure == null)
        {
            return;
        }
        List<BaseStructure> list;
        if (!structuresByCategory.TryGetValue(type, out list))
        {
            list = new List<BaseStructure>();
            structuresByCategory[type] = list;
        }
        // Keeps a structure out of the same list twice. It can still sit in several categories.
        if (!list.Contains(structure))
        {
            list.Add(structure);
        }
    }

    /// <summary>
    /// The given type overrides each structure's own catalogType.
    /// </summary>
    public void AddListToCategory(CatalogTypes type, List<BaseStructure> structures)
    {
        CheckCategories();
        foreach (BaseStructure structure in structures)
        {
            AddToCategory(type, structure);
        }
    }

    // The categories that hold structures, in enum order.
    public List<CatalogTypes> GetCategories()
    {
        CheckCategories();
        List<CatalogTypes> categories = new List<CatalogTypes>();
        foreach (CatalogTypes type in System.Enum.GetValues(typeof(CatalogTypes)))
        {
            if (structuresByCategory.ContainsKey(type) && structuresByCategory[type].Count > 0)
            {
                categories.Add(type);
            }
        }
        return categories;
    }

    public List<BaseStructure> GetStructuresForCategory(CatalogTypes type)
    {
        CheckCategories();
        List<BaseStructure> list;
        if (structuresByCategory.TryGetValue(type, out list))
        {
            // Returns the stored list itself, so a caller that edits it changes the catalog.
            return list;
        }
        // An unknown category gets a fresh empty list that is not stored.
        return new List<BaseStructure>();
    }

    public Sprite GetSpriteForCategory(CatalogTypes type)
    {
        // Indexes by the enum's number, from Decorations 0 to Editor 3. A shorter array gives
        // null.
        return spriteForCategory.Length > (int)type ? spriteForCategory[(int)type] : null;
    }

    // A color that tells the categories apart where art is missing.
    public Color GetDebugColor(CatalogTypes type)
    {
        if (debugColors.Length > (int)type)
        {
            return debugColors[(int)type];
        }
        // With four categories, t = index / 4. Plants (2) gives (0.5, 0.5, 0.5), and Editor (3)
        // gives (0.75, 0.25, 0.5).
        float t = (float)(int)type / System.Enum.GetValues(typeof(CatalogTypes)).Length;
        return new Color(t, 1f - t, 0.5f);
    }
}
