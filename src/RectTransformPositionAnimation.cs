/*
 * A pickup icon that flies over the UI to a target (a HUD button): an Image is made on the canvas
 * at the start position, configured by the caller, moved to the target over the duration and then
 * removed. The start is a world position (projected by the main camera) or, for SpawnPickupUI, a
 * position already on the UI.
 */
using System;
using Common.Managers;
using UnityEngine;
using UnityEngine.UI;

public static class RectTransformPositionAnimation
{
    public const float DEFAULT_DURATION = 1f;

    public static GameObject SpawnPickup(Vector3 position, GameObject target, Sprite sprite, Action<Image> configImage, float duration, bool unscaledTime, float scale, Action onFinished, bool isUIPosition)
    {
        Transform parent = null;
        if (Manager.Contains<CanvasManager>() && Manager.Get<CanvasManager>().canvas != null)
        {
            parent = Manager.Get<CanvasManager>().canvas.transform;
        }
        else if (target != null)
        {
            parent = target.transform.root;
        }

        Vector3 start = position;
        if (!isUIPosition && Camera.main != null)
        {
            start = Camera.main.WorldToScreenPoint(position);
            start.z = 0f;
        }

        GameObject pickup = new GameObject("Pickup", typeof(RectTransform));
        pickup.transform.SetParent(parent, false);
        pickup.transform.position = start;
        pickup.transform.localScale = Vector3.one * scale;
        Image image = pickup.AddComponent<Image>();
        image.sprite = sprite;
        image.raycastTarget = false;
        if (configImage != null)
        {
            configImage(image);
        }

        PickupFlight flight = pickup.AddComponent<PickupFlight>();
        flight.start = start;
        flight.target = target;
        flight.duration = duration;
        flight.unscaledTime = unscaledTime;
        flight.onFinished = onFinished;
        return pickup;
    }

    public static GameObject SpawnPickupUI(Vector3 position, GameObject target, Sprite sprite, Action<Image> configImage)
    {
        return SpawnPickup(position, target, sprite, configImage, DEFAULT_DURATION, true, 1f, null, true);
    }
}

// Moves its object from start to the target's position, then runs the callback and removes it.
public class PickupFlight : MonoBehaviour
{
    public Vector3 start;
    public GameObject target;
    public float duration;
    public bool unscaledTime;
    public Action onFinished;
    private float elapsed;

    void Update()
    {
        elapsed += unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
        float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
        Vector3 end = target != null ? target.transform.position : start;
        transform.position = Vector3.Lerp(start, end, t * t);
        if (t >= 1f)
        {
            if (onFinished != null)
            {
                onFinished();
            }
            Destroy(gameObject);
        }
    }
}
