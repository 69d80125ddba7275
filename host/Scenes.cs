// The scenes the game loads by name, each built in code with the components and values a scene would hold.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Common.Crosspromo;
using Common.Managers;
using Common.Managers.States;
using Common.Managers.States.UI;
using Menu;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static class Scenes
    {
        public const string First = "Title";

        public static void Register()
        {
            // Each scene name is bound to a builder that creates that scene's objects in code; the
            // "Title" name here matches First.
            EngineHost.RegisterScene("Title", BuildTitle);
            EngineHost.RegisterScene("Intro", TitleFlow.BuildIntro);
            EngineHost.RegisterScene("Gameplay", Gameplay.Build);
            // The "Empty" scene holds only one object carrying a RandomNumbersTests component.
            EngineHost.RegisterScene("Empty", () => { new GameObject("RandomNumbersTests", typeof(RandomNumbersTests)); });
            // The check keeps StateStack from being added to Commands.ScreenParts a second time if
            // Register runs again.
            if (!Commands.ScreenParts.Contains(StateStack))
            {
                Commands.ScreenParts.Add(StateStack);
            }
        }

        static void BuildTitle()
        {
            MainCamera();
            Managers();
        }

        // The managers, kept across scene loads, with the state machine's states and the canvas.
        static void Managers()
        {
            // A single object carries every manager, and the canvas and each state are parented to
            // it, so they share its lifetime.
            GameObject managers = new GameObject("Managers", typeof(StateMachineManager), typeof(CanvasManager), typeof(TranslationsManager),
                typeof(ModelManager), typeof(StatsManager), typeof(CrosspromoManager), typeof(ToastManager));
            Canvas canvas = UiCanvas();
            canvas.transform.SetParent(managers.transform, false);
            managers.GetComponent<CanvasManager>().canvas = canvas;
            managers.GetComponent<ModelManager>().sog.url = "https://example.com/other-games";
            // One ad reward config is added: "softcurrency" with a value of 100.
            managers.GetComponent<ModelManager>().adRewardsSettings.configs.Add(new ModelManager.AdRewardConfig { name = "softcurrency", value = 100 });
            // The toast prefab is a view built from Toast's fields, and the manager holds its
            // Toast component.
            managers.GetComponent<ToastManager>().toastPrefab = Views.Make<Toast>().GetComponent<Toast>();

            // States go directly under the managers object, not under a separate child.
            Transform states = managers.transform;
            AddState<WaitState>(states, Views.Make<WaitStateConnector>());
            AddState<PauseState>(states, Views.Make<PauseStateConnector>());
            AddState<GenericPopupState>(states, GenericPopupView());
            AddState<GetForAdPopupState>(states, Views.Make<GetForAdPopupStateConnector>());
            AddState<RateUsState>(states, RateUsView());
            AddState<FeedbackState>(states, Views.Make<FeedbackStateConnector>());
            AddState<IntroState>(states, Views.Make<IntroStateConnector>());
            // The other builders add their managers and states to this same object;
            // TitleFlow.Build also sets the state machine's start state.
            GameManagers.Add(managers);
            DevMode.Add(managers);
            Hud.AddStates(states);
            BuildingMenus.AddStates(managers, states);
            TitleFlow.Build(managers.transform, states);
            Map.Add(managers.transform);
        }

        /// <summary>
        /// Creates a child named after T and adds T to it. T's public field "connectorPrefab" is
        /// then set by reflection, so T must declare a public field of that name, or GetField
        /// returns null and the call throws.
        /// </summary>
        public static T AddState<T>(Transform parent, GameObject connectorPrefab) where T : State
        {
            GameObject go = new GameObject(typeof(T).Name);
            go.transform.SetParent(parent, false);
            T state = go.AddComponent<T>();
            typeof(T).GetField("connectorPrefab").SetValue(state, connectorPrefab);
            return state;
        }

        // The OK and Cancel buttons each sit in a container the popup hides when it has no action.
        static GameObject GenericPopupView()
        {
            GameObject view = Views.Make<GenericPopupStateConnector>();
            GenericPopupStateConnector connector = view.GetComponent<GenericPopupStateConnector>();
            // Each button is wrapped in a stretched container, so hiding the container hides the
            // button with it.
            InContainer(connector.okButton.transform, "okContainer");
            InContainer(connector.cancelButton.transform, "cancelContainer");
            return view;
        }

        static void InContainer(Transform part, string name)
        {
            GameObject container = new GameObject(name, typeof(RectTransform));
            // The container takes the part's old parent first, then the part moves inside it
            // without keeping its world position.
            container.transform.SetParent(part.parent, false);
            Views.Stretch(container);
            part.SetParent(container.transform, false);
        }

        // Five star buttons under "stars", in order.
        static GameObject RateUsView()
        {
            GameObject view = Views.Make<RateUsStateConnector>();
            Transform stars = view.GetComponent<RateUsStateConnector>().stars;
            // i runs from 1 to 5, making star1 through star5; through Views.Part each is a
            // stretched child with a Button and a Text label.
            for (int i = 1; i <= 5; i++)
            {
                Views.Part(stars, "star" + i, typeof(Button));
            }
            return view;
        }

        public static Camera MainCamera()
        {
            GameObject camera = new GameObject("Main Camera", typeof(Camera));
            // The "MainCamera" tag is what lets Camera.main find this camera.
            camera.tag = "MainCamera";
            return camera.GetComponent<Camera>();
        }

        public static Canvas UiCanvas()
        {
            GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            RectTransform rect = (RectTransform)canvas.transform;
            // Anchors and pivot sit at the bottom-left, and the size is the screen's pixel size at
            // build time; a 1920x1080 screen gives a 1920x1080 rect.
            rect.anchorMin = rect.anchorMax = rect.pivot = Vector2.zero;
            rect.sizeDelta = new Vector2(Screen.width, Screen.height);
            // The EventSystem stays at the scene root and is not parented to the canvas.
            new GameObject("EventSystem", typeof(EventSystem));
            return canvas.GetComponent<Canvas>();
        }

        // The state stack, bottom first.
        static string StateStack()
        {
            // Without a StateMachineManager, the screen part adds an empty string.
            if (!Manager.Contains<StateMachineManager>())
            {
                return "";
            }
            // The private "stack" field is read by reflection; a title with a popup above it
            // prints "states TitleState > GenericPopupState".
            FieldInfo field = typeof(StateMachineManager).GetField("stack", BindingFlags.Instance | BindingFlags.NonPublic);
            List<State> stack = (List<State>)field.GetValue(Manager.Get<StateMachineManager>());
            return "states " + string.Join(" > ", stack.Select(state => state.GetType().Name)) + "\n";
        }
    }
}
