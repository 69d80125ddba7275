// The game's item data as its assets held it: the items in their groups, the starting pack, the seeds,
// the quests and their giver. Art is a blank placeholder named after the item.
using System.Collections.Generic;
using Equipment;
using UnityEngine;
using WorldGenerator;

namespace Host
{
    /// <summary>
    /// Item assets are built in memory as ScriptableObjects. StartingPack and Seeds look items up
    /// by name in the container from Items, so the names they use must match those given there.
    /// </summary>
    public static class Data
    {
        public static Sprite Sprite(string name)
        {
            // The sprite is looked up by name under the Sprites folder of Resources. A name with
            // no asset gives null.
            return Resources.Load<Sprite>("Sprites/" + name);
        }

        public static ItemContainer Items()
        {
            ItemContainer container = ScriptableObject.CreateInstance<ItemContainer>();
            container.name = "ItemContainer";
            // There are three groups. The Resources group's collectables also carry the tool that
            // gathers them and their biome.
            container.itemGroups = new[]
            {
                Group("Resources",
                    Collectable("Wood", PlayerTool.Axe, PixelColorsProvider.PixelType.RAINFOREST),
                    Collectable("Stone", PlayerTool.Pickaxe, PixelColorsProvider.PixelType.BARE),
                    Collectable("Metal", PlayerTool.Pickaxe, PixelColorsProvider.PixelType.TUNDRA),
                    Item("Water", ItemTypes.Resource)),
                Group("Farm",
                    Item("Feed", ItemTypes.Resource),
                    Item("Egg", ItemTypes.Resource),
                    Item("Wheat", ItemTypes.Resource),
                    Item("Carrot", ItemTypes.Resource)),
                Group("Objects",
                    Item("scroll.teleportation", ItemTypes.Object),
                    Item("Bench", ItemTypes.Object))
            };
            return container;
        }

        static ItemGroup Group(string name, params Item[] items)
        {
            ItemGroup group = ScriptableObject.CreateInstance<ItemGroup>();
            group.name = name;
            // The params array is copied into a new list.
            group.items = new List<Item>(items);
            return group;
        }

        static Item Item(string itemName, ItemTypes type)
        {
            Item item = ScriptableObject.CreateInstance<Item>();
            item.name = itemName;
            // The name is given both as the asset's object name and through Init, along with the
            // item type.
            item.Init(itemName, type);
            item.representation = Sprite(itemName);
            return item;
        }

        static Collectable Collectable(string itemName, PlayerTool tool, PixelColorsProvider.PixelType biom)
        {
            Collectable item = ScriptableObject.CreateInstance<Collectable>();
            item.name = itemName;
            item.Init(itemName, ItemTypes.Resource, biom);
            // A collectable uses the same sprite for its representation and its graphic.
            item.representation = item.graphic = Sprite(itemName);
            item.toolToGather = tool;
            return item;
        }

        // What a new world starts with.
        public static ItemPack StartingPack(ItemContainer items)
        {
            ItemPack pack = ScriptableObject.CreateInstance<ItemPack>();
            pack.name = "StartingPack";
            // Entries hold the Item objects looked up in the container with their counts: 5 wood,
            // 5 stone and 3 water.
            pack.entries = new List<ItemEntry>
            {
                new ItemEntry(items.GetItem("Wood"), 5),
                new ItemEntry(items.GetItem("Stone"), 5),
                new ItemEntry(items.GetItem("Water"), 3)
            };
            // Simple entries give only an item name and a count: one teleportation scroll and two
            // benches.
            pack.simpleEntries = new List<SimpleEntry> { new SimpleEntry("scroll.teleportation", 1), new SimpleEntry("Bench", 2) };
            return pack;
        }

        // One seed for each crop, with its three growth stages.
        public static List<FarmingSeed> Seeds(ItemContainer items)
        {
            List<FarmingSeed> seeds = new List<FarmingSeed>();
            foreach (string crop in new[] { "Wheat", "Carrot" })
            {
                FarmingSeed seed = ScriptableObject.CreateInstance<FarmingSeed>();
                seed.name = crop + "Seed";
                seed.item = items.GetItem(crop);
                // The loop follows the length of growthStages. For three stages, wheat gets
                // prefabs WheatStage1 to WheatStage3.
                for (int i = 0; i < seed.growthStages.Length; i++)
                {
                    seed.growthStages[i] = EngineHost.NewPrefab(crop + "Stage" + (i + 1));
                }
                seeds.Add(seed);
            }
            return seeds;
        }

        public static QuestGiver Grandpa()
        {
            QuestGiver giver = ScriptableObject.CreateInstance<QuestGiver>();
            // The same text is given as both the object name and the quest giver's name.
            giver.name = giver.questGiverName = "grandpa";
            giver.portraitPrefab = EngineHost.NewPrefab("GrandpaPortrait");
            return giver;
        }

        // The scripted first quests: an item quest, then buying land on the map.
        public static List<Quest> InitialQuests()
        {
            return new List<Quest>
            {
                Gather("quest.start.wood", "quest.end.wood", "Wood", 6),
                Action("quest.start.land", "quest.end.land", "bought.land")
            };
        }

        // The pool the randomizer draws from once the scripted quests are done.
        public static List<Quest> RandomQuests()
        {
            return new List<Quest>
            {
                Gather("quest.random.start", "quest.random.end", "Wood", 5),
                Gather("quest.random.start", "quest.random.end", "Stone", 5),
                Gather("quest.random.start", "quest.random.end", "Metal", 2)
            };
        }

        static Quest Action(string startKey, string endKey, string action)
        {
            // An action quest has empty item and count lists, so both stay the same length (zero).
            // The goal is the action key in actionRequired.
            return new Quest
            {
                goalType = GoalType.Action,
                itemNames = new string[0],
                numberOfItemsRequired = new List<int>(),
                actionRequired = action,
                startLineTranslationKey = startKey,
                endLineTranslationKey = endKey
            };
        }

        static Quest Gather(string startKey, string endKey, string itemName, int count)
        {
            // itemNames and numberOfItemsRequired run in parallel: index 0 is the item and its
            // count, for example Wood with 6. actionRequired stays empty.
            return new Quest
            {
                goalType = GoalType.Gather,
                itemNames = new[] { itemName },
                numberOfItemsRequired = new List<int> { count },
                actionRequired = string.Empty,
                startLineTranslationKey = startKey,
                endLineTranslationKey = endKey
            };
        }
    }
}
