// The paid tap minigames: a duck-shooting stand and a dunk tank set on the ground beside the start,
// their ticket and reward settings, and the tap-minigame screen.
using Common.Managers;
using Common.Managers.States;
using Menu;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class Minigames
    {
        // The two stands stand this far ahead of the player, to its right, one beside the other.
        public const float Ahead = 8f;
        public const float Aside = 6f;

        // The settings of ModelManager and the minigame screen, kept with the managers.
        public static void AddState(Transform managers)
        {
            ModelManager model = managers.GetComponent<ModelManager>();
            model.minigameSettings.configs.Add(new MinigameSettingsModule.MinigameConfig { name = "duckshooting", entryCost = 10, rewardPerPoint = 10 });
            model.minigameSettings.configs.Add(new MinigameSettingsModule.MinigameConfig { name = "dunktank", entryCost = 10, rewardPerPoint = 15 });
            Scenes.AddState<TapMinigameState>(managers, TapMinigameView());
        }

        // The Gameplay scene's placer of the stands.
        public static void Build()
        {
            new GameObject("Minigames", typeof(MinigamePlacer));
        }

        // The whole screen is the tap button; the return button, the score and three chance marks lie on it.
        static GameObject TapMinigameView()
        {
            GameObject view = EngineHost.NewPrefab("TapMinigameStateConnector", typeof(RectTransform), typeof(TapMinigameStateConnector));
            Views.Stretch(view);
            TapMinigameStateConnector connector = view.GetComponent<TapMinigameStateConnector>();
            connector.tapButton = (Button)Views.Part(view.transform, "tapButton", typeof(Button));
            connector.tapButton.gameObject.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
            connector.returnButton = (Button)Views.Part(view.transform, "returnButton", typeof(Button));
            connector.returnButton.gameObject.AddComponent<Image>();
            Place(connector.returnButton.gameObject, new Rect(60, 660, 80, 80));
            connector.scoreHolder = (GameObject)Views.Part(view.transform, "scoreHolder", typeof(GameObject));
            Place(connector.scoreHolder, new Rect(640, 660, 200, 80));
            connector.scoreText = (Text)Views.Part(connector.scoreHolder.transform, "scoreText", typeof(Text));
            connector.scoreText.text = "0";
            for (int i = 0; i < connector.chancesIndicators.Length; i++)
            {
                GameObject chance = (GameObject)Views.Part(view.transform, "chance" + (i + 1), typeof(GameObject));
                chance.AddComponent<Image>().sprite = Resources.Load<Sprite>("UI/chance");
                Place(chance, new Rect(1040 + 60 * i, 660, 50, 50));
                connector.chancesIndicators[i] = chance;
            }
            return view;
        }

        static void Place(GameObject part, Rect place)
        {
            RectTransform rect = (RectTransform)part.transform;
            rect.anchorMin = rect.anchorMax = Vector2.zero;
            rect.sizeDelta = place.size;
            rect.anchoredPosition = place.position;
        }

        static RuntimeAnimatorController Clips(string name, params string[] clips)
        {
            AnimationClip[] made = new AnimationClip[clips.Length];
            for (int i = 0; i < clips.Length; i++)
            {
                made[i] = EngineHost.MakeAnimationClip(clips[i], 0.5f);
            }
            return EngineHost.MakeAnimatorController(name, made);
        }

        static GameObject Child(Transform parent, string name, Vector3 localPosition, params System.Type[] components)
        {
            GameObject child = new GameObject(name, components);
            child.transform.SetParent(parent, false);
            child.transform.localPosition = localPosition;
            return child;
        }

        // A stand the player can look at: its box on the Interactable layer shows the minigame module.
        static GameObject Stand(string name, Vector3 position, Quaternion rotation, System.Type minigame)
        {
            GameObject stand = new GameObject(name, typeof(BoxCollider), minigame, typeof(Interactable));
            stand.transform.position = position;
            stand.transform.rotation = rotation;
            BoxCollider box = stand.GetComponent<BoxCollider>();
            box.size = new Vector3(3f, 6f, 3f);
            box.center = new Vector3(0f, 3f, 0f);
            stand.GetComponent<Interactable>().moduleToShow = GameplayModules.MinigameInteraction;
            return stand;
        }

        // The duck stand: a duck that hides, rises and is shot (its clips' lengths time the rounds),
        // the gun the cloned camera holds and the shaker over the camera place.
        public static DuckShootMinigame DuckStand(Vector3 position, Quaternion rotation)
        {
            GameObject stand = Stand("DuckStand", position, rotation, typeof(DuckShootMinigame));
            DuckShootMinigame game = stand.GetComponent<DuckShootMinigame>();
            game.duck = Child(stand.transform, "duck", new Vector3(0f, 2f, 0.5f), typeof(Animator));
            game.duckAnimator = game.duck.GetComponent<Animator>();
            game.duckAnimator.runtimeAnimatorController = Clips("Duck", "hide", "shoot", "reset");
            game.duckHitFx = Child(game.duck.transform, "duckHitFx", Vector3.zero, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            game.cameraTransform = Child(stand.transform, "cameraTransform", new Vector3(0f, 2f, -4f), typeof(CameraShaker)).transform;
            game.cameraShaker = game.cameraTransform.GetComponent<CameraShaker>();
            game.gun = Child(game.cameraTransform, "gun", new Vector3(0.3f, -0.3f, 0.6f), typeof(Animator));
            game.gun.GetComponent<Animator>().runtimeAnimatorController = Clips("Gun", "shot");
            game.gunShotFx = Child(game.gun.transform, "gunShotFx", new Vector3(0f, 0f, 0.5f), typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            return game;
        }

        // The dunk tank: the camera place in front, the "Target" board on its front and the one sitting
        // in it (its Animator takes "Hit"), and the ball prefab the game circles and throws.
        public static ThrowMinigame DunkTank(Vector3 position, Quaternion rotation)
        {
            GameObject stand = Stand("DunkTank", position, rotation, typeof(ThrowMinigame));
            ThrowMinigame game = stand.GetComponent<ThrowMinigame>();
            game.cameraPos = Child(stand.transform, "cameraPos", new Vector3(0f, 4f, -6f));
            GameObject target = Child(stand.transform, "Target", new Vector3(0f, 4f, -1.8f), typeof(BoxCollider));
            target.GetComponent<BoxCollider>().size = new Vector3(3f, 4f, 0.5f);
            game.animator = Child(stand.transform, "Dunkee", new Vector3(0f, 3f, 0f), typeof(Animator)).GetComponent<Animator>();
            game.animator.runtimeAnimatorController = Clips("Dunkee", "Hit");
            game.objectToThrow = EngineHost.NewPrefab("Ball", typeof(Rigidbody), typeof(SphereCollider));
            game.objectToThrow.GetComponent<Rigidbody>().useGravity = false;
            game.objectToThrow.GetComponent<SphereCollider>().radius = 0.15f;
            return game;
        }

        // Sets the stands beside the start once the gameplay runs and the ground under them has loaded.
        class MinigamePlacer : MonoBehaviour
        {
            bool placed;

            void Update()
            {
                if (placed || WorldSupervisor.instance == null || !Manager.Contains<StateMachineManager>()
                    || FindObjectOfType<GameplayStateConnector>() == null)
                {
                    return;
                }
                Transform player = WorldSupervisor.instance.GetPlayerScript().playerObject.transform;
                Vector3 forward = new Vector3(player.forward.x, 0f, player.forward.z).normalized;
                Vector3 right = new Vector3(forward.z, 0f, -forward.x);
                RaycastHit duckGround;
                RaycastHit tankGround;
                if (!Ground(player.position + forward * Ahead + right * Aside, out duckGround) || !Ground(player.position + forward * Ahead + right * 2f * Aside, out tankGround))
                {
                    return;
                }
                placed = true;
                Quaternion facing = Quaternion.LookRotation(forward);
                DuckStand(duckGround.point, facing);
                DunkTank(tankGround.point, facing);
            }

            static bool Ground(Vector3 place, out RaycastHit ground)
            {
                return Physics.Raycast(place + Vector3.up * 200f, Vector3.down, out ground, 400f, LayerConst.GetTerrainLayerMask());
            }
        }
    }
}
