// The scenes the game loads by name, each built in code with the components and values a scene would hold.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
    public static class Scenes
    {
        public const string First = "Title";

        public static void Register()
        {
            EngineHost.RegisterScene("Title", BuildTitle);
            EngineHost.RegisterScene("Intro", () => { });
            EngineHost.RegisterScene("Gameplay", () => { });
            EngineHost.RegisterScene("Empty", () => { new GameObject("RandomNumbersTests", typeof(RandomNumbersTests)); });
        }

        static void BuildTitle()
        {
            MainCamera();
            UiCanvas();
        }

        public static Camera MainCamera()
        {
            GameObject camera = new GameObject("Main Camera", typeof(Camera));
            camera.tag = "MainCamera";
            return camera.GetComponent<Camera>();
        }

        public static Canvas UiCanvas()
        {
            GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            new GameObject("EventSystem", typeof(EventSystem));
            return canvas.GetComponent<Canvas>();
        }
    }
}
