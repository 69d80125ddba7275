/*
 * Base for camera controllers that turn a drag into a per-frame rotation delta. ConstructInputInfo
 * reads the mouse in the editor and touches on a device, and GetTouchDiff compares each Moved
 * sample with the stored lastTouch. Touches are matched to the finger held on cameraButton, so
 * SetRotateButton must be called before any touch is read. AtUpdate, AtLateUpdate and SetActive
 * are left empty here for subclasses to override.
 */
using Common.GameUI;
using UnityEngine;

public class CameraInput : MonoBehaviour
{
    public SimpleRepeatButton cameraButton;
    public Vector3 lastTouch;

    public void SetRotateButton(SimpleRepeatButton button)
    {
        cameraButton = button;
    }

    public virtual void AtUpdate(PlayerMovement.MovementInput info)
    {
    }

    public virtual void AtLateUpdate(PlayerMovement.MovementInput info)
    {
    }

    public virtual void SetActive(bool active)
    {
    }

    protected CurrentInputInfo ConstructInputInfo()
    {
        if (Application.isEditor)
            return ConstructInputInfoEditor();
        return ConstructInputInfoReal();
    }

    /// <summary>
    /// Returns the drag since the last sample as a fraction of the screen size, with the sign
    /// reversed. For example, a 100 px move to the right on a 1000 px wide screen gives x = -0.1. A
    /// Began phase only records the start point, and every phase other than Moved returns zero.
    /// </summary>
    protected Vector2 GetTouchDiff()
    {
        var info = ConstructInputInfo();
        if (info.phase == TouchPhase.Began)
            lastTouch = info.position;
        if (info.phase == TouchPhase.Moved)
        {
            var position = info.position;
            var deltaX = lastTouch.x - position.x;
            var deltaY = lastTouch.y - position.y;
            lastTouch = info.position;
            var width = Screen.width;
            var height = Screen.height;
            return new Vector2(deltaX / width, deltaY / height);
        }

        return Vector2.zero;
    }

    protected CurrentInputInfo ConstructInputInfoReal()
    {
        // With no matching touch, info keeps its default values: phase Began (the enum's zero
        // value) and position zero. GetTouchDiff then resets lastTouch to the origin.
        var info = default(CurrentInputInfo);
        var touch = FindCurrentTouch();
        if (touch != null)
        {
            info.phase = touch.Value.phase;
            info.position = touch.Value.position;
        }

        return info;
    }

    protected CurrentInputInfo ConstructInputInfoEditor()
    {
        var info = default(CurrentInputInfo);
        // With no button held, phase stays Began, so GetTouchDiff moves lastTouch to the cursor on
        // every idle frame.
        if (Input.GetMouseButtonDown(0))
            info.phase = TouchPhase.Began;
        else if (Input.GetMouseButton(0))
            info.phase = TouchPhase.Moved;
        info.position = Input.mousePosition;
        return info;
    }

    /// <summary>
    /// Takes the first touch whose finger matches cameraButton. When the button reports fingerId
    /// -1, the first touch of any finger is taken. Returns null when there are no touches or none
    /// match.
    /// </summary>
    protected Touch? FindCurrentTouch()
    {
        for (var index = 0; index < Input.touchCount; ++index)
        {
            var touch = Input.GetTouch(index);
            if (touch.fingerId == cameraButton.fingerId || cameraButton.fingerId == -1)
                return touch;
        }

        return null;
    }

    protected struct CurrentInputInfo
    {
        public TouchPhase phase;
        public Vector3 position;
    }
}
