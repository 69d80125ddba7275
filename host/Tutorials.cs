// The tutorials: the first-run farm tutorial GameplayState shows in the tutorial world (GenericTutorial
// driven by FarmMainTutorialGenerator), the pages MultiPageTutorialState shows in the other worlds and
// the guide shows on its tab, and the structure tutorials TutorialManager shows when a structure with
// a tutorial index comes into view (HenHouse, Field, Well, in that order: an index is 1-based).
using System.Collections.Generic;
using Common.Managers;
using Common.Utils;
using Menu;
using UnityEngine;

namespace Host
{
    public static class Tutorials
    {
        // The world whose first start plays the farm tutorial (the second one: the first world
        // shows the pages).
        public const int TutorialWorld = 1;

        public static void AddStates(Transform states, GameplayState gameplay)
        {
            gameplay.tutorialPrefab = Prefab("MainTutorial", typeof(FarmMainTutorialGenerator), typeof(StringsContainer));
            gameplay.tutorialWorld = Worlds.Config(TutorialWorld);
            gameplay.tutorialPrefab.GetComponent<FarmMainTutorialGenerator>().flowerPosition = TutorialFarm(gameplay.tutorialWorld, states.GetComponent<ConnectionInfoManager>().gameName);

            Scenes.AddState<MultiPageTutorialState>(states, Views.Make<MultiPageTutorialStateConnector>()).pages = Pages();
            Scenes.AddState<GuideState>(states, Views.Make<MultiPageTutorialStateConnector>("GuideStateConnector")).pages = Pages();

            TutorialManager manager = states.GetComponent<TutorialManager>();
            manager.tutorialObjectHighlightPrefab = EngineHost.NewPrefab("TutorialHighlight", typeof(ParticleSystem));
            manager.tutorialPrefabs = new[]
            {
                Prefab("HenHouseTutorial", typeof(FarmHenHouseTutorialGenerator), typeof(StringsContainer)),
                Prefab("FieldTutorial", typeof(FarmFieldTutorialGenerator)),
                Prefab("WellTutorial", typeof(FarmWellTutorialGenerator))
            };
            manager.queuedTutorials = true;
        }

        // The tutorial world's farm as its saved structures held it (the "Field", "HenHouse" and "Well"
        // placeables' buildings): a field 3 m ahead of the player's start, where the first tutorial turns
        // the camera, a hen house further on and a well to the left; they carry the indices of their
        // structure tutorials. Returns the field's place.
        static Vector3 TutorialFarm(WorldCreatorConfig world, string gameName)
        {
            Vector3 field = world.playerStartingPosition + Vector3.forward * 3f;
            Dictionary<string, List<StructureInstanceData>> chunks = new Dictionary<string, List<StructureInstanceData>>();
            SavedStructure(chunks, world, gameName, "Field", field, 2);
            SavedStructure(chunks, world, gameName, "HenHouse", world.playerStartingPosition + Vector3.forward * 14f, 1);
            SavedStructure(chunks, world, gameName, "Well", world.playerStartingPosition + new Vector3(-6f, 0f, 4f), 3);
            foreach (KeyValuePair<string, List<StructureInstanceData>> chunk in chunks)
            {
                EngineHost.RegisterResource(chunk.Key, new TextAsset(JSONHelper.ToJson(chunk.Value.ToArray())));
            }
            return field;
        }

        static void SavedStructure(Dictionary<string, List<StructureInstanceData>> chunks, WorldCreatorConfig world, string gameName, string placeable, Vector3 at, int tutorialIndex)
        {
            ChunkIndex index = ChunkIndex.GetFromPosition(at, world.sizeOfChunk);
            StructureInstanceData data = new StructureInstanceData(placeable + "1", index.RealPositionToGrid(at, world.sizeOfChunk, world.dataSize), Vector3.zero, 0f,
                WorldGenerator.PixelColorsProvider.PixelType.UNASSIGNED, Vector3.one, true, "Player");
            data.hasPlaceable = true;
            data.ingamePlaceableName = placeable;
            data.isCenter = true;
            data.tutorialIndex = tutorialIndex;
            string path = string.Format("Data/SavedWorld/{0}/{1}_structures_{2}", gameName, index, world.worldName);
            if (!chunks.ContainsKey(path))
            {
                chunks[path] = new List<StructureInstanceData>();
            }
            chunks[path].Add(data);
        }

        static GameObject Prefab(string name, params System.Type[] generator)
        {
            GameObject prefab = EngineHost.NewPrefab(name, typeof(GenericTutorial));
            foreach (System.Type type in generator)
            {
                prefab.AddComponent(type);
            }
            return prefab;
        }

        static List<PagesState.Page> Pages()
        {
            return new List<PagesState.Page>
            {
                Page("tutorial.page.1", "Walk with the stick and look around by dragging the screen."),
                Page("tutorial.page.2", "Walk up to trees and rocks and gather them for your farm."),
                Page("tutorial.page.3", "Build, sow and help grandpa with his quests!")
            };
        }

        static PagesState.Page Page(string key, string text)
        {
            return new PagesState.Page { image = Data.Sprite(key), textKey = key, defaultText = text };
        }
    }
}
