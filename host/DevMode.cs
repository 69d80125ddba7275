// Developer mode: the managers hold the DeveloperModeBehaviour, switched on from the start when the
// environment variable PROGRAM_DEVELOPER is 1, or later with `menu Developer mode`. Also the debug
// panel's terrain-editing button and the player's skins.
using System;
using System.Collections.Generic;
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
        }

        // The debug panel's button that turns terrain editing on (its module's close button turns it off).
        public static void TerrainEditingButton(Transform debugPanel)
        {
            Button button = (Button)Views.Part(debugPanel, "terrainEditingButton", typeof(Button));
            button.GetComponentInChildren<Text>().text = "Terrain";
            button.gameObject.AddComponent<TerrainEditingSwitch>();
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
