/*
 * Each frame, casts rays straight down from the listed local points against the furniture mask and
 * then moves the object. Above heightLimit it is pulled just below the limit. If any ray misses,
 * it rises by upSpeed. Otherwise, when keepAtGround is set, it is placed above the highest hit
 * using the bounds cached in Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class YPositionKeeper : MonoBehaviour {

    public List<Vector3> raycastPoints = new List<Vector3> { Vector3.zero };
    public float heightLimit = 250;

    public float height = 5;
    public float lowestValue = float.MinValue;


    public bool keepAtGround = true;
    public float upSpeed = 0.1f;

    Bounds bounds;

    void Start() {
        heightLimit = WorldSupervisor.instance.GetWorldConfig().limitHeight;
        bounds = Common.Utils.RenderersBounds.MaximumBounds(gameObject);
    }

    void PerformRaycasts(out float highest, out bool hittedAll) {
        highest = float.MinValue;
        hittedAll = true;
        // lowestValue keeps the largest hit distance among hits that did not raise highest. The
        // first hit always raises highest, so with a single point the value stays float.MinValue.
        lowestValue = float.MinValue;
        foreach (var point in raycastPoints) {
            var currentPoint = transform.TransformPoint(point);
            RaycastHit hit;
            if ((Physics.Raycast(currentPoint, Vector3.down, out hit, 300, LayerConst.GetFurnitureMask()))) {
                if (hit.point.y > highest) {
                    highest = hit.point.y;
                }
                else {
                    if (hit.distance > lowestValue) {
                        lowestValue = hit.distance;
                    }
                }
            }
            else {
                hittedAll = false;
            }
        }
    }

    void ChangeTargetPosition(bool hittedAll, float highest) {

        var currentPosition = transform.position;

        if (currentPosition.y > heightLimit) {
            this.transform.position = transform.position.WithY(heightLimit - upSpeed);
        }

        if (hittedAll == false) {
            transform.position = transform.position.Add(0, upSpeed, 0);
        }
        else {
            if (keepAtGround) {
                // For example, a highest hit of 10, a bounds center y of 2, an extents y of 1 and
                // a height of 5 give y = 10 - 2 + 1 + 5 = 14.
                transform.position = transform.position.WithY(highest - bounds.center.y + bounds.extents.y) + new Vector3(0, height, 0);
            }
        }
    }

    void Update() {
        float highest = 0;
        bool hittedAll = true;
        PerformRaycasts(out highest, out hittedAll);
        ChangeTargetPosition(hittedAll, highest);
    }
}
