// The HUD's buttons and the gameplay modules it can show, as views and prefabs name them.
namespace Menu
{
    public enum GameplayButtons
    {
        BagMenu,
        PauseMenu,
        Catalog,
        Map,
        Build,
        Manage,
        TestWorld,
        Walk,
        DebugFly,
        Fly,
        FlyUp,
        FlyDown,
        Jump,
        AnalogPlaceChanger,
        CameraFirst,
        CameraThird,
        IsometricCamera,
        DebugRemoveAds
    }
}

public enum GameplayModules
{
    NONE,
    Farming,
    FurniturePlacing,
    GeneratingStructure,
    Riding,
    StructurePlacing,
    TerrainEditing,
    ConstructionSite,
    Interaction,
    MinigameInteraction,
    MobInteraction,
    StructurePickup
}
