/*
 * UI side of the map: shows the render texture over a water-coloured image, turns finger or mouse
 * input on the map area into camera panning and click events, and wires the zoom buttons. MapState
 * calls Init, ZoomButtonsInit and OnZoomChange and supplies onMapClick, onZoomUp and onZoomDown. A
 * press shorter than 0.2 seconds counts as a click and is sent as coordinates normalised across
 * the map area; while pressed, each frame's pointer movement pans the camera within bounds set at
 * Init.
 */
using System;
using Common.GameUI;
using Common.Managers;
using Common.Managers.States.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Menu
{
    public class MapStateConnector : UIConnector
    {
        public Image fakeWater;
        public RawImage realMap;
        public SimpleRepeatButton mapArea;
        public SimpleRepeatButton zoomInButton;
        public SimpleRepeatButton zoomOutButton;

        public Button zoomLevelUp;
        public Button zoomLevelDown;
        
        public RectTransform mapViewPivot;

        //need for movement
        public Camera mapCamera;
        /// <summary>
        /// Real time of the last finger down, compared on release to tell a tap from a drag.
        /// </summary>
        public float timeClicked;

        public GameObject mapDecorations;

        public Action<Vector2> onMapClick;
        public Action onZoomUp;
        public Action onZoomDown;

        /// <summary>
        /// Pan limits: the camera's start x and z plus and minus half the map plane's scale.
        /// </summary>
        Vector2 minCameraMove;
        Vector2 maxCameraMove;
        /// <summary>
        /// Zoom factor from MapState; scales pan deltas so panning keeps pace with the map at each
        /// zoom step.
        /// </summary>
        float zoomValue = 1;

        public GameObject panel;

        private Vector2 mapLastPosition;
        /// <summary>
        /// False on the first pressed frame so no delta is taken from a stale last position.
        /// </summary>
        private bool isCameraMoving;

        public void Init(Texture map, Color waterColor, WorldGenerator.Vector2i playerPosition, Camera mapCamera, GameObject mapObject)
        {
            fakeWater.color = waterColor;
            realMap.texture = map;
            this.mapCamera = mapCamera;
            // E.g. camera x 30700 and plane scale 1000 give x limits 30200..31200.
            minCameraMove = new Vector2(mapCamera.transform.position.x - (mapObject.transform.localScale.x / 2),
                                        mapCamera.transform.position.z - (mapObject.transform.localScale.x / 2));

            maxCameraMove = new Vector2(mapCamera.transform.position.x + (mapObject.transform.localScale.x / 2),
                                        mapCamera.transform.position.z + (mapObject.transform.localScale.x / 2));
            InitMapArea();
            
            // Decorations are parented to the plane, so they move with the map.
            var decorations = GameObject.Instantiate(mapDecorations);
            decorations.transform.SetParent(mapObject.transform);
        }

        void InitMapArea()
        {
            mapArea.onFingerUp = (data) =>
            {
                isCameraMoving = false;
                CheckClick();
            };

            mapArea.onFingerDown = (data) =>
            {
                timeClicked = Time.realtimeSinceStartup;
                isCameraMoving = false;
            };
        }

        /// <summary>
        /// In step mode the hold buttons are disabled and their Button components get listeners
        /// that call onZoomUp and onZoomDown; in free mode the hold buttons are enabled and drive
        /// zoom while pressed.
        /// </summary>
        public void ZoomButtonsInit(bool levels)
        {
            if (levels)
            {
                zoomInButton.enabled = false;
                zoomOutButton.enabled = false;
                zoomLevelUp = this.zoomInButton.GetComponent<Button>();
                zoomLevelDown = this.zoomOutButton.GetComponent<Button>();
                zoomLevelUp.onClick.AddListener(
                    () =>
                    {
                        if (onZoomUp != null)
                            onZoomUp();
                    });

                zoomLevelDown.onClick.AddListener(
                    () =>
                    {
                        if (onZoomDown != null)
                            onZoomDown();
                    });
            }
            else
            {
                zoomInButton.enabled = true;
                zoomOutButton.enabled = true;
            }
        }

        public void OnZoomChange(float value)
        {
            zoomValue = value;
        }

        private void CheckClick()
        {
            // E.g. a release 0.15 s after the press triggers OnMapClick, 0.3 s does not.
            if (Time.realtimeSinceStartup - timeClicked < .2f)
                OnMapClick();
        }

        void OnMapClick()
        {
            //Inform Map that it was clicked it will calculete direction and world coords

            Vector2 pos = GetInputPos();

            if (onMapClick != null)
            {
                // With a centred pivot, local coordinates become 0..1; e.g. x 100 in a 400-wide
                // area gives 0.75.
                pos.x = pos.x / mapArea.rectTransform.rect.width + .5f;
                pos.y = pos.y / mapArea.rectTransform.rect.height + .5f;
                onMapClick(pos);
            }
        }

        /// <summary>
        /// While held, pans by the change in local pointer position since the previous frame; the
        /// first held frame only records the position.
        /// </summary>
        void Update()
        {
            if (mapArea.pressed)
            {
                Vector2 pos = GetInputPos();

                if (isCameraMoving)
                {
                    InformCameraMoveDelta(pos - mapLastPosition);
                }

                isCameraMoving = true;
                mapLastPosition = pos;
            }
        }

        /// <summary>
        /// Uses the touch whose id matches the finger holding the map area, or the mouse when
        /// fingerId is -1, and converts it to the area's local coordinates with a null camera, as
        /// for a screen-space overlay canvas.
        /// </summary>
        Vector2 GetInputPos()
        {
            Vector2 pos = Vector2.zero;
            Vector2 localPosition = Vector2.zero;

            if (mapArea.fingerId != -1)
            {
                foreach (Touch touch in Input.touches)
                {
                    if (touch.fingerId == mapArea.fingerId)
                        pos = touch.position;
                }
            }
            else
            {
                Vector3 mousePos = Input.mousePosition;
                pos = new Vector2(mousePos.x, Input.mousePosition.y);
            }

            RectTransformUtility.ScreenPointToLocalPointInRectangle(mapArea.rectTransform, pos, null, out localPosition);

            return localPosition;
        }

        public void InformCameraMoveDelta(Vector2 delta)
        {
            // Moves opposite the drag, scaled by zoom; e.g. a drag of (10, 0) at zoom 0.5 moves
            // the camera 5 units toward -x. A move that would leave the bounds is dropped whole
            // rather than clamped.
            delta *= zoomValue;

            var predictedCameraPosition = mapCamera.transform.position.Add(-delta.x, 0, -delta.y);

            //bounder camera moving
            if (predictedCameraPosition.x > minCameraMove.x && predictedCameraPosition.z > minCameraMove.y &&
                predictedCameraPosition.x < maxCameraMove.x && predictedCameraPosition.z < maxCameraMove.y)
            {
                mapCamera.transform.position += new Vector3(-delta.x,0,-delta.y);
            }
        }

        public void UpdateZoom(float value)
        {
            // Scales the map image about mapViewPivot instead of its own pivot.
            ScaleAround(realMap.rectTransform, mapViewPivot, Vector3.one * value);
        }

        /// <summary>
        /// Temporarily parents the pivot to the target so it scales along, then shifts the target
        /// back by how far the pivot moved, keeping the pivot point fixed on screen, and restores
        /// the pivot's parent.
        /// </summary>
        void ScaleAround(RectTransform target, RectTransform pivot, Vector3 scale)
        {
            var oldParent = pivot.parent;
            var oldPosition = pivot.position;

            pivot.parent = target;
            target.localScale = scale;
            target.position += oldPosition - pivot.position;

            pivot.parent = oldParent;
        }
    }

}
