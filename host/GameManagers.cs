// The game's managers the "Managers" object holds beside the state machine, with the data assets they
// are given (host/Data.cs), and the item states the HUD's menu buttons push (BagState, EmptyState).
// For the world (S2): a resource structure's prefab gets its CollectableInteractable from
// GameManagers.AddCollectable(prefab, "Wood"); WorldCreatorConfig.mainResources from
// GameManagers.MainResources(). Both read the ItemManager the Title scene made.
using System.Collections.Generic;
using Common.Managers;
using Equipment;
using Gameplay;
using Menu;
using Skins;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Builds the game's manager layer on one GameObject. Add attaches each manager component in a
    /// fixed order and fills its fields from Data, Placeables, Generators and DevMode. It creates
    /// one ItemContainer and hands it to the item manager, starting pack, placeables, seeds and
    /// generators. Some steps read components that must already be there: Generators.Add reads the
    /// PlaceableManager added just before it, and Quests reads a ModelManager and a
    /// TranslationsManager that this class never adds. MainResources and AddCollectable run later
    /// and look the ItemManager up in the scene, not through the managers object.
    /// </summary>
    public static class GameManagers
    {
        public static void Add(GameObject managers)
        {
            // The container is built once, and the same instance goes to the item manager, the
            // starting pack, the placeables, the seeds and the generators below.
            ItemContainer items = Data.Items();
            ItemManager itemManager = managers.AddComponent<ItemManager>();
            itemManager.itemContrainer = items;
            itemManager.startingPack = Data.StartingPack(items);
            itemManager.collectionDistance = 1.5f;
            itemManager.collectableCooldown = 120f;

            managers.AddComponent<GameCallbacksManager>().frequentSaveInterval = 30f;
            managers.AddComponent<TimerManager>();
            ExperienceManager experience = managers.AddComponent<ExperienceManager>();
            experience.buildingsByLevel = true;
            experience.experiencePerLevelA = 100;
            experience.experiencePerLevelB = 0;
            managers.AddComponent<SoftCurrencyManager>().currencyIcon = Data.Sprite("Coin");
            managers.AddComponent<CurrencyBankManager>().bankLimit = 1000f;
            // Generators.Add, at the end of this block, reads this list, appends the generators to
            // it and gives them its first entry's resourceType, so this line has to stay before
            // that call.
            managers.AddComponent<PlaceableManager>().possibleObjects = Placeables.Build(items);
            PassiveResourceGeneratorsManager generators = managers.AddComponent<PassiveResourceGeneratorsManager>();
            generators.spriteForCategory = new[] { Data.Sprite("CategoryFarm"), Data.Sprite("CategoryAnimals"), Data.Sprite("CategoryFields"), Data.Sprite("CategoryBuildings") };
            generators.ingameBuildingNotificationPrefab = EngineHost.NewPrefab("BuildingNotification", typeof(SpriteRenderer));
            // possibleSeeds is set by reflection through SetField, which also reaches a non-public
            // field.
            SetField(managers.AddComponent<FarmingManager>(), "possibleSeeds", Data.Seeds(items));
            Generators.Add(managers, items);

            // Quests fails with a null reference unless ModelManager and TranslationsManager are
            // already on the managers object, because GetComponent returns null for a missing
            // component.
            Quests(managers);
            managers.AddComponent<TutorialManager>().tutorialWasShown = new UnityEngine.Events.UnityEvent();
            SaveTransforms(managers);

            UINotificationManager notifications = managers.AddComponent<UINotificationManager>();
            // Badge puts the Badge sprite only on a prefab that has an Image, so this one gets it
            // and the SpriteRenderer prefab on the next line is left without a sprite.
            notifications.notificationPrefab = Badge("Notification", typeof(RectTransform), typeof(Image));
            notifications.notificationPrefabSprite = Badge("NotificationSprite", typeof(SpriteRenderer));
            managers.AddComponent<LocalNotificationsManager>();
            managers.AddComponent<CatalogManager>();
            managers.AddComponent<ConnectionInfoManager>().gameName = "Island";
            managers.AddComponent<SkinManager>().skins = DevMode.Skins();
            managers.AddComponent<AvatarManager>().avatars = new List<Sprite> { Data.Sprite("AvatarMale"), Data.Sprite("AvatarFemale") };
            managers.AddComponent<FenceManager>();

            Scenes.AddState<BagState>(managers.transform, BagView());
            GameObject empty = new GameObject("EmptyState", typeof(EmptyState));
            empty.transform.SetParent(managers.transform, false);
        }

        // The quests: the scripted ones first, then random ones; the giver with a portrait; their texts.
        static void Quests(GameObject managers)
        {
            QuestManager quests = managers.AddComponent<QuestManager>();
            quests.OnQuestAccepted = new UnityEngine.Events.UnityEvent();
            quests.initialQuests = Data.InitialQuests();
            quests.questGivers = new List<QuestGiver> { Data.Grandpa() };
            // The randomizer is a second component on the managers object, and QuestManager holds
            // a reference to it.
            quests.questRandomizer = managers.AddComponent<QuestRandomizer>();
            quests.questRandomizer.possibleQuests = Data.RandomQuests();
            managers.GetComponent<ModelManager>().farmSettings.questRewards = new List<int> { 50, 80 };
            // AddRange appends, so translations already in the list stay; each quest has a start
            // text and an end text under keys of the form quest.start.x and quest.end.x.
            managers.GetComponent<TranslationsManager>().translations.AddRange(new[]
            {
                Text("quest.start.wood", "Hello! Bring me 6 wood for the fence, please."),
                Text("quest.end.wood", "Thank you for the wood!"),
                Text("quest.start.land", "The farm needs room: buy a piece of land on the map."),
                Text("quest.end.land", "What a fine piece of land!")
            });
        }

        static TranslationsManager.Translation Text(string key, string text)
        {
            return new TranslationsManager.Translation { key = key, text = text };
        }

        // Mobs and pets are kept per chunk under one kept parent; their prefabs come with the mobs.
        static void SaveTransforms(GameObject managers)
        {
            GameObject saved = new GameObject("SavedTransforms");
            saved.transform.SetParent(managers.transform, false);
            // Both modules are ScriptableObject instances created at run time, and they share the
            // one SavedTransforms parent, so mobs and pets end up under the same object.
            STMobModule mobs = ScriptableObject.CreateInstance<STMobModule>();
            mobs.name = "STMobModule";
            mobs.transformsParent = saved.transform;
            STPetModule pets = ScriptableObject.CreateInstance<STPetModule>();
            pets.name = "STPetModule";
            pets.transformsParent = saved.transform;
            SaveTransformManager manager = managers.AddComponent<SaveTransformManager>();
            manager.modules = new AbstractSTModule[] { mobs, pets };
            // ConvertAll keeps the order of possibleMobs, so prefabs[i] is the prefab of the i-th
            // mob entry.
            manager.prefabs = MobAssets.List().possibleMobs.ConvertAll(info => info.prefab);
        }

        static GameObject Badge(string name, params System.Type[] components)
        {
            GameObject badge = EngineHost.NewPrefab(name, components);
            if (badge.GetComponent<Image>() != null)
            {
                badge.GetComponent<Image>().sprite = Data.Sprite("Badge");
            }
            return badge;
        }

        // The bag: its rows under itemsHolder, each an icon, a name and a count; a close button.
        static GameObject BagView()
        {
            GameObject view = Views.Make<BagStateConnector>();
            BagStateConnector connector = view.GetComponent<BagStateConnector>();
            // The prefab field first holds a child of the view; detaching it takes that child out
            // of the bag's hierarchy before the field is pointed at a standalone BagItem object.
            connector.bagItemPrefab.transform.SetParent(null, false);
            connector.bagItemPrefab = Views.Make<BagItem>();
            Button close = (Button)Views.Part(view.transform, "CloseButton", typeof(Button));
            close.gameObject.AddComponent<CloseButton>();
            return view;
        }

        static void SetField(object target, string name, object value)
        {
            // GetField searches the target's runtime type for a public or non-public instance
            // field. If none is found it returns null and the call throws; a value of the wrong
            // type makes SetValue throw an ArgumentException.
            target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);
        }

        /// <summary>The resources each world shows on the HUD and in district goals.</summary>
        public static Item[] MainResources()
        {
            // FindObjectOfType returns the first active ItemManager in the scene, or null, in
            // which case this line throws. The result is always three entries in the order Wood,
            // Stone, Metal.
            ItemContainer items = Object.FindObjectOfType<ItemManager>().itemContrainer;
            return new[] { items.GetItem("Wood"), items.GetItem("Stone"), items.GetItem("Metal") };
        }

        /// <summary>Makes prefab a gatherable resource of the named item, shown with the interaction module.</summary>
        public static CollectableInteractable AddCollectable(GameObject prefab, string itemName)
        {
            CollectableInteractable collectable = prefab.AddComponent<CollectableInteractable>();
            // The item is cast to Collectable, so a name whose item is not a Collectable throws
            // InvalidCastException. This lookup goes through Manager.Get rather than the scene
            // search MainResources uses.
            collectable.collectable = (Collectable)Manager.Get<ItemManager>().itemContrainer.GetItem(itemName);
            // This matches the InteractionModule prefab that Hud builds in its module list.
            collectable.moduleToShow = GameplayModules.Interaction;
            return collectable;
        }
    }
}
