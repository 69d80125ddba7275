// A structure asset that can stand in the world: a single StructureInfo or a StructureGroup. It
// names its pieces, chooses the module that places it and puts a saved instance back.
using Common.Managers;
using Equipment;
using Menu;
using UnityEngine;

public abstract class BaseStructure : WorldRepresentation
{
    public string structName;
    public Vector3 size;
    public Structures.TerrainEffect terrainEffect;
    public Sprite graphic;
    public CatalogTypes catalogType;
    public ItemEntry structureCost;

    public virtual string GetStructureName(int index)
    {
        return structName;
    }

    // Furniture is held in front of the player; everything else goes on the terrain grid.
    public virtual GameplayModules GetPlacingModule()
    {
        StructureInfo info = this as StructureInfo;
        if (info != null && info.placeMode == PlacingPlace.Furniture)
        {
            return GameplayModules.FurniturePlacing;
        }
        return GameplayModules.StructurePlacing;
    }

    public override void OnEnablePlacing(PlaceableObject placeable, bool constructionSite = true, bool spawningObject = false, bool pickup = false)
    {
        FurniturePlacingModuleStartData startData = new FurniturePlacingModuleStartData
        {
            placeable = placeable,
            constructionSite = constructionSite,
            isSpawningObject = spawningObject,
            pickedUp = pickup
        };
        if (GetPlacingModule() == GameplayModules.FurniturePlacing)
        {
            FurniturePlacingModule.ActivateMode(this, startData);
        }
        else
        {
            StructurePlacerModule.ActivateMode(this, startData);
        }
    }

    // Puts an instance that was taken out of its chunk (a picked up structure) back there.
    public virtual void Place(ChunkIndex chunkIndex, StructureInstanceData data)
    {
        Rect? affected = data.GetStructureAffectedPositions();
        AffectedRegion region = new AffectedRegion(data, affected.HasValue ? affected.Value : new Rect(data.placePosition, Vector2.zero));
        Structures.StructureGenerator generator = WorldSupervisor.instance.chunkCreator.TryToGetChunk(chunkIndex).structureGenerator;
        generator.AddStructure(region, new Bounds(), false, data);
        generator.ForcePlaceStructure(data);
    }

    public override string GetTranslatedName()
    {
        return Manager.Get<TranslationsManager>().GetText("structure." + structName.ToLower(), structName);
    }

    public override Sprite GetIcon()
    {
        return graphic;
    }
}
