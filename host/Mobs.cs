// The world's mobs as their assets held them: the MobList of the MobsSupervisor (a cow of the
// grassy biomes, a sheep of the open land) and the mob prefab: Mob, MobNavigator, Rigidbody, the
// body box, the "walking" Animator, the "Front" trigger that sees obstacles, the Interactable that
// shows the mob interaction module, and the Pettable, Chattable and Rideable add-ons; the chat
// state a talking mob opens.
using System.Collections.Generic;
using Common.Managers;
using Menu;
using Mobs;
using UnityEngine;
using UnityEngine.UI;
using WorldGenerator;

namespace Host
{
    public static class MobAssets
    {
        public static MobList List()
        {
            MobList list = ScriptableObject.CreateInstance<MobList>();
            list.name = "MobList";
            list.possibleMobs.Add(Info("Cow", new Vector3(0.8f, 1f, 1.6f), "Mooo",
                PixelColorsProvider.PixelType.GRASSLAND, PixelColorsProvider.PixelType.LAND, PixelColorsProvider.PixelType.RAINFOREST));
            list.possibleMobs.Add(Info("Sheep", new Vector3(0.6f, 0.8f, 1f), "Baa",
                PixelColorsProvider.PixelType.LAND, PixelColorsProvider.PixelType.BARE, PixelColorsProvider.PixelType.TUNDRA));
            return list;
        }

        // The chat over the gameplay, kept with the other states.
        public static void AddStates(Transform states)
        {
            Scenes.AddState<ChatBotState>(states, ChatView());
        }

        static MobInfo Info(string name, Vector3 size, string greeting, params PixelColorsProvider.PixelType[] bioms)
        {
            MobInfo info = ScriptableObject.CreateInstance<MobInfo>();
            info.name = name;
            info.mobName = name;
            info.bioms = new List<PixelColorsProvider.PixelType>(bioms);
            info.limitPerChunk = 3;
            info.minimalGroupSize = 2;
            info.groupingProbability = 0.5f;
            info.prefab = Prefab(name, size, greeting);
            return info;
        }

        static GameObject Prefab(string name, Vector3 size, string greeting)
        {
            GameObject prefab = EngineHost.NewPrefab(name, typeof(Mob), typeof(MobNavigator), typeof(Rigidbody), typeof(BoxCollider),
                typeof(Animator), typeof(Interactable), typeof(Pettable), typeof(Chattable), typeof(Rideable));
            Mob mob = prefab.GetComponent<Mob>();
            MobNavigator navigator = prefab.GetComponent<MobNavigator>();
            navigator.speed = 2f;
            navigator.angularSpeed = 240f;
            navigator.stoppingDistance = 0.5f;
            Rigidbody body = prefab.GetComponent<Rigidbody>();
            body.constraints = RigidbodyConstraints.FreezeRotation;
            // Held still until the chunk it stands on says its ground collider is there.
            body.isKinematic = true;
            BoxCollider box = prefab.GetComponent<BoxCollider>();
            box.size = size;
            // Reaching a little below the feet, so the mob's own rays from its feet start inside it.
            box.center = new Vector3(0f, size.y / 2f - 0.1f, 0f);
            prefab.GetComponent<Interactable>().moduleToShow = GameplayModules.MobInteraction;
            mob.navigator = navigator;
            mob.body = body;
            mob.animator = prefab.GetComponent<Animator>();

            GameObject graphic = Child(prefab, "body", new Vector3(0f, size.y / 2f, 0f));
            graphic.transform.localScale = size;
            graphic.AddComponent<MeshFilter>().sharedMesh = Cube();
            graphic.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = name };

            // The obstacle feeler just ahead of the body, not touching it.
            GameObject front = Child(prefab, "Front", new Vector3(0f, size.y / 2f, size.z / 2f + 0.5f));
            BoxCollider feeler = front.AddComponent<BoxCollider>();
            feeler.isTrigger = true;
            feeler.size = new Vector3(size.x, size.y * 0.6f, 0.6f);
            mob.forwardObstacleIndicator = front.AddComponent<TriggerIndicator>();

            Pettable pettable = prefab.GetComponent<Pettable>();
            pettable.tamedIndicator = Child(prefab, "tamedIndicator", new Vector3(0f, size.y + 0.5f, 0f));
            pettable.levelFill = Child(pettable.tamedIndicator, "levelFill", Vector3.zero).transform;
            pettable.levelFill.localScale = new Vector3(0f, 1f, 1f);
            pettable.tamedIndicator.SetActive(false);

            Chattable chattable = prefab.GetComponent<Chattable>();
            chattable.botName = name;
            chattable.isMale = name == "Cow";
            chattable.chatBotSeed = name.Length;
            chattable.customAnswers.answers.Add(new ChatBotState.CustomAnswer { question = "hello", answer = greeting + "!" });

            Rideable rideable = prefab.GetComponent<Rideable>();
            rideable.mob = mob;
            rideable.humanPosition = Child(prefab, "humanPosition", new Vector3(0f, size.y, 0f)).transform;
            rideable.humanConfig = RiderPose();
            rideable.cameraConfig = new CameraConfiguration { distance = 5f, distanceMin = 2f, distanceMax = 6f, offset = new Vector3(0f, 2.5f, 0f) };
            return prefab;
        }

        // The rider sits astride: legs forward and apart.
        static RideableHumanConfig RiderPose()
        {
            RideableHumanConfig config = ScriptableObject.CreateInstance<RideableHumanConfig>();
            config.name = "RiderPose";
            config.bodyparts = new[]
            {
                new RideableBodyPart { transformName = "LeftLeg", positionOnRide = new Vector3(-0.25f, -0.1f, 0f), rotationOnRide = Quaternion.Euler(-80f, 0f, -15f) },
                new RideableBodyPart { transformName = "RightLeg", positionOnRide = new Vector3(0.25f, -0.1f, 0f), rotationOnRide = Quaternion.Euler(-80f, 0f, 15f) }
            };
            return config;
        }

        static GameObject Child(GameObject parent, string name, Vector3 position)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            child.transform.localPosition = position;
            return child;
        }

        static Mesh Cube()
        {
            GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            Mesh mesh = cube.GetComponent<MeshFilter>().sharedMesh;
            Object.DestroyImmediate(cube);
            return mesh;
        }

        // The chat: the bot's name and the messages, the typed line with its send button, close, the
        // background behind it all and the tame panel with its slider 0..1.
        static GameObject ChatView()
        {
            GameObject view = Views.Make<ChatBotStateConnector>();
            ChatBotStateConnector connector = view.GetComponent<ChatBotStateConnector>();
            connector.background.transform.SetAsFirstSibling();
            connector.background.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.5f);
            connector.tameSlider.minValue = 0f;
            connector.tameSlider.maxValue = 1f;
            connector.tameSlider.transform.SetParent(connector.tamePanel.transform, false);
            return view;
        }
    }
}
