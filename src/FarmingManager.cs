/*
 * Keeps the farming seed catalog. Serialized templates in possibleSeeds are cloned with
 * Instantiate into allSeeds, either during Init or on the first lookup if that comes earlier, and
 * lookups hand out those clones.
 */
using UnityEngine;
using Common;
using Common.Managers;
using System.Collections.Generic;

public class FarmingManager : Manager
{

    [SerializeField] private List<FarmingSeed> possibleSeeds;

    private List<FarmingSeed> allSeeds;
    private bool seedsLoaded = false;


    public override void Init()
    {
        if (!seedsLoaded)
        {
            LoadSeeds();
        }
    }

	public void LoadSeeds()
	{
	    // Each call builds a new list of fresh clones, so calling again drops this manager's
	    // references to the earlier ones.
	    allSeeds = new List<FarmingSeed>();

        foreach (FarmingSeed seedTemplate in possibleSeeds)
        {
            FarmingSeed seedCopy = Instantiate(seedTemplate);
            allSeeds.Add(seedCopy);
        }

        seedsLoaded = true;
    }

    public FarmingSeed GetTestSeed()
    {
        // Returns the template itself, not a clone. An empty possibleSeeds throws
        // ArgumentOutOfRangeException.
        return possibleSeeds[0];
    }


    public FarmingSeed GetSeedByName(string name)
    {
        if (!seedsLoaded)
        {
            LoadSeeds();
        }

        foreach (FarmingSeed seed in allSeeds)
        {
            // The match is exact and case-sensitive. The first seed in list order wins, and null
            // is returned when no name matches.
            if (seed.item.itemName.Equals(name))
            {
                return seed;
            }
        }

        return null;
    }


    public List<FarmingSeed> GetAllSeeds()
    {
        if (!seedsLoaded)
        {
            LoadSeeds();
        }

        return allSeeds;
    }
}
