/*
 * Pairs an upgrade item with the amount of it needed.
 */
using Equipment;

public class PlaceableUpgradeCost
{
    public Item item;

    public int cost;
}
