// Developer mode: the managers hold the DeveloperModeBehaviour, switched on from the start when the
// environment variable PROGRAM_DEVELOPER is 1, or later with `menu Developer mode`. Also the debug
// panel's further parts, the test world's resources and the player's skins.
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Behaviours;
using Skins;
using Menu;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class DevMode
    {
        public static void Add(GameObject managers)
        {
            DeveloperModeBehaviour developer = managers.AddComponent<DeveloperModeBehaviour>();
            developer.isDeveloper = Environment.GetEnvironmentVariable("PROGRAM_DEVELOPER") == "1";
            TestWorld();
        }

        static WorldGenerator.SectorAsset testIsland;

        // The developer's test world as Resources held it: a small sector of its own, flat grassland
        // at the height GoToTestWorld lays its rows out at (it scales the textures in place to the
        // sector's width, 1024), and a copy of the first world's config named "testWorld" for a 1024 texture.
        static void TestWorld()
        {
            WorldCreatorConfig config = UnityEngine.Object.Instantiate(Worlds.Config(0));
            config.worldName = "testWorld";
            config.sizeOfTexture = 1024;
            // Chunks of 64 m, samples 4 m apart: the 1024 texels span 4 km and hold the start (1040, 753)
            // and the rows well inside (at the first world's 2 m the start sat on the sector's east edge).
            config.sizeOfChunk = 64;
            // Chunks out to where the rows are laid out, some 90 m from the start.
            config.spawningRange = 8;
            EngineHost.RegisterResource("Data/RealTestWorld/TestWorldConfig", config);
            if (testIsland == null)
            {
                testIsland = Islands.Make(9, 64, 40);
                testIsland.width = 1024;
                testIsland.heightmaps[0].SetPixels(Enumerable.Repeat(WorldGenerator.SectorDrawer.HeightToColor(40f / config.scaleY), 64 * 64).ToArray());
                testIsland.biomesTextures[0].SetPixels(Enumerable.Repeat(WorldGenerator.PixelColorsProvider.GetColor(WorldGenerator.PixelColorsProvider.PixelType.GRASSLAND), 64 * 64).ToArray());
            }
            EngineHost.RegisterResource("Data/RealTestWorld/realTestWorld", testIsland);
        }

        // The debug panel's further parts: the button that turns terrain editing on (its module's close
        // button turns it off), the minimap of the biomes with the player's track, the compass and the
        // buttons that change the player's skin, whole or a part at a time.
        public static void DebugPanel(Transform debugPanel)
        {
            Button button = (Button)Views.Part(debugPanel, "terrainEditingButton", typeof(Button));
            button.GetComponentInChildren<Text>().text = "Terrain";
            button.gameObject.AddComponent<TerrainEditingSwitch>();

            GameObject minimap = (GameObject)Views.Part(debugPanel, "DebugMinimap", typeof(GameObject));
            minimap.AddComponent<RawImage>();
            minimap.AddComponent<DebugMinimap>();
            GameObject compass = (GameObject)Views.Part(debugPanel, "DebugCompass", typeof(GameObject));
            DebugCompass arrows = compass.AddComponent<DebugCompass>();
            arrows.northArrow = (Image)Views.Part(compass.transform, "northArrow", typeof(Image));
            arrows.southArrow = (Image)Views.Part(compass.transform, "southArrow", typeof(Image));

            foreach (string handler in new[] { "NextSkin", "NextHead", "NextBody", "NextLegs" })
            {
                ((Button)Views.Part(debugPanel, handler, typeof(Button))).gameObject.AddComponent<SkinSwitch>().handler = handler;
            }
        }

        // A skin button's click as the scene wired it: the named handler of the player's PlayerGraphic.
        class SkinSwitch : MonoBehaviour
        {
            public string handler;

            void Awake()
            {
                GetComponent<Button>().onClick.AddListener(() => typeof(PlayerGraphic).GetMethod(handler).Invoke(WorldSupervisor.instance.GetPlayerScript().playerGraphic, null));
            }
        }

        // The button's click as the scene wired it: TerrainEditingModule.ActivateMode.
        class TerrainEditingSwitch : MonoBehaviour
        {
            void Awake()
            {
                GetComponent<Button>().onClick.AddListener(TerrainEditingModule.ActivateMode);
            }
        }

        // Two skins, each an opaque and an overlay material with their (blank) textures.
        public static List<Skin> Skins()
        {
            List<Skin> skins = new List<Skin>();
            for (int i = 0; i < 2; i++)
            {
                Skin skin = new Skin { index = i, gender = i == 0 ? Skin.Gender.Male : Skin.Gender.Female };
                skin.opaqueMaterial = SkinMaterial("skin" + i);
                skin.alphaMaterial = SkinMaterial("skin" + i + "Overlay");
                skins.Add(skin);
            }
            return skins;
        }

        static Material SkinMaterial(string name)
        {
            Material material = new Material(Shader.Find("Standard")) { name = name };
            material.SetTexture("_MainTex", Resources.Load<Texture2D>("Skins/" + name));
            material.SetTexture("_BRDF", Resources.Load<Texture2D>("Skins/BRDF"));
            return material;
        }
    }
}
