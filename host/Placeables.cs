// The placeables the PlaceableManager can build, as their assets held them: each with the resource it
// earns, the items its upgrades take, one building (a StructureGroup of StructureInfo pieces) per
// level and the construction site that stands while it is built. The world's structure list takes
// every StructureInfo these name (StructureList), so chunks can spawn and restore them by name.
// Other placeables (generators, fields) are added to the list Build returns; they may use the
// builders here (Placeable, Building, Piece, ConstructionSite, Box).
using System.Collections.Generic;
using Common.Managers;
using Equipment;
using Menu;
using UnityEngine;

namespace Host
{
    public static class Placeables
    {
        /// <summary>The passive income placeables: a cottage and a tower, three levels each.</summary>
        public static List<PlaceableObject> Build(ItemContainer items)
        {
            ManagedResource coins = ScriptableObject.CreateInstance<ManagedResource>();
            coins.name = coins.resourceName = "Coins";
            coins.resourceIcon = Data.Sprite("Coin");
            coins.earningPowerMultiplier = 1f;
            StructureInfo site = ConstructionSite();
            List<Item> upgrade = new List<Item> { items.GetItem("Wood"), items.GetItem("Stone") };
            return new List<PlaceableObject>
            {
                Placeable<PlaceableObject>("Cottage", coins, upgrade, site, new Vector3(6f, 4f, 6f)),
                Placeable<PlaceableObject>("Tower", coins, upgrade, site, new Vector3(4f, 8f, 4f))
            };
        }

        /// <summary>A placeable with one building per level, named name1, name2 ...</summary>
        public static T Placeable<T>(string name, ManagedResource resource, List<Item> upgradeItems, StructureInfo site, Vector3 size, GameplayModules module = GameplayModules.StructurePickup, int levels = 3) where T : PlaceableObject
        {
            T placeable = ScriptableObject.CreateInstance<T>();
            placeable.name = placeable.placeableName = name;
            placeable.resourceType = resource;
            placeable.itemsUsedToUpgrade = upgradeItems;
            placeable.constructionSiteStructure = site;
            placeable.requiredToBuild = new List<PlaceableObject>();
            placeable.placeableSprite = Data.Sprite(name);
            placeable.maxLevel = levels;
            placeable.worldLevelRepresentations = new WorldRepresentation[levels];
            for (int level = 1; level <= levels; level++)
            {
                placeable.worldLevelRepresentations[level - 1] = Building(name + level, size + Vector3.up * (level - 1), module);
            }
            return placeable;
        }

        /// <summary>A building of one piece (the piece's name holds the building's, so it is the centre).</summary>
        public static StructureGroup Building(string name, Vector3 size, GameplayModules module)
        {
            StructureGroup group = ScriptableObject.CreateInstance<StructureGroup>();
            group.name = group.structName = name;
            group.size = size;
            group.graphic = Data.Sprite(name);
            group.terrainEffect = global::Structures.TerrainEffect.FlattenRect;
            group.allowedBioms = 0;
            group.structuresUsed = new List<StructureInfo> { Piece(name, size, module) };
            group.positionsFromCenter = new List<Vector2> { Vector2.zero };
            group.yRotations = new List<float> { 0f };
            group.scales = new List<Vector3> { Vector3.one };
            return group;
        }

        /// <summary>A structure no biome spawns by itself: a box on the ground with an Interactable showing module.</summary>
        public static StructureInfo Piece(string name, Vector3 size, GameplayModules module)
        {
            GameObject prefab = StructurePrefab<BasicStructure>(name, size);
            prefab.AddComponent<Interactable>().moduleToShow = module;
            return Info(name, prefab, size);
        }

        public static StructureInfo Info(string name, GameObject prefab, Vector3 size)
        {
            StructureInfo info = ScriptableObject.CreateInstance<StructureInfo>();
            info.name = info.structName = name;
            info.prefab = prefab;
            info.size = size;
            info.graphic = Data.Sprite(name);
            info.biomFlags = 0;
            info.type = global::Structures.Type.NONE;
            info.rotationMode = global::Structures.RotationMode.Fixed;
            info.scaleMode = global::Structures.ScaleMode.None;
            info.scaleMin = info.scaleMax = 1f;
            info.terrainEffect = global::Structures.TerrainEffect.FlattenRect;
            info.xRange = info.yRange = 2;
            return info;
        }

        /// <summary>A structure prefab: component T with a box mesh standing on its ground position, and its collider.</summary>
        public static GameObject StructurePrefab<T>(string name, Vector3 size) where T : BasicStructure
        {
            GameObject prefab = EngineHost.NewPrefab(name, typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider), typeof(T));
            prefab.layer = Gameplay.StructureLayer;
            Mesh mesh = Box(size);
            prefab.GetComponent<MeshFilter>().sharedMesh = mesh;
            prefab.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = name };
            BoxCollider box = prefab.GetComponent<BoxCollider>();
            box.size = size;
            box.center = new Vector3(0f, size.y / 2f, 0f);
            T structure = prefab.GetComponent<T>();
            structure.meshes = new[] { mesh };
            structure.allowBiomRecolor = false;
            structure.groundPosition = new GameObject("groundPosition");
            structure.groundPosition.transform.SetParent(prefab.transform, false);
            return prefab;
        }

        /// <summary>The site every building stands as while it is built: ground, tape, corners, signs and dust.</summary>
        public static StructureInfo ConstructionSite()
        {
            GameObject prefab = StructurePrefab<ConstructionSiteSpawningStructure>("ConstructionSite", new Vector3(1f, 0.1f, 1f));
            ConstructionSiteSpawningStructure site = prefab.GetComponent<ConstructionSiteSpawningStructure>();
            site.groundObject = Child(prefab, "ground", new Vector3(1f, 0.05f, 1f));
            site.particles = new GameObject("particles", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            site.particles.transform.SetParent(prefab.transform, false);
            site.cornerObject = Decoration("Corner", new Vector3(0.3f, 1.2f, 0.3f));
            site.warningSignObject = Decoration("WarningSign", new Vector3(0.8f, 1.2f, 0.2f));
            site.possibleDecorations = new List<GameObject> { Decoration("Bricks", new Vector3(1f, 0.5f, 0.6f)), Decoration("Planks", new Vector3(1.5f, 0.3f, 0.5f)) };
            site.numberOfDecorations = 2;
            site.tapeRenderer = new GameObject("tape", typeof(LineRenderer)).GetComponent<LineRenderer>();
            site.tapeRenderer.transform.SetParent(prefab.transform, false);
            site.tapeRenderer.positionCount = 5;
            site.tapeRenderer.useWorldSpace = false;
            prefab.AddComponent<Interactable>().moduleToShow = GameplayModules.ConstructionSite;
            StructureInfo info = Info("ConstructionSite", prefab, Vector3.one);
            info.terrainEffect = global::Structures.TerrainEffect.None;
            return info;
        }

        static GameObject Child(GameObject parent, string name, Vector3 size)
        {
            GameObject child = new GameObject(name, typeof(MeshFilter), typeof(MeshRenderer));
            child.transform.SetParent(parent.transform, false);
            child.GetComponent<MeshFilter>().sharedMesh = Box(size);
            return child;
        }

        static GameObject Decoration(string name, Vector3 size)
        {
            GameObject prefab = EngineHost.NewPrefab(name, typeof(MeshFilter), typeof(MeshRenderer));
            prefab.GetComponent<MeshFilter>().sharedMesh = Box(size);
            return prefab;
        }

        /// <summary>Every StructureInfo the placeables name: their buildings' pieces and their sites.</summary>
        public static List<BaseStructure> StructureList(List<PlaceableObject> placeables)
        {
            List<BaseStructure> structures = new List<BaseStructure>();
            foreach (PlaceableObject placeable in placeables)
            {
                foreach (WorldRepresentation representation in placeable.worldLevelRepresentations)
                {
                    StructureGroup group = representation as StructureGroup;
                    if (group != null)
                    {
                        structures.AddRange(group.structuresUsed.FindAll(piece => !structures.Contains(piece)));
                    }
                    else if (representation is StructureInfo && !structures.Contains((StructureInfo)representation))
                    {
                        structures.Add((StructureInfo)representation);
                    }
                }
                if (placeable.constructionSiteStructure is StructureInfo && !structures.Contains(placeable.constructionSiteStructure))
                {
                    structures.Add(placeable.constructionSiteStructure);
                }
            }
            return structures;
        }

        /// <summary>The structures of the placeables the game's PlaceableManager holds (none before it exists) and the catalog's.</summary>
        public static List<BaseStructure> StructureList()
        {
            List<BaseStructure> structures = Manager.Contains<PlaceableManager>() ? StructureList(Manager.Get<PlaceableManager>().possibleObjects) : new List<BaseStructure>();
            if (Manager.Contains<CatalogManager>())
            {
                structures.AddRange(Manager.Get<CatalogManager>().catalogStructures);
            }
            return structures;
        }

        /// <summary>The catalog's furniture, placed from the inventory in front of the player and picked up again.</summary>
        public static List<BaseStructure> Furniture()
        {
            StructureInfo bench = Piece("Bench", new Vector3(1.5f, 0.8f, 0.6f), GameplayModules.StructurePickup);
            bench.placeMode = PlacingPlace.Furniture;
            bench.catalogType = CatalogTypes.Furniture;
            bench.terrainEffect = global::Structures.TerrainEffect.None;
            return new List<BaseStructure> { bench };
        }

        /// <summary>A box mesh of the given size standing on the origin.</summary>
        public static Mesh Box(Vector3 size)
        {
            Mesh mesh = new Mesh();
            mesh.name = "Box";
            float x = size.x / 2f, z = size.z / 2f, y = size.y;
            mesh.vertices = new[]
            {
                new Vector3(-x, 0f, -z), new Vector3(x, 0f, -z), new Vector3(x, 0f, z), new Vector3(-x, 0f, z),
                new Vector3(-x, y, -z), new Vector3(x, y, -z), new Vector3(x, y, z), new Vector3(-x, y, z)
            };
            mesh.triangles = new[]
            {
                0, 1, 2, 0, 2, 3, 4, 6, 5, 4, 7, 6, 0, 4, 5, 0, 5, 1,
                1, 5, 6, 1, 6, 2, 2, 6, 7, 2, 7, 3, 3, 7, 4, 3, 4, 0
            };
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            return mesh;
        }
    }
}
