// The world's structure assets as the structure list held them: trees and rocks that are resources
// (a CollectableInteractable of Wood, Stone or Metal), bushes, a hut that flattens the ground under
// it, a camp group of them; the list StructureSupervisor reads and the chances of each type in a
// cell of the chunk grid. Prefabs are boxes on the Structure layer: BasicStructure with a mesh per
// detail level, MeshFilter, MeshRenderer, a box collider and the groundPosition child at the foot.
using System.Collections.Generic;
using Structures;
using UnityEngine;
using WorldGenerator;
using Type = Structures.Type;

namespace Host
{
    public static class StructureAssets
    {
        // Biomes as the supervisor tests them, bit by bit against each biome's number: LAND (4)
        // takes land, beach, bare and desert; RAINFOREST (8) rainforest, grassland, snow and
        // tundra. Neither has the bits of ocean (1), lake (2) or river (3).
        const PixelColorsProvider.PixelType AllLand = PixelColorsProvider.PixelType.LAND | PixelColorsProvider.PixelType.RAINFOREST;
        const PixelColorsProvider.PixelType Rocky = PixelColorsProvider.PixelType.LAND;

        /// <summary>The list StructureSupervisor.listHolder holds: every structure and group.</summary>
        public static List<BaseStructure> All()
        {
            StructureInfo tree = Info("Tree", Type.Tree, AllLand, new Vector3(1f, 6f, 1f), "Wood", 6);
            StructureInfo rock = Info("Rock", Type.Rock, Rocky, new Vector3(1.6f, 2f, 1.6f), "Stone", 3);
            StructureInfo metal = Info("MetalRock", Type.Rock, Rocky, new Vector3(1.2f, 2f, 1.2f), "Metal", 1);
            StructureInfo bush = Info("Bush", Type.Bush, AllLand, new Vector3(1f, 0.8f, 1f), null, 4);
            StructureInfo hut = Info("Hut", Type.Building, AllLand, new Vector3(3f, 3f, 3f), null, 1);
            hut.rotationMode = RotationMode.Fixed;
            hut.scaleMin = hut.scaleMax = 1f;
            hut.terrainEffect = TerrainEffect.FlattenRect;
            hut.xRange = 2;
            hut.yRange = 2;
            // Used, the hut plays its animation while the HUD is gone.
            hut.prefab.AddComponent<ActivateAnimationInteractable>().moduleToShow = GameplayModules.Interaction;
            hut.prefab.AddComponent<Animator>().runtimeAnimatorController = EngineHost.MakeAnimatorController("Hut", EngineHost.MakeAnimationClip("Activate", 2f));
            return new List<BaseStructure> { tree, rock, metal, bush, hut, Camp(hut, bush) };
        }

        /// <summary>The chances of each structure type in one cell of a chunk's grid.</summary>
        public static ProbabilityByType Probability()
        {
            ProbabilityByType probability = new ProbabilityByType();
            probability.probabilities.Add(Chance(Type.Tree, 0.3f));
            probability.probabilities.Add(Chance(Type.Rock, 0.15f));
            probability.probabilities.Add(Chance(Type.Bush, 0.1f));
            probability.probabilities.Add(Chance(Type.Building, 0.03f));
            return probability;
        }

        static ProbabilityByType.TypeProbability Chance(Type type, float probability)
        {
            return new ProbabilityByType.TypeProbability { type = type, probability = probability };
        }

        static StructureInfo Info(string name, Type type, PixelColorsProvider.PixelType bioms, Vector3 size, string item, int limit)
        {
            StructureInfo info = ScriptableObject.CreateInstance<StructureInfo>();
            info.name = name;
            info.structName = name;
            info.type = type;
            info.biomFlags = bioms;
            info.size = size;
            info.rotationMode = RotationMode.Full;
            info.scaleMode = Structures.ScaleMode.Fixed;
            info.scaleMin = 0.8f;
            info.scaleMax = 1.2f;
            info.terrainEffect = TerrainEffect.None;
            info.limitPerChunk = limit;
            info.graphic = Data.Sprite(name);
            info.prefab = Prefab(name, size);
            if (item != null)
            {
                info.isResource = true;
                GameManagers.AddCollectable(info.prefab, item);
            }
            return info;
        }

        // A box standing on its groundPosition child, with a plainer box for the far detail levels.
        static GameObject Prefab(string name, Vector3 size)
        {
            GameObject prefab = EngineHost.NewPrefab(name, typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider), typeof(BasicStructure));
            prefab.layer = Gameplay.StructureLayer;
            BasicStructure structure = prefab.GetComponent<BasicStructure>();
            structure.meshes = new[] { Box(name + "_lod0", size), Box(name + "_lod1", size * 0.9f) };
            structure.meshName = name;
            prefab.GetComponent<MeshFilter>().sharedMesh = structure.meshes[0];
            BoxCollider box = prefab.GetComponent<BoxCollider>();
            box.size = size;
            box.center = new Vector3(0f, size.y / 2f, 0f);
            structure.groundPosition = new GameObject("groundPosition");
            structure.groundPosition.transform.SetParent(prefab.transform, false);
            return prefab;
        }

        // A box of the given size whose bottom face is at the origin.
        static Mesh Box(string name, Vector3 size)
        {
            GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            Mesh unit = cube.GetComponent<MeshFilter>().sharedMesh;
            Object.DestroyImmediate(cube);
            Vector3[] vertices = unit.vertices;
            for (int i = 0; i < vertices.Length; i++)
            {
                vertices[i] = Vector3.Scale(vertices[i] + new Vector3(0f, 0.5f, 0f), size);
            }
            Mesh mesh = new Mesh { name = name };
            mesh.vertices = vertices;
            mesh.normals = unit.normals;
            mesh.uv = unit.uv;
            mesh.triangles = unit.triangles;
            mesh.RecalculateBounds();
            return mesh;
        }

        // A hut with two bushes beside it, on flattened ground.
        static StructureGroup Camp(StructureInfo hut, StructureInfo bush)
        {
            StructureGroup camp = ScriptableObject.CreateInstance<StructureGroup>();
            camp.name = "Camp";
            camp.structName = "Camp";
            camp.size = new Vector3(6f, 3f, 6f);
            camp.allowedBioms = AllLand;
            camp.terrainEffect = TerrainEffect.FlattenRect;
            camp.graphic = Data.Sprite("Camp");
            camp.structuresUsed = new List<StructureInfo> { hut, bush, bush };
            camp.positionsFromCenter = new List<Vector2> { Vector2.zero, new Vector2(2f, 1f), new Vector2(-2f, 1f) };
            camp.yRotations = new List<float> { 0f, 45f, 90f };
            camp.scales = new List<Vector3> { Vector3.one, Vector3.one, Vector3.one };
            return camp;
        }
    }
}
