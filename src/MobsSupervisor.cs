// The world's catalogue of mobs: looks kinds up by name or picks one for a biome, and makes the
// mob objects.
using System.Collections.Generic;
using Mobs;
using UnityEngine;
using WorldGenerator;

public class MobsSupervisor : MonoBehaviour
{
    public MobList mobList;

    private Dictionary<string, MobInfo> nameToInfo;
    private Dictionary<PixelColorsProvider.PixelType, List<MobInfo>> mobsForBioms;

    private void InitDictionaries()
    {
        if (nameToInfo != null)
            return;
        nameToInfo = new Dictionary<string, MobInfo>();
        mobsForBioms = new Dictionary<PixelColorsProvider.PixelType, List<MobInfo>>();
        foreach (MobInfo info in mobList.possibleMobs)
        {
            nameToInfo[info.mobName] = info;
            foreach (PixelColorsProvider.PixelType biom in info.bioms)
            {
                if (!mobsForBioms.ContainsKey(biom))
                    mobsForBioms[biom] = new List<MobInfo>();
                mobsForBioms[biom].Add(info);
            }
        }
    }

    public MobInfo GetInfoByName(string name)
    {
        InitDictionaries();
        MobInfo info;
        nameToInfo.TryGetValue(name, out info);
        return info;
    }

    // Null when no kind lives in this biome.
    public MobInfo GetRandomMob(PixelColorsProvider.PixelType biom)
    {
        InitDictionaries();
        List<MobInfo> candidates;
        if (!mobsForBioms.TryGetValue(biom, out candidates) || candidates.Count == 0)
            return null;
        return candidates[Random.Range(0, candidates.Count)];
    }

    // A new, active instance of the kind's prefab; null for an unknown name.
    public Mob GetMobToPlace(string name)
    {
        MobInfo info = GetInfoByName(name);
        if (info == null)
            return null;
        GameObject instance = Instantiate(info.prefab);
        return instance.GetComponent<Mob>();
    }
}
