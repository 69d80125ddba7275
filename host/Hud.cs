// The gameplay HUD: GameplayState with its connector view and module prefabs, and the states it opens.
using System;
using System.Collections.Generic;
using System.Reflection;
using Common.GameUI;
using Menu;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Builds the gameplay HUD and the module prefabs its state chooses from, and registers them
    /// with the states other classes add. AddStates makes the GameplayState view through
    /// GameplayView, which lays out each control with Place, using the Places table for every
    /// GameplayButtons value. It also gives the state the list from Modules. Each module comes from
    /// Module&lt;T&gt;, which strips the fields its served object supplies; modules that follow
    /// their object have their buttons moved onto the snapped point by SnapButtons. Fill gives
    /// child parts to components created in place rather than with Views.Make.
    /// </summary>
    public static class Hud
    {
        // The HUD's buttons on screen (pixels from the bottom left corner, centre and size).
        static readonly Dictionary<GameplayButtons, Rect> Places = new Dictionary<GameplayButtons, Rect>
        {
            { GameplayButtons.BagMenu, new Rect(1220, 660, 80, 80) },
            { GameplayButtons.Map, new Rect(1130, 660, 80, 80) },
            { GameplayButtons.Catalog, new Rect(1040, 660, 80, 80) },
            { GameplayButtons.Build, new Rect(950, 660, 80, 80) },
            { GameplayButtons.Manage, new Rect(860, 660, 80, 80) },
            { GameplayButtons.PauseMenu, new Rect(60, 660, 80, 80) },
            { GameplayButtons.Fly, new Rect(1220, 480, 80, 80) },
            { GameplayButtons.FlyUp, new Rect(1220, 300, 100, 100) },
            { GameplayButtons.FlyDown, new Rect(1220, 160, 100, 100) },
            { GameplayButtons.Jump, new Rect(1100, 160, 100, 100) },
            { GameplayButtons.CameraFirst, new Rect(400, 660, 80, 80) },
            { GameplayButtons.CameraThird, new Rect(490, 660, 80, 80) },
            { GameplayButtons.IsometricCamera, new Rect(580, 660, 80, 80) },
            { GameplayButtons.Walk, new Rect(60, 560, 80, 60) },
            { GameplayButtons.DebugFly, new Rect(150, 560, 80, 60) },
            { GameplayButtons.TestWorld, new Rect(240, 560, 80, 60) },
            { GameplayButtons.DebugRemoveAds, new Rect(330, 560, 80, 60) },
            { GameplayButtons.AnalogPlaceChanger, new Rect(250, 220, 500, 440) },
        };

        /// <summary>
        /// Only these three get a GameplayRepeatArea with an icon from Resources; every other
        /// button becomes a GameplayButton with a text label.
        /// </summary>
        static readonly GameplayButtons[] RepeatAreas = { GameplayButtons.Jump, GameplayButtons.FlyUp, GameplayButtons.FlyDown };

        public static void AddStates(Transform states)
        {
            // The gameplay state is added first, and its instance is passed to
            // Tutorials.AddStates; the rest are registered on the same states transform in this
            // order.
            GameplayState gameplay = Scenes.AddState<GameplayState>(states, GameplayView());
            gameplay.possibleGamePlaymodules = Modules();
            Scenes.AddState<PromoPopupState>(states, PromoPopupView());
            Minigames.AddState(states);
            Quests.AddStates(states);
            Tutorials.AddStates(states, gameplay);
            MobAssets.AddStates(states);
        }

        // The HUD: the place changer under everything, the stick, the camera drag area, a button or
        // repeat area per GameplayButtons value, the panels, the player bar and the group of modules
        // that follow their object on screen; the blocking blende on top.
        static GameObject GameplayView()
        {
            // The connector is created in place rather than with Views.Make, so its parts are
            // added one by one below.
            GameObject view = EngineHost.NewPrefab("GameplayStateConnector", typeof(RectTransform), typeof(GameplayStateConnector));
            Views.Stretch(view);
            GameplayStateConnector connector = view.GetComponent<GameplayStateConnector>();

            // Because it is added before everything else, the place changer is the first child and
            // is drawn beneath the rest of the HUD; the blende, added last, is drawn above it all.
            AddButton(view.transform, GameplayButtons.AnalogPlaceChanger);
            GameObject analog = (GameObject)Views.Part(view.transform, "Analog", typeof(GameObject));
            // Place puts the stick's centre at (200, 200), so its 200 by 200 square covers 100 to
            // 300 on both axes.
            Place(analog, new Rect(200, 200, 200, 200));
            connector.analogController = analog.AddComponent<AnalogController>();
            // A radius of 100 is half of the stick's 200-unit width.
            connector.analogController.radius = 100f;
            connector.analogController.knob = (RectTransform)Views.Part(analog.transform, "knob", typeof(RectTransform));
            // Place first sets the knob at (100, 100) from the stick's bottom left corner, which
            // is its centre. The next two lines re-anchor it to the middle with a zero offset,
            // which is the same spot measured from the centre.
            Place(connector.analogController.knob.gameObject, new Rect(100, 100, 60, 60));
            connector.analogController.knob.anchorMin = connector.analogController.knob.anchorMax = new Vector2(0.5f, 0.5f);
            connector.analogController.knob.anchoredPosition = Vector2.zero;
            connector.analogButton = analog.AddComponent<SimpleRepeatButton>();

            GameObject rotate = (GameObject)Views.Part(view.transform, "RotateCamera", typeof(GameObject));
            // The drag area is centred at (820, 360) and spans 560 to 1080 across and 140 to 580
            // up.
            Place(rotate, new Rect(820, 360, 520, 440));
            connector.rotateCameraButton = rotate.AddComponent<SimpleRepeatButton>();

            // Fly comes before the developer's DebugFly, so "Fly" names the promo button first.
            AddButton(view.transform, GameplayButtons.Fly);
            // Enum.GetValues walks every GameplayButtons value, so each one needs an entry in
            // Places, or the lookup in AddButton throws KeyNotFoundException.
            foreach (GameplayButtons type in Enum.GetValues(typeof(GameplayButtons)))
            {
                // Fly and the place changer are skipped because they were added above.
                if (type != GameplayButtons.Fly && type != GameplayButtons.AnalogPlaceChanger)
                {
                    AddButton(view.transform, type);
                }
            }
            // Transform.Find without a path looks only at direct children and returns the first
            // match by name, which here is the button AddButton named after the enum value.
            Transform fly = view.transform.Find(GameplayButtons.Fly.ToString());
            connector.flySlider = (Slider)Views.Part(fly, "flySlider", typeof(Slider));
            // The first Text under the Fly button is the label AddButton gave it, since Fly is not
            // a repeat area and that label was added before the slider.
            connector.flyText = fly.GetComponentInChildren<Text>();
            // Jump is in RepeatAreas, so its object carries a GameplayRepeatArea; taking it out of
            // that array would make GetComponent return null here.
            connector.jumpButton = view.transform.Find(GameplayButtons.Jump.ToString()).GetComponent<GameplayRepeatArea>();

            connector.teleportPanel = (GameObject)Views.Part(view.transform, "teleportPanel", typeof(GameObject));
            connector.fpsPanel = (GameObject)Views.Part(view.transform, "fpsPanel", typeof(GameObject));
            DebugButtonsPanel debug = (DebugButtonsPanel)Views.Part(view.transform, "debugPanel", typeof(DebugButtonsPanel));
            // The debug panel is created with Views.Part rather than Views.Make, so Fill gives its
            // empty fields their children before DevMode.DebugPanel works on it.
            Fill(debug);
            DevMode.DebugPanel(debug.transform);
            connector.debugPanel = debug.gameObject;
            // All three panels start inactive, including the debug panel just filled.
            foreach (GameObject panel in new[] { connector.teleportPanel, connector.fpsPanel, connector.debugPanel })
            {
                panel.SetActive(false);
            }
            connector.playerBar = PlayerBarView(view.transform);
            Bars(view.transform);
            Views.Part(view.transform, "LooseModulesGroup", typeof(RectTransform));
            Quests.AddTracker(view.transform);

            // As the last child, the blende is drawn over every other HUD part; it is a
            // half-transparent black image and is hidden at start.
            connector.blende = (GameObject)Views.Part(view.transform, "blende", typeof(GameObject));
            connector.blende.AddComponent<Image>().color = new Color(0, 0, 0, 0.5f);
            connector.blende.SetActive(false);
            return view;
        }

        static void AddButton(Transform view, GameplayButtons type)
        {
            bool repeat = Array.IndexOf(RepeatAreas, type) >= 0;
            GameObject button = (GameObject)Views.Part(view, type.ToString(), typeof(GameObject));
            Place(button, Places[type]);
            if (repeat)
            {
                button.AddComponent<GameplayRepeatArea>().buttonType = type;
                // The sprite is loaded from a Resources path named after the button, such as
                // HUD/Jump. Resources.Load returns null when the path is missing, which leaves the
                // Image without a sprite.
                button.AddComponent<Image>().sprite = Resources.Load<Sprite>("HUD/" + type);
                return;
            }
            // A normal button gets a blank Image and a label that fills the button and shows the
            // enum name, such as BagMenu.
            button.AddComponent<Image>();
            button.AddComponent<GameplayButton>().buttonType = type;
            GameObject label = new GameObject("Text", typeof(RectTransform), typeof(Text));
            label.transform.SetParent(button.transform, false);
            Views.Stretch(label);
            label.GetComponent<Text>().text = type.ToString();
        }

        // The player's bar: avatar, level progress, coins and level; the experience effect waits inactive.
        static PlayerBar PlayerBarView(Transform view)
        {
            PlayerBar bar = (PlayerBar)Views.Part(view, "playerBar", typeof(PlayerBar));
            // The bar spans 50 to 350 across and 620 to 700 up.
            Place(bar.gameObject, new Rect(200, 660, 300, 80));
            Fill(bar);
            // The Filled type lets the image's fillAmount decide how much of it shows.
            bar.progress.type = Image.Type.Filled;
            ExpBar fx = (ExpBar)Views.Part(bar.transform, "fxObjectPrefab", typeof(ExpBar));
            Fill(fx);
            bar.fxObjectPrefab = fx.gameObject;
            bar.fxObjectPrefab.SetActive(false);
            return bar;
        }

        // Under the player's bar: the coins, a count per main resource, the level with its experience.
        static void Bars(Transform view)
        {
            // One entry object serves as the element prefab of both the coins bar and the resource
            // counts.
            GameObject entry = Views.Make<UpgradeCostItem>("entry");
            ResourcesBar coins = (ResourcesBar)Views.Part(view, "resourcesBar", typeof(ResourcesBar));
            // Coins, counts and level sit in one row at height 605, spanning 60 to 160, 180 to 380
            // and 400 to 640 across.
            Place(coins.gameObject, new Rect(110, 605, 100, 30));
            coins.elementPrefab = entry;
            // The coins bar gets an empty item array rather than null.
            coins.items = new Equipment.Item[0];
            coins.coinRrepresentation = Data.Sprite("Coin");
            ResourceIndicator counts = (ResourceIndicator)Views.Part(view, "resourceIndicator", typeof(ResourceIndicator));
            Place(counts.gameObject, new Rect(280, 605, 200, 30));
            counts.resourceItemPrefab = entry;
            LevelIndicator level = (LevelIndicator)Views.Part(view, "levelIndicator", typeof(LevelIndicator));
            Place(level.gameObject, new Rect(520, 605, 240, 30));
            Fill(level);
        }

        // A part at a fixed place on the screen, anchored to the bottom left corner.
        static void Place(GameObject part, Rect place)
        {
            // The Rect's x and y become anchoredPosition, and with both anchors at the bottom left
            // and the pivot at the centre they mark the part's centre; width and height become
            // sizeDelta. BagMenu's (1220, 660, 80, 80), for example, spans 1180 to 1260 across and
            // 620 to 700 up. The cast needs a RectTransform on the part.
            RectTransform rect = (RectTransform)part.transform;
            rect.anchorMin = rect.anchorMax = Vector2.zero;
            rect.pivot = new Vector2(0.5f, 0.5f);
            rect.sizeDelta = place.size;
            rect.anchoredPosition = place.position;
        }

        // Gives each empty view field of a part made in place a child, as Views.Make does for a prefab.
        static void Fill(Component component)
        {
            // DeclaredOnly limits the loop to fields declared on the component's own type, so
            // fields inherited from a base class are never filled here.
            foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Only public or [SerializeField] fields that are currently null qualify. A
                // value-type field never reads as null and is skipped, and a field already set is
                // left alone.
                if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && field.GetValue(component) == null)
                {
                    // Views.Part is asked for a child named after the field, of the field's type;
                    // a null result leaves the field unset.
                    object part = Views.Part(component.transform, field.Name, field.FieldType);
                    if (part != null)
                    {
                        field.SetValue(component, part);
                    }
                }
            }
        }

        static GameObject PromoPopupView()
        {
            GameObject view = Views.Make<PromoPopupStateConnector>();
            PromoPopupStateConnector connector = view.GetComponent<PromoPopupStateConnector>();
            // The remove-ads button moves under the removeAds object and keeps its local layout.
            connector.removeAdsButton.transform.SetParent(connector.removeAds.transform, false);
            return view;
        }

        // A module prefab for every GameplayModules value a PlayerMode can ask for. Fields a module
        // is given by the object it serves stay empty.
        static List<GameplayModule> Modules()
        {
            // The list holds eleven modules; four of them (riding, furniture placing, structure
            // placing and terrain editing) do not snap to their model.
            return new List<GameplayModule>
            {
                Farming(),
                FurniturePlacing(),
                GeneratingStructure(),
                Module<MobRidingModule>(GameplayModules.Riding, false, "rideableScript"),
                StructurePlacing(),
                TerrainEditing(),
                Module<ConstructionSiteModule>(GameplayModules.ConstructionSite, true, "constructionSite"),
                Interaction(),
                Module<MinigameInteractionModule>(GameplayModules.MinigameInteraction, true, "minigame"),
                MobInteraction(),
                Module<StructurePickupIndicatorModule>(GameplayModules.StructurePickup, true, "structure"),
            };
        }

        static T Module<T>(GameplayModules type, bool snapToModel, params string[] givenFields) where T : GameplayModule
        {
            // The prefab is named after the module type, such as FarmingModule.
            GameObject view = Views.Make<T>(type + "Module");
            T module = view.GetComponent<T>();
            module.moduleType = type;
            module.snapToModel = snapToModel;
            foreach (string name in givenFields)
            {
                // Each given name needs a direct child of that name, which is detached, and a
                // public field of that name on T, which is cleared. Transform.Find or
                // Type.GetField returns null otherwise, and the call throws. Farming and
                // StructurePlacing then put standalone prefabs back into some of these fields.
                view.transform.Find(name).SetParent(null, false);
                typeof(T).GetField(name).SetValue(module, null);
            }
            if (snapToModel)
            {
                SnapButtons(view.transform, module.transformToSnapToModel);
            }
            return module;
        }

        // A module that follows its object: its buttons and repeat areas sit in a row on the point
        // SnapToModel moves, each the size of a button.
        static void SnapButtons(Transform view, RectTransform snapped)
        {
            // The buttons are collected first and moved afterwards, because reparenting while
            // looping over childCount and GetChild would shift the indices and skip children.
            List<Transform> buttons = new List<Transform>();
            for (int i = 0; i < view.childCount; i++)
            {
                Transform part = view.GetChild(i);
                // Only direct children with a Button or SimpleRepeatButton move; other children
                // stay where they are.
                if (part.GetComponent<Button>() != null || part.GetComponent<SimpleRepeatButton>() != null)
                {
                    buttons.Add(part);
                }
            }
            for (int i = 0; i < buttons.Count; i++)
            {
                RectTransform rect = (RectTransform)buttons[i];
                rect.SetParent(snapped, false);
                rect.anchorMin = rect.anchorMax = new Vector2(0.5f, 0.5f);
                rect.sizeDelta = new Vector2(100, 100);
                // Buttons are 100 wide with a gap of 10, so the first sits at x 0 from the snapped
                // point's centre, the second at 110 and the third at 220.
                rect.anchoredPosition = new Vector2(110 * i, 0);
            }
        }

        // Near a mob: the pet area shows its icon, the follow button its follow or unfollow icon.
        static GameplayModule MobInteraction()
        {
            // This is called with no field names, so no fields are cleared.
            MobInteractionModule module = Module<MobInteractionModule>(GameplayModules.MobInteraction, true);
            module.petButton.gameObject.AddComponent<Image>().sprite = Resources.Load<Sprite>("Icons/pet");
            module.mobFollowIcon.transform.SetParent(module.followButton.transform, false);
            module.mobFollowSprite = Resources.Load<Sprite>("Icons/follow");
            module.mobUnfollowSprite = Resources.Load<Sprite>("Icons/unfollow");
            return module;
        }

        // The interaction button shows one of two icons and plays the gathering animation.
        static GameplayModule Interaction()
        {
            // The twoIcons child and field are removed. Icons then builds a separate icons child
            // on the button, whose TwoIcons switches between Icons/interact and
            // Icons/interactDisabled.
            InteractionModule module = Module<InteractionModule>(GameplayModules.Interaction, true, "twoIcons");
            Icons(module.interactionButton.transform, "interact");
            // The Animator is added without a controller.
            module.interactionButton.gameObject.AddComponent<Animator>();
            return module;
        }

        // A button's icon that shows its "enabled" or its "disabled" sprite.
        static void Icons(Transform button, string name)
        {
            GameObject icon = (GameObject)Views.Part(button, "icons", typeof(GameObject));
            icon.AddComponent<Image>();
            TwoIcons icons = icon.AddComponent<TwoIcons>();
            // For the name water, the ids enabled and disabled map to Icons/water and
            // Icons/waterDisabled.
            icons.first = new IdIcon { id = "enabled", sprite = Resources.Load<Sprite>("Icons/" + name) };
            icons.second = new IdIcon { id = "disabled", sprite = Resources.Load<Sprite>("Icons/" + name + "Disabled") };
        }

        // The farming module: its interact button's two icons, the seed panel (a button per seed and its
        // close button), the water slider 0..1, the water item watering takes.
        static GameplayModule Farming()
        {
            // field comes from the served object; seedButtonPrefab is cleared and then replaced
            // two lines below by the standalone button Generators.SeedButton makes.
            FarmingModule module = Module<FarmingModule>(GameplayModules.Farming, true, "field", "seedButtonPrefab");
            Icons(module.interactButton.transform, "water");
            module.seedButtonPrefab = Generators.SeedButton();
            module.waterLevelSlider.minValue = 0;
            module.waterLevelSlider.maxValue = 1;
            // The seed buttons' holder and the close button move under plantingModule and keep
            // their local layout.
            module.SeedButtonsHolder.SetParent(module.plantingModule.transform, false);
            module.closePlanting.transform.SetParent(module.plantingModule.transform, false);
            // FindObjectOfType needs an ItemManager already in the scene, such as the one
            // GameManagers.Add puts on the managers object; with none it returns null and this
            // line throws.
            module.water = UnityEngine.Object.FindObjectOfType<Equipment.ItemManager>().itemContrainer.GetItem("Water");
            return module;
        }

        // The generating building's module: the open button, and the upgrade's countdown, slider and
        // "upgrade now" in the panel shown while it upgrades.
        static GameplayModule GeneratingStructure()
        {
            GeneratingStructureModule module = Module<GeneratingStructureModule>(GameplayModules.GeneratingStructure, true, "structure");
            // The countdown, the upgrade-now button and the slider move into
            // upgradeInProgressPanel.
            foreach (Component part in new Component[] { module.upgradeTextCounter, module.upgradeNowButton, module.progressSlider })
            {
                part.transform.SetParent(module.upgradeInProgressPanel.transform, false);
            }
            return module;
        }

        // Placing furniture: the up and down buttons are the editor's, on its debug panel.
        static GameplayModule FurniturePlacing()
        {
            FurniturePlacingModule module = Module<FurniturePlacingModule>(GameplayModules.FurniturePlacing, false, "roundPos");
            module.moveUp.transform.SetParent(module.DebugPanel.transform, false);
            module.moveDown.transform.SetParent(module.DebugPanel.transform, false);
            return module;
        }

        // Placing a structure: the moving cube, its outline and the grid of allowed places.
        static GameplayModule StructurePlacing()
        {
            StructurePlacerModule module = Module<StructurePlacerModule>(GameplayModules.StructurePlacing, false, "cubeVisualizationPrefab", "placementCube", "placementGrid");
            // The three fields Module cleared are refilled with standalone prefabs, and the tint
            // and the grid each get their own new material on the Standard shader.
            module.placementCube = EngineHost.NewPrefab("placementCube");
            module.cubeVisualizationPrefab = EngineHost.NewPrefab("cubeVisualization", typeof(MeshFilter), typeof(MeshRenderer));
            module.placementGrid = EngineHost.NewPrefab("placementGrid", typeof(MeshFilter), typeof(MeshRenderer));
            module.cubeVisualizationPrefab.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "placementTint" };
            module.placementGrid.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "placementGrid" };
            return module;
        }

        // Terrain editing: the objects each edit mode shows.
        static GameplayModule TerrainEditing()
        {
            TerrainEditingModule module = Module<TerrainEditingModule>(GameplayModules.TerrainEditing, false, "brushPrefab");
            module.brushPrefab = EngineHost.NewPrefab("brush", typeof(MeshFilter), typeof(MeshRenderer));
            module.flattenModeObjects = new List<GameObject> { module.flattenTerrain.gameObject, module.flattenHeightSlider.gameObject };
            module.roundBrushObjects = new List<GameObject> { module.upTerrain.gameObject, module.lowerTerrain.gameObject, module.brushSizeUp.gameObject, module.brushSizeDown.gameObject };
            module.deleteObjects = new List<GameObject> { module.deleteButton.gameObject };
            module.paintObjects = new List<GameObject> { module.paintButton.gameObject, module.biomDropdown.gameObject };
            // AddOptions appends, so if the dropdown had no earlier options the indices are 0
            // Flatten, 1 Round, 2 Delete and 3 Paint, and value 1 starts the module in Round.
            module.modeDropdown.AddOptions(new List<Dropdown.OptionData> { new Dropdown.OptionData { text = "Flatten" }, new Dropdown.OptionData { text = "Round" }, new Dropdown.OptionData { text = "Delete" }, new Dropdown.OptionData { text = "Paint" } });
            module.modeDropdown.value = 1;
            return module;
        }
    }
}
