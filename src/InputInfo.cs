/*
 * Turns mouse input in the editor and the first touch on devices into one phase-and-position
 * record, and derives per-frame drag deltas from it. GetTouchDiff keeps the last position in the
 * shared static lastTouch, so a second call in the same frame returns a zero delta.
 */
using UnityEngine;

public static class InputInfo
{
    public static Vector3 lastTouch;

    public struct CurrentInputInfo
    {
        public TouchPhase phase;
        public Vector3 position;
        public Vector2 inScreenPos;
    }


    public static CurrentInputInfo ConstructInputInfo()
    {
        if (Application.isEditor)
        {
            return ConstructInputInfoEditor();
        }

        return ConstructInputInfoReal();
    }

    public static Vector2 GetTouchDiff()
    {
        var touch = ConstructInputInfo();

        if (touch.phase == TouchPhase.Began)
        {
            lastTouch = touch.position;
        }

        if (touch.phase == TouchPhase.Moved)
        {
            Vector3 pos = touch.position;
            var diffx = (lastTouch.x - pos.x);
            var diffy = (lastTouch.y - pos.y);
            lastTouch = touch.position;

            // Delta is previous minus current, as a fraction of the screen: dragging right from x
            // 500 to 600 on a 1000-pixel-wide screen gives -0.1.
            return new Vector2(diffx / Screen.width, diffy / Screen.height);
        }

        return Vector2.zero;
    }

    public static CurrentInputInfo ConstructInputInfoReal()
    {
        // Without a touch, phase keeps its default TouchPhase.Began and position stays zero; the
        // editor path likewise reports Began on frames with no button held.
        CurrentInputInfo inputInfo = new CurrentInputInfo();
        var currentTouch = FindCurrentTouch();

        if (currentTouch != null)
        {
            inputInfo.phase = currentTouch.Value.phase;
            inputInfo.position = currentTouch.Value.position;
            inputInfo.inScreenPos = new Vector2(currentTouch.Value.position.x / Screen.width, currentTouch.Value.position.y / Screen.height);
        }

        return inputInfo;
    }

    public static CurrentInputInfo ConstructInputInfoEditor()
    {
        CurrentInputInfo inputInfo = new CurrentInputInfo();

        if (Input.GetMouseButtonDown(0))
        {
            inputInfo.phase = TouchPhase.Began;
        }
        else if (Input.GetMouseButton(0))
        {
            inputInfo.phase = TouchPhase.Moved;
        }

        inputInfo.position = Input.mousePosition;
        inputInfo.inScreenPos = new Vector2(Input.mousePosition.x / Screen.width, Input.mousePosition.y / Screen.height);

        return inputInfo;
    }

    public static Touch? FindCurrentTouch()
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            var touch = Input.GetTouch(i);

            // Returns on the first pass, so this yields touch index 0, or null when touchCount is
            // 0.
            return touch;
        }

        return null;
    }
}
