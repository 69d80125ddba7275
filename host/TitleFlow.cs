// The title screen, the world carousel and the intro: the managers, states and views the "Title" and "Intro" scenes hold.
using System.Collections.Generic;
using com.ootii.Cameras;
using Common.GameUI;
using Common.Managers;
using Menu;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class TitleFlow
    {
        // The layer the carousel's world models are drawn on.
        public const int WorldLayer = 16;

        // Adds the title flow's managers and states under the kept "Managers" object and sets the first state.
        public static void Build(Transform managers, Transform states)
        {
            EngineHost.SetLayerName(WorldLayer, "World");
            WorldManager worldManager = managers.gameObject.AddComponent<WorldManager>();
            worldManager.worlds = MakeWorlds();

            TitleState title = Scenes.AddState<TitleState>(states, TitleView());
            title.layoutPrefab = Layout();
            title.playButtonPrefab = ButtonPrefab("playButton", "PLAY");
            title.rateUsPrefab = ButtonPrefab("rateUsButton", "RATE US");
            title.sogPrefab = ButtonPrefab("sogButton", "SEE OTHER GAMES");
            title.removeAdsPrefab = ButtonPrefab("removeAdsButton", "REMOVE ADS");
            title.privacyPolicyPrefab = ButtonPrefab("privacyPolicyButton", "PRIVACY POLICY");
            managers.GetComponent<StateMachineManager>().startState = title;

            ChangeWorldState changeWorld = Scenes.AddState<ChangeWorldState>(states, ChangeWorldView());
            changeWorld.animatedTitleScreen = AnimatedTitle();
            Scenes.AddState<InitializationState>(states, Views.Make<InitializationStateConnector>());
            Scenes.AddState<WatchAdsState>(states, WatchAdsView());
            Carousel();
        }

        // The worlds of host/Worlds.cs; the last one asks for two videos before it opens.
        static WorldManager.World[] MakeWorlds()
        {
            WorldManager.World[] worlds = new WorldManager.World[Worlds.Count];
            Color[] colors = { new Color(0.3f, 0.7f, 0.3f), new Color(0.9f, 0.8f, 0.4f) };
            for (int i = 0; i < worlds.Length; i++)
            {
                bool locked = i == worlds.Length - 1;
                worlds[i] = new WorldManager.World
                {
                    world = Worlds.Config(i),
                    sector = Worlds.Sector(i),
                    biomMaterialsConfig = Worlds.Materials(i),
                    watchAdToUnlock = locked,
                    numberOfAds = locked ? 2 : 0,
                    model = WorldModel("world" + i, colors[i % colors.Length])
                };
            }
            return worlds;
        }

        // The intro: its camera runs the motors in turn; the last one, "IntroEnd", ends the intro.
        public static void BuildIntro()
        {
            GameObject camera = new GameObject("IntroCamera", typeof(Camera), typeof(CameraController));
            CameraController motors = camera.GetComponent<CameraController>();
            motors.motors.Add(new CameraMotor { Name = "IntroFlyOver", time = 1.5f });
            motors.motors.Add(new CameraMotor { Name = "IntroEnd", time = 1f });
            IntroController intro = new GameObject("IntroController", typeof(IntroController)).GetComponent<IntroController>();
            intro.toDestroy = camera;
            motors.onMotorActivated = intro.StartGame;
        }

        // The title view: the background, the animated title slot and the slot of the injected layout.
        static GameObject TitleView()
        {
            GameObject view = EngineHost.NewPrefab("TitleStateConnector", typeof(RectTransform), typeof(TitleStateConnector));
            Views.Stretch(view);
            TitleStateConnector connector = view.GetComponent<TitleStateConnector>();
            connector.titleImage = (Image)Views.Part(view.transform, "titleImage", typeof(Image));
            connector.animatedTitle = (InjectPrefab)Views.Part(view.transform, "animatedTitle", typeof(InjectPrefab));
            connector.layoutInjector = (InjectPrefab)Views.Part(view.transform, "layoutInjector", typeof(InjectPrefab));
            return view;
        }

        // The layout's slots, the logo first.
        static GameObject Layout()
        {
            GameObject layout = Views.Make<TitleStateInjectedLayout>("TitleLayout");
            layout.GetComponent<TitleStateInjectedLayout>().logoImage.transform.SetAsFirstSibling();
            return layout;
        }

        static GameObject ButtonPrefab(string name, string label)
        {
            GameObject prefab = EngineHost.NewPrefab(name, typeof(RectTransform));
            Views.Stretch(prefab);
            Button button = (Button)Views.Part(prefab.transform, "button", typeof(Button));
            button.GetComponentInChildren<Text>().text = label;
            return prefab;
        }

        // The carousel's view: the title backdrop and the swipe area under the arrows and the world's name;
        // the menu holds the category tabs.
        static GameObject ChangeWorldView()
        {
            GameObject view = Views.Make<ChangeWorldStateConnector>();
            ChangeWorldStateConnector connector = view.GetComponent<ChangeWorldStateConnector>();
            connector.swipeButton.transform.SetAsFirstSibling();
            connector.animatedTitle.transform.SetAsFirstSibling();
            connector.left.GetComponentInChildren<Text>().text = "<";
            connector.right.GetComponentInChildren<Text>().text = ">";
            CategoryPanel(connector.menu.transform);
            return view;
        }

        // The category tabs, each an Image with a LayoutElement and a child Button.
        public static CategoryPanelScript CategoryPanel(Transform parent)
        {
            CategoryPanelScript panel = (CategoryPanelScript)Views.Part(parent, "categories", typeof(CategoryPanelScript));
            panel.buttons = new List<CategoryButton>();
            foreach (CategoryState category in new[] { CategoryState.BUILD, CategoryState.MANAGE, CategoryState.MARKET })
            {
                GameObject tab = new GameObject("tab" + category, typeof(RectTransform), typeof(Image), typeof(LayoutElement), typeof(CategoryButton));
                tab.transform.SetParent(panel.transform, false);
                tab.GetComponent<LayoutElement>().preferredHeight = 60f;
                CategoryButton button = tab.GetComponent<CategoryButton>();
                button.stateToOpen = category;
                button.inactiveColor = new Color(0.5f, 0.5f, 0.5f);
                button.inactiveColorInterior = new Color(0.5f, 0.5f, 0.5f);
                button.interior = new Image[0];
                button.interiorTexts = new Text[0];
                ((Button)Views.Part(tab.transform, tab.name, typeof(Button))).GetComponentInChildren<Text>().text = category.ToString();
                panel.buttons.Add(button);
            }
            return panel;
        }

        // The 3D title backdrop the carousel blurs: a camera of its own.
        static GameObject AnimatedTitle()
        {
            GameObject prefab = EngineHost.NewPrefab("AnimatedTitleScreen", typeof(AnimatedTitleScreen));
            GameObject camera = new GameObject("TitleCamera", typeof(Camera));
            camera.transform.SetParent(prefab.transform, false);
            prefab.GetComponent<AnimatedTitleScreen>().mainCamera = camera.GetComponent<Camera>();
            return prefab;
        }

        // The counter reads "{0}" as the number of videos left.
        static GameObject WatchAdsView()
        {
            GameObject view = Views.Make<WatchAdsStateConnector>();
            WatchAdsStateConnector connector = view.GetComponent<WatchAdsStateConnector>();
            connector.adsCounter.text = "WATCH {0} VIDEOS TO UNLOCK THIS WORLD";
            connector.adsCounter.gameObject.AddComponent<TranslateText>().key = "watchads.counter";
            connector.watchButton.GetComponentInChildren<Text>().text = "WATCH VIDEO";
            connector.returnButton.GetComponentInChildren<Text>().text = "RETURN";
            return view;
        }

        // The world carousel in the Title scene: the container turns its camera around the circle of world models.
        static void Carousel()
        {
            GameObject carousel = new GameObject("LevelThingsContainer", typeof(LevelThingsContainer));
            GameObject camera = new GameObject("LevelCamera", typeof(Camera));
            camera.transform.SetParent(carousel.transform, false);
            camera.SetActive(false);
            LevelThingsContainer container = carousel.GetComponent<LevelThingsContainer>();
            container.levelCamera = camera.GetComponent<Camera>();
            container.blocked = Blocked();
        }

        // The lock over an ad-locked world, with the button that asks for its videos.
        static GameObject Blocked()
        {
            GameObject blocked = EngineHost.NewPrefab("blocked", typeof(RectTransform), typeof(Image), typeof(WorldLock));
            ((RectTransform)blocked.transform).sizeDelta = new Vector2(200f, 200f);
            ((Button)Views.Part(blocked.transform, "unlock", typeof(Button))).GetComponentInChildren<Text>().text = "WATCH ADS TO UNLOCK";
            return blocked;
        }

        // A world's model in the carousel: a block of land whose material takes "_Brightness".
        static GameObject WorldModel(string name, Color color)
        {
            GameObject model = new GameObject(name);
            GameObject land = GameObject.CreatePrimitive(PrimitiveType.Cube);
            land.name = "land";
            land.transform.SetParent(model.transform, false);
            land.transform.localScale = new Vector3(8f, 2f, 8f);
            land.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Lowpoly/BRDFAssets")) { name = name, color = color };
            return EngineHost.MakePrefab(model);
        }
    }
}
