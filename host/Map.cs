// The world map: MapState with its view, materials, icons, zoom and the map modules (buy land,
// teleport with a counter, back to base, district info, refresh timer); TeleporationState with its
// view; the values the map reads from the managers (land prices, chunk selling, teleport rewards).
// The map is a picture the console cannot show, so `screen` prints the selected district and where
// its neighbours lie on the screen, as a player would see them.
using System.Text;
using Common.GameUI;
using Common.Managers;
using Menu;
using UnityEngine;
using UnityEngine.UI;
using WorldGenerator;

namespace Host
{
    public static class Map
    {
        // Adds the map's states under the kept "Managers" object and sets the managers' map values.
        public static void Add(Transform managers)
        {
            WorldManager worlds = managers.GetComponent<WorldManager>();
            worlds.baseLandValue = 150;
            worlds.additionalLandValue = 0.5f;
            managers.GetComponent<SoftCurrencyManager>().chunksSold = true;
            managers.GetComponent<ModelManager>().adRewardsSettings.configs.Add(new ModelManager.AdRewardConfig { name = "teleports", value = 3 });

            int size = Worlds.Config(0).sizeOfTexture;
            MapState map = Scenes.AddState<MapState>(managers, MapView(size));
            map.minZoom = 0.1f;
            map.maxZoom = 1.2f;
            map.zoomWithSteps = true;
            map.zoomLevels = new[] { 1.2f, 1f, 0.75f, 0.5f, 0.25f, 0.1f };
            map.lineMaterial = Material("mapLine", Color.white);
            map.selectedLineMaterial = Material("mapSelectedLine", Color.yellow);
            map.mapMaterial = Material("map", Color.white);
            map.basePrefab = Icon("MapBase", 20f);
            map.mapPointer = Icon("MapPointer", 20f);
            map.mapTeleport = Icon("MapTeleport", 10f);
            map.showTeleportIcons = true;
            map.mapCameraPos = new Vector3(size / 2f, 20f, size / 2f);
            map.polygonSectorDrawer = new PolygonSectorDrawer
            {
                material = map.lineMaterial,
                selectedMaterial = map.selectedLineMaterial,
                colorOwned = new Color(0.3f, 0.8f, 0.3f),
                colorNeighbourOwned = new Color(0.9f, 0.8f, 0.3f),
                colorNotOwned = new Color(0.5f, 0.5f, 0.5f)
            };
            map.mapModules = new[] { BuyLand(), TeleportWithCounter(), BackToBase(), DistrictInfo(), RefreshInfo() };

            Scenes.AddState<TeleporationState>(managers, Views.Make<TeleporationStateConnector>());

            if (!Commands.ScreenParts.Contains(Districts))
            {
                Commands.ScreenParts.Add(Districts);
            }
        }

        static Material Material(string name, Color color)
        {
            return new Material(Shader.Find("Unlit/Color")) { name = name, color = color };
        }

        // An icon on the map: a sprite lying flat, seen by the map camera from above.
        static GameObject Icon(string name, float scale)
        {
            GameObject icon = EngineHost.NewPrefab(name, typeof(SpriteRenderer));
            icon.GetComponent<SpriteRenderer>().sprite = Data.Sprite(name);
            icon.transform.localScale = Vector3.one * scale;
            icon.transform.eulerAngles = new Vector3(90f, 0f, 0f);
            return icon;
        }

        // The map view: water and the camera's picture full screen, the map area taken by taps and
        // drags, zoom buttons (repeat areas that carry a Button for steps), the modules' panel on the
        // right, a close button; the decorations hold the flat collider the map's taps hit.
        static GameObject MapView(int size)
        {
            GameObject view = Views.Make<MapStateConnector>();
            MapStateConnector connector = view.GetComponent<MapStateConnector>();
            Drop(connector.zoomLevelUp.gameObject);
            Drop(connector.zoomLevelDown.gameObject);
            Drop(connector.mapCamera.gameObject);
            Drop(connector.mapDecorations);
            connector.zoomLevelUp = ZoomButton(connector.zoomInButton, "+", new Rect(60, 300, 80, 80));
            connector.zoomLevelDown = ZoomButton(connector.zoomOutButton, "-", new Rect(60, 200, 80, 80));
            connector.mapCamera = null;
            connector.mapDecorations = Decorations(size);
            Place(connector.panel, new Rect(1100, 330, 360, 660));
            Button close = (Button)Views.Part(view.transform, "CloseButton", typeof(Button));
            Place(close.gameObject, new Rect(1220, 680, 80, 60));
            close.gameObject.AddComponent<CloseButton>();
            return view;
        }

        static Button ZoomButton(SimpleRepeatButton repeat, string label, Rect place)
        {
            Place(repeat.gameObject, place);
            repeat.gameObject.AddComponent<Image>();
            Button button = repeat.gameObject.AddComponent<Button>();
            GameObject text = new GameObject("Text", typeof(RectTransform), typeof(Text));
            text.transform.SetParent(repeat.transform, false);
            text.GetComponent<Text>().text = label;
            return button;
        }

        static GameObject Decorations(int size)
        {
            GameObject decorations = EngineHost.NewPrefab("MapDecorations", typeof(BoxCollider));
            decorations.layer = Gameplay.MapLayer;
            decorations.transform.position = new Vector3(30000f + size / 2f, -2f, size / 2f);
            decorations.GetComponent<BoxCollider>().size = new Vector3(size, 0.1f, size);
            return decorations;
        }

        static GameObject BuyLand()
        {
            GameObject module = Views.Make<BuyLandMapModule>("BuyLand");
            Label(module.GetComponent<BuyLandMapModule>().buyButton, "Buy land");
            return module;
        }

        static GameObject TeleportWithCounter()
        {
            GameObject module = Views.Make<TeleportWithCounterMapModule>("TeleportWithCounter");
            TeleportWithCounterMapModule teleport = module.GetComponent<TeleportWithCounterMapModule>();
            Label(teleport.teleportButton, "Teleport");
            teleport.teleportImage.sprite = Data.Sprite("WatchAd");
            Drop(teleport.TeleportCounterSubModule);
            teleport.TeleportCounterSubModule = Views.Make<TeleportCounterMapModule>("TeleportCounter");
            return module;
        }

        static GameObject BackToBase()
        {
            GameObject module = Views.Make<BackToBaseMapModule>("BackToBase");
            Label(module.GetComponent<BackToBaseMapModule>().button, "Back to base");
            return module;
        }

        // The district's gather goal: its items as bag rows, a note for unexplored districts and the
        // claim button with its progress.
        static GameObject DistrictInfo()
        {
            GameObject module = Views.Make<DistrictInfoMapModule>("DistrictInfo");
            DistrictInfoMapModule info = module.GetComponent<DistrictInfoMapModule>();
            info.text.text = "District goal";
            Drop(info.resourcePrefab);
            info.resourcePrefab = Views.Make<BagItem>();
            Text note = (Text)Views.Part(info.notExplored.transform, "notExploredText", typeof(Text));
            note.text = "Not explored yet";
            Label(info.giftProgressButton, "Claim");
            info.giftProgressImage.type = Image.Type.Filled;
            info.giftProgressImage.sprite = Data.Sprite("GiftProgress");
            return module;
        }

        static GameObject RefreshInfo()
        {
            GameObject module = Views.Make<RefreshInfoMapModule>("RefreshInfo");
            MapTimer timer = module.AddComponent<MapTimer>();
            timer.mapText = (Text)Views.Part(module.transform, "mapText", typeof(Text));
            return module;
        }

        static void Label(Button button, string text)
        {
            button.transform.Find("Text").GetComponent<Text>().text = text;
        }

        // A part Views.Make made for a field the view fills otherwise: taken out of the prefab.
        static void Drop(GameObject part)
        {
            part.transform.SetParent(null, false);
        }

        static void Place(GameObject part, Rect place)
        {
            RectTransform rect = (RectTransform)part.transform;
            rect.anchorMin = rect.anchorMax = Vector2.zero;
            rect.pivot = new Vector2(0.5f, 0.5f);
            rect.sizeDelta = place.size;
            rect.anchoredPosition = place.position;
        }

        // While the map is open: the selected district and its neighbours, each with its owner and
        // the screen point where the map camera shows its centre.
        static string Districts()
        {
            if (!Manager.Contains<StateMachineManager>())
            {
                return "";
            }
            MapState map = Manager.Get<StateMachineManager>().currentState as MapState;
            if (map == null || map.mapCamera == null || map.polygonSectorDrawer.polygonsData == null)
            {
                return "";
            }
            PolygonSectorDrawer drawer = map.polygonSectorDrawer;
            SimplePolygon selected;
            if (!drawer.polygonsData.TryGetValue(drawer.selectedPolygon, out selected))
            {
                return "";
            }
            StringBuilder text = new StringBuilder("map district " + District(map, selected) + "\n  neighbours:");
            foreach (int id in selected.neighours)
            {
                SimplePolygon neighbour;
                if (drawer.polygonsData.TryGetValue(id, out neighbour))
                {
                    text.Append(" " + District(map, neighbour) + ";");
                }
            }
            return text.Append("\n").ToString();
        }

        static string District(MapState map, SimplePolygon polygon)
        {
            Vector3 point = map.mapCamera.WorldToScreenPoint(new Vector3(30000f + (float)polygon.centroid.x, 0f, (float)polygon.centroid.y));
            string owner = polygon.isOwned ? "owned" : (map.polygonSectorDrawer.IsNeighbourOwned(polygon) ? "for sale" : "not owned");
            return polygon.id + " " + owner + " at " + Mathf.RoundToInt(point.x) + " " + Mathf.RoundToInt(point.y);
        }
    }
}
