// The player as the "Gameplay" scene holds it: body, controller, camera rig and graphic.
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using Common.Managers;
using Game.Utils;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Builds the player GameObject with its capsule, physics body, animator, sound and controller,
    /// then wires in the graphic from Graphic, the main camera from CameraRig and a sky camera that
    /// follows it. Graphic builds a bone tree and hangs each name in Parts on its bone, setting the
    /// PlayerGraphic field of the same name through reflection. Build also registers PlayerLine
    /// with Commands.ScreenParts, once. PlayerLine reads the controller through
    /// WorldSupervisor.instance when it is called, not the one Build returns, so it stays empty
    /// until the supervisor holds a controller.
    /// </summary>
    public static class PlayerRig
    {
        // The body's parts as PlayerGraphic names them, each under the bone it moves with.
        static readonly string[][] Parts =
        {
            new[] { "Head", "head", "headOverlay" },
            new[] { "Spine", "torso", "torsoOverlay" },
            new[] { "LeftArm", "leftArm", "leftArmOverlay" },
            new[] { "RightArm", "rightArm", "rightArmOverlay" },
            new[] { "LeftHand", "leftHand", "leftHandOverlay", "leftItem", "toolLeftParent" },
            new[] { "RightHand", "rightHand", "rightHandOverlay", "rightItem", "toolRightParent" },
            new[] { "LeftLeg", "leftLeg", "leftLegOverlay" },
            new[] { "RightLeg", "rightLeg", "rightLegOverlay" },
            new[] { "LeftFoot", "leftFoot", "leftFootOverlay" },
            new[] { "RightFoot", "rightFoot", "rightFootOverlay" },
        };

        public static PlayerController Build()
        {
            GameObject player = new GameObject("Player", typeof(Rigidbody), typeof(CapsuleCollider), typeof(ColliderBridge),
                typeof(YPositionKeeper), typeof(Animator), typeof(Audio.SoundSource), typeof(AudioSource), typeof(PlayerController));
            CapsuleCollider capsule = player.GetComponent<CapsuleCollider>();
            // Centre 0.9 with height 1.8 puts the capsule's bottom at the object's origin and its
            // top at 1.8, so the feet built in Graphic rest on the ground.
            capsule.center = new Vector3(0, 0.9f, 0);
            capsule.height = 1.8f;
            capsule.radius = 0.4f;
            Rigidbody body = player.GetComponent<Rigidbody>();
            body.mass = 1f;
            body.useGravity = false;
            // Frozen rotation keeps collisions from tipping the capsule over.
            body.freezeRotation = true;
            YPositionKeeper keeper = player.GetComponent<YPositionKeeper>();
            keeper.height = 0f;
            Animator animator = player.GetComponent<Animator>();
            animator.SetFloat("strafe", 0);
            animator.SetFloat("forward", 0);
            Audio.SoundSource sound = player.GetComponent<Audio.SoundSource>();
            sound.audioSource = player.GetComponent<AudioSource>();
            foreach (string effect in new[] { "ShotgunShoot", "Axe", "Pickaxe", "Sickle", "WateringCan" })
            {
                // Every effect gets a non-null, empty clip array.
                sound.effects.Add(new Audio.SoundSource.SoundEffect { name = effect, clips = new AudioClip[0] });
            }

            PlayerController controller = player.GetComponent<PlayerController>();
            controller.playerObject = player;
            controller.animator = animator;
            controller.soundSource = sound;
            controller.playerGraphic = Graphic(player.transform);
            // One entry for each PlayerTool value, with an empty prefab named after the tool and
            // the sprite at Resources "Tools/<tool>"; Resources.Load gives null when no such
            // sprite exists.
            foreach (PlayerTool tool in Enum.GetValues(typeof(PlayerTool)))
            {
                controller.toolCollection.tools.Add(new ToolCollection.ToolEntry { tool = tool, prefab = EngineHost.NewPrefab(tool.ToString()), sprite = Resources.Load<Sprite>("Tools/" + tool) });
            }

            // The camera is made before the sky camera because SkyCamera needs its transform, and
            // the controller's InputReader lives on the camera object.
            Camera camera = CameraRig(player.transform);
            controller.inputReader = camera.GetComponent<InputReader>();
            controller.cameraTransform = camera.transform;
            SkyCamera(camera.transform);

            // The contains check keeps PlayerLine from being added a second time when Build runs
            // again.
            if (!Commands.ScreenParts.Contains(PlayerLine))
            {
                Commands.ScreenParts.Add(PlayerLine);
            }
            return controller;
        }

        // The graphic: a "human" with the bone tree under "Human_root" and the body's parts on the bones.
        static PlayerGraphic Graphic(Transform player)
        {
            GameObject graphicObject = Child(player, "PlayerGraphic", Vector3.zero);
            PlayerGraphic graphic = graphicObject.AddComponent<PlayerGraphic>();
            graphic.graphicRoot = graphicObject.transform;
            GameObject human = Child(graphicObject.transform, "human", Vector3.zero);
            graphic.wholeBody = human;
            Transform root = Child(human.transform, "Human_root", Vector3.zero).transform;
            // Local offsets add up along the tree: Hips 0.9 + Spine 0.3 + Head 0.5 puts the head
            // at 1.7, and Hips 0.9 + LeftLeg -0.1 + LeftFoot -0.8 puts the feet at 0.
            Transform hips = Child(root, "Hips", new Vector3(0, 0.9f, 0)).transform;
            Transform spine = Child(hips, "Spine", new Vector3(0, 0.3f, 0)).transform;
            Child(spine, "Head", new Vector3(0, 0.5f, 0));
            Transform leftArm = Child(spine, "LeftArm", new Vector3(-0.3f, 0.3f, 0)).transform;
            Transform rightArm = Child(spine, "RightArm", new Vector3(0.3f, 0.3f, 0)).transform;
            Child(leftArm, "LeftHand", new Vector3(0, -0.5f, 0));
            Child(rightArm, "RightHand", new Vector3(0, -0.5f, 0));
            Transform leftLeg = Child(hips, "LeftLeg", new Vector3(-0.15f, -0.1f, 0)).transform;
            Transform rightLeg = Child(hips, "RightLeg", new Vector3(0.15f, -0.1f, 0)).transform;
            Child(leftLeg, "LeftFoot", new Vector3(0, -0.8f, 0));
            Child(rightLeg, "RightFoot", new Vector3(0, -0.8f, 0));

            Material skin = new Material(Shader.Find("Standard")) { name = "skin" };
            Material overlay = new Material(Shader.Find("Standard")) { name = "skinOverlay" };
            foreach (string[] bone in Parts)
            {
                // The first name of every Parts row is a bone created above, so FindDeep finds a
                // parent for each row.
                Transform parent = FindDeep(root, bone[0]);
                for (int i = 1; i < bone.Length; i++)
                {
                    GameObject part = Child(parent, bone[i], Vector3.zero);
                    // Names starting "tool" or ending "Item" stay empty holders. Every other part
                    // gets a renderer and a mesh filter that has no mesh yet.
                    if (!bone[i].StartsWith("tool") && !bone[i].EndsWith("Item"))
                    {
                        MeshRenderer renderer = part.AddComponent<MeshRenderer>();
                        part.AddComponent<MeshFilter>();
                        Material material = bone[i].EndsWith("Overlay") ? overlay : skin;
                        // The torso and its overlay take the legs' material in a second slot.
                        renderer.sharedMaterials = bone[i].StartsWith("torso") ? new[] { material, skin } : new[] { material };
                    }
                    // GetField returns null when PlayerGraphic has no public field with this name,
                    // and SetValue then throws, so each name in Parts must match such a field.
                    typeof(PlayerGraphic).GetField(bone[i]).SetValue(graphic, part);
                }
            }
            return graphic;
        }

        // The main camera, not a child of the player: it orbits the player and reads the HUD's controls.
        static Camera CameraRig(Transform player)
        {
            Camera camera = Scenes.MainCamera();
            // The start pose, 2 up and 3 back at a 30° pitch, matches the orbit's distance of 3
            // and offset of 2 set below.
            camera.transform.position = player.position + new Vector3(0, 2, -3);
            camera.transform.rotation = Quaternion.Euler(30, 0, 0);
            MouseOrbitImproved orbit = camera.gameObject.AddComponent<MouseOrbitImproved>();
            orbit.lookTarget = player;
            orbit.rotationTarget = player;
            orbit.distance = 3f;
            orbit.offset = new Vector3(0, 2, 0);
            InputReader reader = camera.gameObject.AddComponent<InputReader>();
            reader.lookControler = orbit;
            return camera;
        }

        // The sky camera follows the main camera's turns and, at a hundredth, its moves.
        static void SkyCamera(Transform mainCamera)
        {
            GameObject sky = new GameObject("SkyCamera", typeof(Camera), typeof(SkyCamera), typeof(CopyRotation), typeof(CopyMove));
            SkyCamera skyCamera = sky.GetComponent<SkyCamera>();
            skyCamera.copyRot = sky.GetComponent<CopyRotation>();
            skyCamera.copyMove = sky.GetComponent<CopyMove>();
            // The sky camera is not parented to the main camera; it is only handed the camera's
            // transform as its target.
            skyCamera.SetTarget(mainCamera);
        }

        static GameObject Child(Transform parent, string name, Vector3 localPosition)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent, false);
            child.transform.localPosition = localPosition;
            return child;
        }

        static Transform FindDeep(Transform root, string name)
        {
            // The search includes the root itself and inactive children, and returns the first
            // match in hierarchy order, or null when nothing matches.
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
            {
                if (t.name == name)
                {
                    return t;
                }
            }
            return null;
        }

        // The player's line of the screen: position, movement mode, camera, coins and items.
        static string PlayerLine()
        {
            if (WorldSupervisor.instance == null || WorldSupervisor.instance.playerController == null)
            {
                // The line is empty before gameplay has a supervisor with a controller.
                return "";
            }
            PlayerController player = WorldSupervisor.instance.playerController;
            Vector3 at = player.playerObject.transform.position;
            StringBuilder line = new StringBuilder();
            // Invariant culture keeps a decimal point in every locale; position (12.345, 0, -3.06)
            // prints as "(12.3, 0.0, -3.1)".
            line.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "player at ({0:0.0}, {1:0.0}, {2:0.0}) moving {3} camera {4}",
                at.x, at.y, at.z, player.currentMovementMode, player.currentCameraType);
            if (Manager.Contains<SoftCurrencyManager>())
            {
                // Coins are shown only while a SoftCurrencyManager exists. The items line follows
                // on its own line.
                line.Append(" coins ").Append(Manager.Get<SoftCurrencyManager>().softCurrency);
            }
            line.Append('\n');
            if (Manager.Contains<Equipment.ItemManager>())
            {
                line.Append("items ").Append(Items(Manager.Get<Equipment.ItemManager>())).Append('\n');
            }
            return line.ToString();
        }

        static string Items(Equipment.ItemManager items)
        {
            if (items.playerItems == null)
            {
                return "";
            }
            // Only entries with a positive count are listed, for example "Wood 3, Stone 1". If no
            // entry has a positive count, "items " is followed by nothing.
            return string.Join(", ", items.playerItems.GetItemEntries().Where(entry => entry.count > 0).Select(entry => entry.item.itemName + " " + entry.count));
        }
    }
}
