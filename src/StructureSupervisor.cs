/*
 * Indexes structure definitions and structure groups from listHolder so they can be looked up by
 * name, type, biome, biome with type, and biome with size class. Init must run first: it creates
 * each table with an empty list for every declared enum value, then registers each item. Later
 * lookups read these shared lists instead of building new ones. The query methods return those
 * live lists or pick a random entry. Empty or unknown cases return null, a default value or a new
 * empty list, depending on the method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WorldGenerator;
using Common.Managers;
using Structures;

public class StructureSupervisor : MonoBehaviour {
    /// <summary>
    /// Pairs a structure definition with a placement offset. The entries created in this class use
    /// a zero offset.
    /// </summary>
    public struct StructureToPlace {
        public StructureInfo structureInfo;
        public Vector3 offset;
        public StructureToPlace(StructureInfo structureInfo, Vector3 offset) {
            this.structureInfo = structureInfo;
            this.offset = offset;
        }
        public StructureToPlace(StructureInfo structureInfo) {
            this.structureInfo = structureInfo;
            this.offset = Vector3.zero;
        }
    }

    public bool particlesOnBuild;
    public GameObject particlesOnBuildPrefab;

    Dictionary<PixelColorsProvider.PixelType, List<StructureToPlace>> structuresForBioms;
    Dictionary<Structures.Type, List<StructureToPlace>> structuresByType;
    Dictionary<int, List<StructureToPlace>> structuresByBiomAndType;
    Dictionary<string, StructureInfo> nameToInfo;
    Dictionary<PixelColorsProvider.PixelType, List<StructureGroup>> groupsForBioms;
    Dictionary<int, List<StructureGroup>> groupsByBiomsAndSize;

    public BaseStructureList listHolder;
    List<StructureInfo> _possibleStructures;
    /// <summary>
    /// Built once, on first access, from the StructureInfo items in listHolder. Later changes to
    /// that list are not picked up.
    /// </summary>
    public List<StructureInfo> possibleStructures {
        get {
            if (_possibleStructures == null) {
                _possibleStructures = new List<StructureInfo>();
                listHolder.items.ForEach((item) => {
                    var info = item as StructureInfo;
                    if (info != null) {
                        _possibleStructures.Add(info);
                    }
                });
            }
            return _possibleStructures;
        }
    }


    void InitDictionaries() {
        nameToInfo = new Dictionary<string, StructureInfo>();
        structuresForBioms = new Dictionary<PixelColorsProvider.PixelType, List<StructureToPlace>>();
        structuresByType = new Dictionary<Structures.Type, List<StructureToPlace>>();
        groupsForBioms = new Dictionary<PixelColorsProvider.PixelType, List<StructureGroup>>();
        groupsByBiomsAndSize = new Dictionary<int, List<StructureGroup>>();
        structuresByBiomAndType = new Dictionary<int, List<StructureToPlace>>();

        // Every declared biome value gets its lists up front, so a lookup for a declared value
        // finds a key even when nothing was registered for it.
        foreach (PixelColorsProvider.PixelType pixelType in Enum.GetValues(typeof(PixelColorsProvider.PixelType))) {
            structuresForBioms.Add(pixelType, new List<StructureToPlace>());
            groupsForBioms.Add(pixelType, new List<StructureGroup>());
            foreach (SizeClass size in Enum.GetValues(typeof(SizeClass))) {
                groupsByBiomsAndSize.Add(GetBiomSizeIndentifier(pixelType, size), new List<StructureGroup>());
            }
            foreach (var sType in Enum.GetValues(typeof(Structures.Type))) {
                structuresByBiomAndType.Add(GetBiomTypeIndentifier(pixelType, (Structures.Type)sType), new List<StructureToPlace>());
            }
        }
        foreach (var sType in Enum.GetValues(typeof(Structures.Type))) {
            structuresByType[(Structures.Type)sType] = new List<StructureToPlace>();
        }
    }

    /// <summary>
    /// Packs a biome and a size into one key as biome + size * 315. For example, biome value 4 and
    /// size 2 give 634. Keys stay distinct only while biome values lie between 0 and 314; otherwise
    /// Add in InitDictionaries throws on a duplicate key.
    /// </summary>
    int GetBiomSizeIndentifier(PixelColorsProvider.PixelType pixelType, SizeClass size) {
        return (int)pixelType + (int)size * 45 * 7;
    }
    /// <summary>
    /// Uses the same packing for a biome and a structure type.
    /// </summary>
    int GetBiomTypeIndentifier(PixelColorsProvider.PixelType pixelType, Structures.Type sType) {
        return (int)pixelType + (int)sType * 45 * 7;

    }


    public void Init() {
        this.InitDictionaries();
        this.possibleStructures.ForEach(AddStructureToThings);
        // Items that are not groups become null here, and AddGroupToThings skips them.
        listHolder.items.ForEach((item) => AddGroupToThings(item as StructureGroup));
        AddEditorThings();
    }
    void AddEditorThings() {
        if (!Application.isEditor) {
            return;
        }
        // Only in the editor, the whole item list is added to the editor catalog category.
        Manager.Get<CatalogManager>().AddListToCategory(CatalogTypes.Editor, listHolder.items);
    }
    void AddGroupToThings(StructureGroup structureGroup) {
        if (structureGroup == null) {
            return;
        }
        structureGroup.Init();
        foreach (PixelColorsProvider.PixelType pixel in Enum.GetValues(typeof(PixelColorsProvider.PixelType))) {
            // A group is added to every biome whose bit overlaps allowedBioms, so a group allowed
            // in two biomes appears in both lists.
            if (ShouldAddToBiom(structureGroup.allowedBioms, pixel)) {
                groupsByBiomsAndSize[GetBiomSizeIndentifier(pixel, structureGroup.sizeClass)].Add(structureGroup);
                groupsForBioms[pixel].Add(structureGroup);
            }
        }
    }

    /// <summary>
    /// Registering the same structure twice adds duplicate list entries, while nameToInfo keeps
    /// only the last structure for a given name.
    /// </summary>
    public void AddStructureToThings(StructureInfo structure) {
        if (structure == null) {
            return;
        }
        this.structuresByType[structure.type].Add(new StructureToPlace(structure));
        this.nameToInfo[structure.structName] = structure;
        foreach (PixelColorsProvider.PixelType pixel in Enum.GetValues(typeof(PixelColorsProvider.PixelType))) {
            if (ShouldAddToBiom(structure.biomFlags, pixel)) {
                var structureToPlace = new StructureToPlace(structure);
                structuresForBioms[pixel].Add(structureToPlace);
                structuresByBiomAndType[GetBiomTypeIndentifier(pixel, structure.type)].Add(structureToPlace);
            }
        }
    }

    bool ShouldAddToBiom(PixelColorsProvider.PixelType flagsValue, PixelColorsProvider.PixelType enumTest) {
        // True when the two values share any bit. For example, flags A|B tested against A gives A,
        // which is nonzero. A test value of 0 never matches.
        return (flagsValue & enumTest) != 0;
    }

    public StructureInfo GetInfoByName(string name) {
        if (nameToInfo.ContainsKey(name)) {
            return nameToInfo[name];
        }
        return null;
    }
    /// <summary>
    /// Creates a new instance of the named prefab on every call. Returns null for an unknown ID or
    /// for a prefab without a BasicStructure.
    /// </summary>
    public BasicStructure GetStructureToPlace(string id) {
        BasicStructure ret = null;
        if (nameToInfo.ContainsKey(id)) {
            var itemInfo = nameToInfo[id];
            var instance = Instantiate(itemInfo.prefab);
            ret = instance.GetComponent<BasicStructure>();
        }
        return ret;
    }

    public StructureToPlace GetRandomStructure(Color color) {
        return GetStructuresPerBiom(color).GetRandomItem();
    }
    public StructureToPlace GetRandomStructure(PixelColorsProvider.PixelType biom) {
        return GetStructuresPerBiom(biom).GetRandomItem();
    }
    /// <summary>
    /// An empty biome yields default(StructureToPlace), whose structureInfo is null. Otherwise the
    /// index comes from the supplied generator.
    /// </summary>
    public StructureToPlace GetRandomStructure(PixelColorsProvider.PixelType biom, RandomNumbers.RandomNumbersGenerator rng) {
        var list = GetStructuresPerBiom(biom);
        if (list == null || list.Count == 0) {
            return default(StructureToPlace);
        }
        return list[rng.Range(0, list.Count)];
    }
    public StructureToPlace GetRandomStructureOfType(PixelColorsProvider.PixelType biom, Structures.Type sType, RandomNumbers.RandomNumbersGenerator rng) {
        var list = GetStructuresPerBiomOfType(biom, sType);
        if (list == null || list.Count == 0) {
            return default(StructureToPlace);
        }
        return list[rng.Range(0, list.Count)];
    }


    /// <summary>
    /// Reads the table directly, so biome and type must be declared enum values. Any other
    /// combination has no key, and the indexer throws KeyNotFoundException.
    /// </summary>
    public List<StructureToPlace> GetStructuresPerBiomOfType(PixelColorsProvider.PixelType biom, Structures.Type sType) {
        return structuresByBiomAndType[GetBiomTypeIndentifier(biom, sType)];
    }

    public List<StructureToPlace> GetStructuresPerBiom(Color color) {
        return GetStructuresPerBiom(PixelColorsProvider.ColorToPixelType(color));
    }
    /// <summary>
    /// A known biome returns the live internal list, so changing that list changes the registry.
    /// Unknown values, such as combined flags, get a new empty list.
    /// </summary>
    public List<StructureToPlace> GetStructuresPerBiom(PixelColorsProvider.PixelType biom) {
        if (structuresForBioms.ContainsKey(biom)) {
            return structuresForBioms[biom];
        }
        return new List<StructureToPlace>();
    }

    /// <summary>
    /// Returns null when the biome has no group of that size. The key must exist, as in
    /// GetStructuresPerBiomOfType.
    /// </summary>
    public StructureGroup GetRandomGroup(PixelColorsProvider.PixelType biom, SizeClass size) {
        int id = GetBiomSizeIndentifier(biom, size);
        if (groupsByBiomsAndSize[id].Count > 0) {
            return groupsByBiomsAndSize[id].GetRandomItem();
        }
        return null;
    }

    public StructureGroup GetRandomGroup(Color color, SizeClass size) {
        return GetRandomGroup(PixelColorsProvider.ColorToPixelType(color), size);
    }

    public StructureGroup GetRandomGroup(Color color) {
        return GetGroupsPerBiom(color).GetRandomItem();
    }
    public StructureGroup GetRandomGroup(PixelColorsProvider.PixelType biom) {
        return GetGroupsPerBiom(biom).GetRandomItem();
    }
    public List<StructureGroup> GetGroupsPerBiom(Color color) {
        return GetGroupsPerBiom(PixelColorsProvider.ColorToPixelType(color));
    }
    public List<StructureGroup> GetGroupsPerBiom(PixelColorsProvider.PixelType biom) {
        // InitDictionaries creates both tables with the same biome keys, so this check also covers
        // groupsForBioms.
        if (structuresForBioms.ContainsKey(biom)) {
            return groupsForBioms[biom];
        }
        return new List<StructureGroup>();
    }


}
