// The tools the player holds while working; a tool's name is also the name of its sound effect.
public enum PlayerTool
{
    WateringCan,
    Axe,
    Pickaxe,
    Sickle
}
