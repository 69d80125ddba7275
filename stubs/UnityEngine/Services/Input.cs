// Stand-in for the Unity engine: Input (touches, mouse, axes and keys set by the host each frame).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The host sets touches, mouse, axes and keys before a frame. EndFrame then clears the
    /// one-frame mouse down and up flags, drops ended or canceled touches and marks the rest
    /// Stationary with zero delta.
    /// </summary>
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Space = 32,
        J = 106,
        Mouse0 = 323
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly List<Touch> touchList = new List<Touch>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        private static bool mouseHeld;
        private static bool mouseDown;
        private static bool mouseUp;

        public static int touchCount => touchList.Count;

        public static Touch[] touches => touchList.ToArray();

        public static Vector3 mousePosition { get; private set; }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touchList.Count)
            {
                throw new ArgumentException("Index out of bounds.");
            }
            return touchList[index];
        }

        public static bool GetMouseButton(int button)
        {
            // Only button 0 is tracked, so any other button reads false here, unlike Unity, which
            // also reports the right and middle buttons.
            return button == 0 && mouseHeld;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && mouseDown;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && mouseUp;
        }

        public static float GetAxis(string axisName)
        {
            // An axis the host never set reads 0 here, whereas Unity throws an ArgumentException
            // for an axis its input settings do not define.
            return axes.TryGetValue(axisName, out float value) ? value : 0f;
        }

        public static bool GetButton(string buttonName)
        {
            return GetAxis(buttonName) != 0f;
        }

        public static bool GetKey(KeyCode key)
        {
            return keysHeld.Contains(key) || (key == KeyCode.Mouse0 && mouseHeld);
        }

        internal static void SetTouches(Touch[] newTouches)
        {
            var previous = new List<Touch>(touchList);
            touchList.Clear();
            foreach (Touch touch in newTouches)
            {
                Touch t = touch;
                int old = previous.FindIndex(p => p.fingerId == t.fingerId);
                if (old >= 0 && t.deltaPosition == Vector2.zero)
                {
                    t.deltaPosition = t.position - previous[old].position;
                }
                touchList.Add(t);
            }
            if (newTouches.Length > 0)
            {
                // Unity simulates the mouse with the first touch by default.
                TouchPhase phase = newTouches[0].phase;
                SetMouse(newTouches[0].position, phase != TouchPhase.Ended && phase != TouchPhase.Canceled);
            }
        }

        internal static void SetMouse(Vector2 position, bool down)
        {
            mousePosition = new Vector3(position.x, position.y, 0f);
            if (down && !mouseHeld)
            {
                mouseDown = true;
            }
            if (!down && mouseHeld)
            {
                mouseUp = true;
            }
            mouseHeld = down;
        }

        internal static void SetAxis(string name, float value)
        {
            axes[name] = value;
        }

        internal static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                keysHeld.Add(key);
            }
            else
            {
                keysHeld.Remove(key);
            }
        }

        internal static void EndFrame()
        {
            for (int i = touchList.Count - 1; i >= 0; i--)
            {
                Touch t = touchList[i];
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                {
                    touchList.RemoveAt(i);
                    continue;
                }
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                touchList[i] = t;
            }
            mouseDown = false;
            mouseUp = false;
        }

        internal static void Reset()
        {
            touchList.Clear();
            axes.Clear();
            keysHeld.Clear();
            mouseHeld = false;
            mouseDown = false;
            mouseUp = false;
            mousePosition = Vector3.zero;
        }
    }
}
