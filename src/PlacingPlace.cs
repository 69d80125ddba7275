// Where a structure is put by the player: on the terrain grid (StructurePlacerModule) or freely
// on the terrain and other structures (FurniturePlacingModule).
public enum PlacingPlace
{
    Terrain,
    Furniture
}
