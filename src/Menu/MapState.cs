/*
 * Shows a zoomable top-down map of the current sector. StartState saves player goals, builds the
 * sector polygons and a hidden textured plane under one parent far from the origin, then adds an
 * orthographic camera that renders only the map layer into a RenderTexture that the connector
 * displays. Markers for the player, the base, teleport targets and notifications sit under the
 * same parent and are rescaled on each zoom step. Clicks from the connector are ray-cast into the
 * map to pick a polygon, and each selection is broadcast through onPolygonSelected to the spawned
 * map modules, which can ask for a refresh. FinishState destroys the parent, camera and texture
 * and clears the subscribers.
 */
using System;
using System.Collections.Generic;
using Common.Managers;
using Common.Managers.States;
using UnityEngine;
using Menu;
using System.Linq;
using Common.GameUI;

namespace Menu
{
    /// <summary>
    /// Start parameter carrying the water background colour and the texture drawn on the map plane.
    /// </summary>
    public class MapStartState : StartParameter
    {
        public Color waterColor;
        public Texture2D map;

        public Vector3 playerPosition;
        public Quaternion playerRotation;

        public MapStartState(Color waterColor, Texture2D map)
        {
            this.waterColor = waterColor;
            this.map = map;
        }
    }

    public class MapState : LowPolyState<MapStateConnector>
    {
        public float minZoom;
        /// <summary>
        /// minZoom and maxZoom multiplied by the starting camera size in CreateCamera; they bound
        /// the free zoom in UpdateZoomCamera.
        /// </summary>
        float minZoomSize;
        public float maxZoom;
        float maxZoomSize;
        /// <summary>
        /// Orthographic size driven by held zoom buttons when zoomWithSteps is off; CreateCamera
        /// seeds it with the starting size.
        /// </summary>
        float currentZoom = 1;
        float currentZoomSpeed;
        public float zoomSpeed = 0.05f;
        /// <summary>
        /// Added to the zoom speed on each frame a zoom button stays held after the first, so held
        /// zoom accelerates.
        /// </summary>
        public float zoomSpeedUp = 0.01f;
        bool wasZoomPressed = false;

        public Material lineMaterial;
        public Material selectedLineMaterial;
        public Material mapMaterial;
        
        /// <summary>
        /// Set to (30000, 0, 0) in StartState; polygons, markers and the camera are all placed
        /// relative to it.
        /// </summary>
        private Vector3 mapRealPosition;
        public RenderTexture renderTexture;
        public Camera mapCamera;

        GameObject mapPlane;
        private GameObject mapParent;
        public GameObject basePrefab;
        public GameObject mapPointer;
        public GameObject mapTeleport;

        GameObject realBase;
        GameObject realPointer;

        public bool showTeleportIcons = false;
        MapStartState startParam;

        /// <summary>
        /// Keyed by polygon id; only unowned polygons with an owned neighbour get an icon.
        /// </summary>
        Dictionary<int, SpriteRenderer> teleportIcons;


        /// <summary>
        /// Camera offset from mapRealPosition.
        /// </summary>
        public Vector3 mapCameraPos = new Vector3(700, 20, 460);
        public List<GameObject> thingsToScale;

        public PolygonSectorDrawer polygonSectorDrawer;

        public bool zoomWithSteps = true;
        /// <summary>
        /// Orthographic size factors per step, index 0 the widest; the default index 1 fits the
        /// plane's width into the view height.
        /// </summary>
        public float[] zoomLevels = { 1.2f, 1f, 0.75f, 0.5f, 0.25f, 0.1f };
        int currentZoomLevel = 1;


        public GameObject[] mapModules;

        /// <summary>
        /// Receives the polygon id and its owned flag; modules subscribe in SpawnModules and
        /// FinishState clears it.
        /// </summary>
        public Action<int, bool> onPolygonSelected;
        /// <summary>
        /// Stays -1 until the first selection.
        /// </summary>
        int selectedPolygonId = -1;

        protected override bool hideUiOnPause
        {
            get
            {
                return false;
            }
        }

        public override void StartState(StartParameter parameter)
        {
            Manager.Get<Equipment.ItemManager>().playerGoals.Save();
            // Fixed offset around which the whole map is built.
            mapRealPosition = new Vector3(30000, 0, 0);
            // Every opening starts at the default zoom step.
            currentZoomLevel = 1;
            base.StartState(parameter);
            // Without a MapStartState the base state starts but no map is built.
            startParam = parameter as MapStartState;

            if (startParam == null)
                return;

            var playerCurrentPos = WorldSupervisor.GetPlayerGridPosition();
            // Halves the player grid cell and mirrors x; e.g. (40, 20) becomes (-20, 10). The
            // result is handed to the connector.
            playerCurrentPos.x = -playerCurrentPos.x / 2;
            playerCurrentPos.y /= 2;
            
            thingsToScale = new List<GameObject>();

            InitConnectorButtons();

            // CreateMap must run first: the camera size, markers and icons all need mapPlane and
            // mapParent.
            CreateMap(startParam.map);

            // Half the plane width as camera size matches zoom level 1.
            CreateCamera(mapPlane.transform.localScale.x / 2);
            CreatePointer(WorldSupervisor.instance.GetPlayerPositionNormalized());
            CreateBase(WorldSupervisor.instance.GetStartPositionNormalized());
            CreateTeleportIcons();
            ScaleThings();
            CheckNotifications();
            
            // The connector needs the camera and plane for its pan bounds and the render texture
            // to display.
            connector.Init(renderTexture, startParam.waterColor, playerCurrentPos, mapCamera, mapPlane);

            // Modules subscribe to onPolygonSelected here, so the starting polygon selected next
            // reaches them, while the selection made inside CreateMap did not.
            SpawnModules();

            OnPolygonSelected(WorldSupervisor.instance.GetWorldConfig().startingPolygonId);

            // On Android without ad-free, calls a static Java method to show an interstitial ad.
            if (SymbolsHelper.isAndroid && AdUnlockHandler.get.IsAdsFree == false)
                new AndroidJavaClass("com.crazy.craft.Ads").CallStatic("showInterstitial", "intervalmap");
        }

        /// <summary>
        /// Instantiates each module prefab under the connector panel and gives every MapModule in
        /// it the drawer and two callbacks, one that rebuilds teleport icons and reselects, one
        /// that rechecks notifications.
        /// </summary>
        void SpawnModules()
        {
            if (mapModules != null)
            {
                foreach(var module in mapModules)
                {
                    var moduleGo = GameObject.Instantiate(module);
                    moduleGo.transform.SetParent(connector.panel.transform, false);

                    MapModule[] comps = moduleGo.GetComponentsInChildren<MapModule>();

                    foreach (var mapModuleComponent in comps)
                    {
                        mapModuleComponent.Init(polygonSectorDrawer, OnRefreshMap, CheckNotifications);
                        // Each component adds its own lambda, so the delegate fans out to all
                        // modules; FinishState drops them all by nulling it.
                        onPolygonSelected += (int polygonId, bool isOwned) =>
                        {
                            mapModuleComponent.OnPolygonSelected(polygonId, isOwned);
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Checks the prefabs for a BuyLandMapModule but fetches the button from the spawned copy
        /// under the panel, inactive ones included; returns null when there are no modules or none
        /// has one.
        /// </summary>
        public GameObject GetBuyButton()
        {
            if (mapModules != null)
            {
                foreach (var module in mapModules)
                {
                    if (module.HasComponent<BuyLandMapModule>())
                    {
                        return connector.panel.GetComponentInChildren<BuyLandMapModule>(true).buyButton.gameObject;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Saves player goals again each time the state is unfrozen, as StartState does on entry.
        /// </summary>
        public override void UnfreezeState()
        {
            base.UnfreezeState();
            Manager.Get<Equipment.ItemManager>().playerGoals.Save();
        }

        /// <summary>
        /// Draws the sector polygons at mapRealPosition and puts the textured plane under them,
        /// scaled to the world texture size, laid flat, shifted by half its scale so its corner
        /// sits at the parent origin, one unit below, and with its renderer off; its collider still
        /// serves as the raycast target and its scale as the size reference.
        /// </summary>
        void CreateMap(Texture2D map)
        {
            GameObject mapMesh = new GameObject("MinimapMesh");
            mapParent = polygonSectorDrawer.DrawSectorPolygons(WorldSupervisor.instance.sectorKeeper.GetCurrentSector().sector, mapRealPosition, true);
            mapParent.SetLayer(LayerConst.GetMapLayer());
            mapPlane = GameObject.CreatePrimitive(PrimitiveType.Plane);
            mapPlane.GetComponent<Renderer>().material = mapMaterial;
            mapPlane.GetComponent<Renderer>().material.mainTexture = map;
            mapPlane.name = "PlaneMap";
            mapPlane.transform.localScale = Vector3.one * WorldSupervisor.instance.GetWorldConfig().sizeOfTexture;
            mapPlane.transform.eulerAngles = new Vector3(90, 0, 0);
            mapPlane.transform.SetParent(mapParent.transform);
            mapPlane.transform.localPosition = new Vector3(mapPlane.transform.localScale.x / 2, -1, mapPlane.transform.localScale.x / 2);
            mapPlane.layer = LayerConst.GetMapLayer();
            mapPlane.GetComponent<Renderer>().enabled = false;
            // Selects the first polygon in enumeration order; this runs before modules subscribe,
            // so only the drawer sees it.
            var polygonsEnumerator = polygonSectorDrawer.polygonsData.GetEnumerator();
            polygonsEnumerator.MoveNext();
            OnPolygonSelected(polygonsEnumerator.Current.Key);
        }

        /// <summary>
        /// Also destroys the render texture from CreateCamera and nulls the subscribers so a
        /// restarted state adds fresh ones.
        /// </summary>
        public override void FinishState()
        {
            base.FinishState();
            
            mapParent.gameObject.DestroyIfNotNull();
            mapCamera.gameObject.DestroyIfNotNull();
            renderTexture.DestroyIfNotNull();
            onPolygonSelected = null;
        }

        /// <summary>
        /// Places a copy of the prefab under mapParent on the map layer, mirroring x around the
        /// texture centre and shifting z by half the size, plus a pivot offset from the pointer
        /// scale; e.g. size 512, position (100, 0, 50), offset 0 gives local (156, 0.6, 306). The
        /// copy joins the zoom-scaled list; a null prefab returns null.
        /// </summary>
        GameObject CreateObjectOnMap(Vector3 position, GameObject original)
        {
            if (original == null)
                return null;

            var obj = GameObject.Instantiate(original);
            obj.transform.SetParent(mapParent.transform);
            obj.layer = LayerConst.GetMapLayer();

            var size = WorldSupervisor.instance.GetWorldConfig().sizeOfTexture;

            var offsetPivot = mapPointer.transform.localScale.x / WorldSupervisor.GetDataSizeDiffrence();
            
            obj.transform.localPosition = new Vector3(size * 0.5f - position.x + offsetPivot, 0.6f, position.z + size * 0.5f + offsetPivot);
            thingsToScale.Add(obj);
            return obj;
        }

        void CreatePointer(Vector3 playerPosition)
        {
            realPointer = CreateObjectOnMap(playerPosition, mapPointer);
        }

        void CreateBase(Vector3 basePosition)
        {
            realBase = CreateObjectOnMap(basePosition, basePrefab);
        }

        /// <summary>
        /// Rebuilds icons from scratch after destroying the old ones, so OnRefreshMap can call it
        /// after ownership changes; does nothing unless showTeleportIcons is set.
        /// </summary>
        void CreateTeleportIcons()
        {
            if (!showTeleportIcons)
                return;

            if (teleportIcons != null)
            {
                foreach (var icon in teleportIcons)
                {
                    if (icon.Value != null)
                    {
                        GameObject.Destroy(icon.Value.gameObject);
                    }
                }
            }
            
            teleportIcons = new Dictionary<int, SpriteRenderer>();

            foreach (KeyValuePair<int, WorldGenerator.SimplePolygon> item in polygonSectorDrawer.polygonsData)
            {
                var hasNeighBourOwned = polygonSectorDrawer.IsNeighbourOwned(item.Value);

                // An icon goes at the centroid of each unowned polygon that has an owned
                // neighbour.
                if (hasNeighBourOwned && polygonSectorDrawer.polygonsData.ContainsKey(item.Value.id) && !polygonSectorDrawer.polygonsData[item.Value.id].isOwned)
                {
                    var icon = GameObject.Instantiate(mapTeleport);
                    icon.transform.SetParent(mapParent.transform);
                    icon.layer = LayerConst.GetMapLayer();
                    icon.transform.localPosition = new Vector3(item.Value.centroid.x, 0.5f, item.Value.centroid.y);

                    teleportIcons[item.Key] = icon.GetComponent<SpriteRenderer>();

                    icon.transform.localScale = mapTeleport.transform.localScale * GetCurrentZoom();
                }
            }
            // Overrides the scale just set with the clamped one: at zoom 0.1 icons use 0.5 times
            // the prefab scale.
            TeleportScale();
        }

        void TeleportScale()
        {
            if (teleportIcons == null)
                return;

            foreach (var icon in teleportIcons)
            {
                icon.Value.transform.localScale = mapTeleport.transform.localScale * Mathf.Max(.5f,GetCurrentZoom());
            }
        }

        /// <summary>
        /// Asks the notification manager for a claim notification per polygon, keyed
        /// map.claim.&lt;id&gt;, at its centroid; any object it returns is moved to the map layer
        /// so the map camera sees it, and joins the zoom-scaled list.
        /// </summary>
        public void CheckNotifications()
        {
            var notificationsManager = Manager.Get<UINotificationManager>();

            foreach (KeyValuePair<int, WorldGenerator.SimplePolygon> item in polygonSectorDrawer.polygonsData)
            {
                var generatedOn = notificationsManager.TryToAddNotification($"map.claim.{item.Key}",mapParent, Vector3.one * 45,new Vector3(item.Value.centroid.x, 0.5f, item.Value.centroid.y));
                
                if (generatedOn != null)
                {
                    generatedOn.layer = LayerConst.GetMapLayer();
                    thingsToScale.Add(generatedOn);
                }
            }
        }

        /// <summary>
        /// Scales every tracked marker to the pointer prefab scale times the zoom factor, never
        /// below half; destroyed entries are skipped.
        /// </summary>
        void ScaleThings()
        {
            thingsToScale.ForEach(go =>
            {
                if (go != null)
                {
                    go.transform.localScale = mapPointer.transform.localScale * Mathf.Max(.5f, GetCurrentZoom()); //min scale
                }
            });
        }

        void CreateCamera(float size)
        {
            GameObject mapCameraOBJ = new GameObject("MapCamera");
            mapCamera = mapCameraOBJ.AddComponent<Camera>();
            mapCamera.orthographic = true;

            mapCamera.transform.position = mapRealPosition + mapCameraPos;
            mapCamera.orthographicSize = size;
            mapCamera.transform.eulerAngles = new Vector3(90, 0, 0);

            // minZoom and maxZoom act as factors of the starting size; e.g. size 256 and minZoom
            // 0.5 give a smallest orthographic size of 128.
            minZoomSize = size * minZoom;
            maxZoomSize = size * maxZoom;

            // Renders only the map layer, which is why every map object is moved onto it.
            mapCamera.cullingMask = 1 << LayerConst.GetMapLayer();
            // Screen-sized with a 16-bit depth buffer; the connector shows it in realMap.
            renderTexture = new RenderTexture(Screen.width, Screen.height, 16);
            mapCamera.targetTexture = renderTexture;

            mapCamera.clearFlags = CameraClearFlags.SolidColor;
            mapCamera.backgroundColor = startParam.waterColor;

            currentZoom = size;
        }


        /// <summary>
        /// clickPosition is in 0..1 viewport units from the connector; a hit within 3000 units goes
        /// on to polygon lookup.
        /// </summary>
        void OnMapClick(Vector2 clickPosition)
        {
            Ray ray = mapCamera.ViewportPointToRay(new Vector3(clickPosition.x, clickPosition.y));
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 3000))
            {
                OnRayCastHit(hit);
            }

            Debug.DrawRay(ray.origin, ray.direction * 1000, Color.red, 5);
        }

        void OnRayCastHit(RaycastHit rayHit)
        {
            Vector3 polyPos = rayHit.point;

            // Moves the hit into plane-local space, offsets by half a unit and multiplies by the
            // plane scale to get the position searched for; local x and y are used because the
            // plane is rotated 90 degrees about x.
            polyPos = (mapPlane.transform.InverseTransformPoint(polyPos) + new Vector3(0.5f, 0.5f)) * mapPlane.transform.localScale.x;
            int lastHitId = polygonSectorDrawer.FindPolygonOnCentroidPosition(new Vector2(polyPos.x, polyPos.y));
            OnPolygonSelected(lastHitId);
            
            Debug.Log("Selected polygon id: " + lastHitId);
        }

        /// <summary>
        /// Stores the id for OnRefreshMap, highlights it in the drawer and reports it with its
        /// owned flag; once anything has subscribed, the id must be a key of polygonsData.
        /// </summary>
        void OnPolygonSelected(int polygonId)
        {
            selectedPolygonId = polygonId;
            polygonSectorDrawer.SelectPoly(polygonId);

            if (onPolygonSelected != null)
                onPolygonSelected(polygonId, polygonSectorDrawer.polygonsData[polygonId].isOwned);
        }

        public void SelectPolygon(int id)
        {
            OnPolygonSelected(id);
        }

        /// <summary>
        /// Resets every icon to the line colour, then tints the given polygon's icon with the
        /// selected colour.
        /// </summary>
        void ColorTeleportIcon(int polygonId)
        {
            if (teleportIcons == null)
                return;

            foreach (var icon in teleportIcons)
            {
                icon.Value.color = lineMaterial.color;
            }

            if (teleportIcons.ContainsKey(polygonId))
            {
                teleportIcons[polygonId].color = selectedLineMaterial.color;
            }
        }

        /// <summary>
        /// Releasing either hold button resets the free-zoom speed; zoom up moves to a higher
        /// index, a smaller factor, so the view zooms in.
        /// </summary>
        void InitConnectorButtons()
        {
            connector.zoomInButton.onFingerUp = ZoomRelased;
            connector.zoomOutButton.onFingerUp = ZoomRelased;
            connector.onMapClick = OnMapClick;

            connector.onZoomUp = () =>
            {
                ChangeZoomLevel(1);
            };

            connector.onZoomDown = () =>
            {
                ChangeZoomLevel(-1);
            };

            connector.ZoomButtonsInit(zoomWithSteps);
        }

        public override void UpdateState()
        {
            base.UpdateState();

            // Only in free zoom: a held zoom-in button shrinks currentZoom by unscaled elapsed
            // time times the current speed and zoom-out grows it, so time scale does not affect
            // it.
            if (!zoomWithSteps)
            {
                if (connector.zoomInButton.pressed)
                {
                    UpdateZoomCamera(currentZoom -= Time.unscaledDeltaTime * currentZoomSpeed);
                    OnZoomPressed();

                }

                if (connector.zoomOutButton.pressed)
                {
                    UpdateZoomCamera(currentZoom += Time.unscaledDeltaTime * currentZoomSpeed);

                    OnZoomPressed();
                }
            }
        }

        float GetCurrentZoom()
        {
            return zoomLevels[currentZoomLevel];
        }

        void ChangeZoomLevel(int diff)
        {
            // E.g. at index 5 another +1 stays at 5; the camera size becomes half the plane width
            // times the factor, and the connector's pan scale and marker sizes follow.
            currentZoomLevel = Mathf.Clamp(currentZoomLevel + diff, 0, zoomLevels.Length - 1);
            mapCamera.orthographicSize = mapPlane.transform.localScale.x / 2 * GetCurrentZoom();
            connector.OnZoomChange(GetCurrentZoom());

            ScaleThings();
            TeleportScale();
        }

        void ZoomRelased(int fingerId)
        {
            wasZoomPressed = false;
            currentZoomSpeed = zoomSpeed;
        }

        /// <summary>
        /// The first held frame keeps the speed; each later frame adds zoomSpeedUp, so after a
        /// release resets it to 0.05, it reaches 0.15 after 11 held frames.
        /// </summary>
        void OnZoomPressed()
        {
            if (wasZoomPressed)
            {
                currentZoomSpeed += zoomSpeedUp;
            }
            wasZoomPressed = true;
        }

        /// <summary>
        /// Clamps to the raw minZoom..maxZoom factors and rescales the connector's map image.
        /// </summary>
        void UpdateZoom(float value)
        {
            currentZoom = Mathf.Clamp(value, minZoom, maxZoom);
            connector.UpdateZoom(currentZoom);
        }

        /// <summary>
        /// Bounds the free zoom by the sizes derived in CreateCamera.
        /// </summary>
        void UpdateZoomCamera(float value)
        {
            mapCamera.orthographicSize = Mathf.Clamp(value, minZoomSize, maxZoomSize);
        }


        /// <summary>
        /// Callback given to modules: rebuilds teleport icons and re-sends the current selection so
        /// modules see changed ownership.
        /// </summary>
        void OnRefreshMap()
        {
            CreateTeleportIcons();
            OnPolygonSelected(selectedPolygonId);
        }
    }
}
