// The resource-generating placeables as their assets held them: a hen house that lays eggs while it
// has feed (two levels), a well that draws water and a field that grows the sown seed's crop while it
// is watered. Their buildings carry an Interactable that shows the GeneratingStructure or the Farming
// module; the world's StructureGenerator gives them IngameResourceGeneratingStructure /
// IngameFarmingField as it spawns them. Also the states these open (a generator's screen, the
// generators' list, the sow-now popup) with their views.
using System.Collections.Generic;
using Common.Managers;
using Equipment;
using Menu;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class Generators
    {
        public static void Add(GameObject managers, ItemContainer items)
        {
            List<PlaceableObject> placeables = managers.GetComponent<PlaceableManager>().possibleObjects;
            placeables.AddRange(Build(items, placeables.Count > 0 ? placeables[0].resourceType : null));
            Scenes.AddState<GeneratingStructureState>(managers.transform, StateView());
            Scenes.AddState<GeneratingStructureManageState>(managers.transform, ManageView());
            Scenes.AddState<SowingPopupState>(managers.transform, SowingView());
            if (managers.GetComponent<CubeAnimationsManager>() == null)
            {
                Animations(managers.AddComponent<CubeAnimationsManager>());
            }
        }

        // The grow and shrink a building (or its notification) shows: a cube whose first child's
        // Animator plays the named trigger.
        static void Animations(CubeAnimationsManager animations)
        {
            animations.availableAnimations = new List<CubeAnimationsManager.GenericCubeAnimation>();
            foreach (CubeAnimationsManager.GenericAnimationType type in System.Enum.GetValues(typeof(CubeAnimationsManager.GenericAnimationType)))
            {
                animations.availableAnimations.Add(new CubeAnimationsManager.GenericCubeAnimation { animationType = type, duration = 0.5f });
            }
            animations.animationCubePrefab = EngineHost.NewPrefab("AnimationCube");
            new GameObject("pivot", typeof(Animator)).transform.SetParent(animations.animationCubePrefab.transform, false);
            animations.animationUIPrefab = EngineHost.NewPrefab("AnimationUI", typeof(RectTransform));
            new GameObject("pivot", typeof(RectTransform), typeof(Animator)).transform.SetParent(animations.animationUIPrefab.transform, false);
        }

        public static List<PlaceableObject> Build(ItemContainer items, ManagedResource resource)
        {
            StructureInfo site = Placeables.ConstructionSite();
            ResourceGeneratingPlaceable henHouse = Placeables.Placeable<ResourceGeneratingPlaceable>("HenHouse", resource, new List<Item> { items.GetItem("Wood") }, site, new Vector3(4f, 3f, 4f), GameplayModules.GeneratingStructure, 2);
            henHouse.generatedItem = items.GetItem("Egg");
            henHouse.itemsNeededToWork = new[] { items.GetItem("Feed") };
            henHouse.placeableType = PlaceableTypes.Animals;
            henHouse.amountToGenerate = 1;
            GrowingResourceGenerator field = Placeables.Placeable<GrowingResourceGenerator>("Field", resource, new List<Item>(), site, new Vector3(4f, 3f, 4f), GameplayModules.Farming, 1);
            field.itemsNeededToWork = new[] { items.GetItem("Water") };
            field.placeableType = PlaceableTypes.Fields;
            field.amountToGenerate = 1;
            ResourceGeneratingPlaceable well = Placeables.Placeable<ResourceGeneratingPlaceable>("Well", resource, new List<Item> { items.GetItem("Stone") }, site, new Vector3(2f, 2f, 2f), GameplayModules.GeneratingStructure, 2);
            well.generatedItem = items.GetItem("Water");
            well.itemsNeededToWork = new Item[0];
            well.placeableType = PlaceableTypes.Fields;
            well.amountToGenerate = 1;
            return new List<PlaceableObject> { henHouse, field, well };
        }

        /// <summary>A seed's row: its name is the button's label.</summary>
        public static GameObject SeedButton()
        {
            GameObject view = Views.Make<SeedToPlantItem>();
            SeedToPlantItem item = view.GetComponent<SeedToPlantItem>();
            item.button.transform.Find("Text").gameObject.SetActive(false);
            item.seedName.transform.SetParent(item.button.transform, false);
            return view;
        }

        // One building: name, icons, stock, timer, stars, a fuel bar per needed item, the buttons.
        static GameObject StateView()
        {
            GameObject view = Views.Make<GeneratingStructureStateConnector>();
            GeneratingStructureStateConnector connector = view.GetComponent<GeneratingStructureStateConnector>();
            Stars(connector.levelIndicator);
            connector.fuelBarPrefab.transform.SetParent(null, false);
            connector.fuelBarPrefab = FuelBar();
            return view;
        }

        // A fuel bar: the item's icon, the fill, the overlay when empty, its refill button.
        static GameObject FuelBar()
        {
            GameObject bar = Views.Make<BuildingFuelBar>();
            BuildingFuelBar fuelBar = bar.GetComponent<BuildingFuelBar>();
            fuelBar.noFuelOverlay = new[] { (GameObject)Views.Part(bar.transform, "noFuel", typeof(GameObject)) };
            BuildingRefillButton refill = fuelBar.refillButton;
            refill.name = "refill";
            refill.itemIcon = (Image)Views.Part(refill.transform, "itemIcon", typeof(Image));
            refill.button = (Button)Views.Part(refill.transform, "refillButton", typeof(Button));
            return bar;
        }

        // Five stars, each with its lit image as first child.
        static void Stars(PlaceableLevelIndicator indicator)
        {
            for (int i = 0; i < indicator.stars.Length; i++)
            {
                indicator.stars[i] = (GameObject)Views.Part(indicator.transform, "star" + (i + 1), typeof(GameObject));
                Views.Part(indicator.stars[i].transform, "full", typeof(Image));
            }
        }

        // The generators' list: category tabs, the rows, the close button.
        static GameObject ManageView()
        {
            GameObject view = Views.Make<GeneratingStructureManageStateConnector>();
            GeneratingStructureManageStateConnector connector = view.GetComponent<GeneratingStructureManageStateConnector>();
            connector.categoryItemPrefab.transform.SetParent(null, false);
            connector.categoryItemPrefab = Views.Make<CategoryItem>();
            connector.managedItemPrefab.transform.SetParent(null, false);
            connector.managedItemPrefab = ManagedItem();
            return view;
        }

        static GameObject ManagedItem()
        {
            GameObject row = Views.Make<GeneratingManagedItem>();
            GeneratingManagedItem item = row.GetComponent<GeneratingManagedItem>();
            item.red = Color.red;
            item.orange = new Color(1f, 0.6f, 0f);
            Stars(item.levelIndicator);
            item.objectsUpgradeActive = new[] { item.upgradeTimer.gameObject, item.upgradeNowButton.gameObject };
            item.objectsUpgradeInactive = new GameObject[0];
            item.upgradeTimer.gameObject.SetActive(false);
            item.upgradeNowButton.gameObject.SetActive(false);
            item.toRepaint = new[] { item.placeableIcon };
            item.notification.icon = (Image)Views.Part(item.notification.transform, "icon", typeof(Image));
            return row;
        }

        // The sow-now popup: the seeds, the price, sow and close.
        static GameObject SowingView()
        {
            GameObject view = Views.Make<SowingPopupStateConnector>();
            SowingPopupStateConnector connector = view.GetComponent<SowingPopupStateConnector>();
            connector.pressedColor = Color.green;
            connector.unpressedColor = Color.white;
            connector.seedButtonPrefab.transform.SetParent(null, false);
            connector.seedButtonPrefab = SeedButton();
            Button close = (Button)Views.Part(view.transform, "CloseButton", typeof(Button));
            close.gameObject.AddComponent<CloseButton>();
            return view;
        }
    }
}
