/*
 * Serializable save record of a placeable's name, level and owned count.
 */
using System;
using Equipment;

[Serializable]
public class PlayerSavedPlaceable
{
    public string placeableName;

    public int currentLevel;

    public int currentOwned;
}
