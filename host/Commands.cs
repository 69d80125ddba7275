// The typed commands of the start: screen, click, set, hold, stick, tap, drag, wait, find, menu.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Each command line is dispatched by its first word to a method that drives the UI through
    /// EngineHost, which sets fake touches and mouse state and steps frames. Each command returns
    /// its result as text. Screen, Named and therefore Click, Set and Hold all walk the same list
    /// of active elements from Elements, so what the printout shows is what those commands can
    /// find.
    /// </summary>
    public static class Commands
    {
        public static string Run(string line)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // The rest of the line after the command word is kept whole, with its ends trimmed, so
            // names with spaces reach Click, Find and Menu intact.
            string rest = line.Substring(words[0].Length).Trim();
            switch (words[0])
            {
                case "screen":
                    return Screen();
                case "click":
                    // The last two words are taken as a point only when there are more than three
                    // words and both parse in the invariant culture. "click Play Now 100 200"
                    // clicks "Play Now" at (100, 200), while "click Play 100" has only three words
                    // and looks for a button named "Play 100".
                    return words.Length > 3 && float.TryParse(words[words.Length - 2], NumberStyles.Float, CultureInfo.InvariantCulture, out float x) && float.TryParse(words[words.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y)
                        ? Click(string.Join(" ", words, 1, words.Length - 3), new Vector2(x, y))
                        : Click(rest, null);
                case "set":
                    // The target is the second word alone and the value is everything after it, so
                    // "set Volume 0.5" works and a value may hold spaces, but a target name
                    // cannot.
                    return Set(words[1], rest.Substring(words[1].Length).Trim());
                case "hold":
                    // The name is everything before the last space and the seconds are the last
                    // word, so "hold Repeat Button 2" holds "Repeat Button" for 2 seconds.
                    return Hold(rest.Substring(0, rest.LastIndexOf(' ')).Trim(), Program.Number(words[words.Length - 1]));
                case "stick":
                    return Stick(Program.Number(words[1]), Program.Number(words[2]), Program.Number(words[3]));
                case "tap":
                    // Tap passes the same point as both ends, which Drag recognises and turns into
                    // a two-frame press and release.
                    return Drag(new Vector2(Program.Number(words[1]), Program.Number(words[2])), new Vector2(Program.Number(words[1]), Program.Number(words[2])));
                case "drag":
                    return Drag(new Vector2(Program.Number(words[1]), Program.Number(words[2])), new Vector2(Program.Number(words[3]), Program.Number(words[4])));
                case "wait":
                    EngineHost.Run(Program.Number(words[1]));
                    // The reply echoes the typed word, not the parsed number.
                    return "waited " + words[1] + " s";
                case "find":
                    return Find(rest);
                case "menu":
                    return Menu(rest);
                default:
                    return "unknown command: " + words[0];
            }
        }

        public static string Screen()
        {
            // The printout starts with the scene name. Each ScreenParts line is appended as it
            // comes, so each part supplies its own newline. Then comes every described element,
            // indented two spaces per level below its canvas.
            StringBuilder text = new StringBuilder("scene " + SceneManager.GetActiveScene().name + "\n");
            foreach (Func<string> part in ScreenParts)
            {
                text.Append(part());
            }
            foreach (Transform element in Elements())
            {
                string shown = Describe(element);
                // An element that Describe skips is left out, but its children still print at
                // their true depth.
                if (shown != null)
                {
                    text.Append(' ', 2 * Depth(element)).AppendLine(shown);
                }
            }
            return text.ToString().TrimEnd();
        }

        /// <summary>Lines the game's parts add to the screen printout (the state stack, the player).</summary>
        public static readonly List<Func<string>> ScreenParts = new List<Func<string>>();

        /// <summary>
        /// The first match wins in this order: button, slider, field, dropdown, text, image. A
        /// button that also has an Image prints as a button, and a Text inside a button is skipped
        /// because the button line already shows its label.
        /// </summary>
        static string Describe(Transform element)
        {
            Button button = element.GetComponent<Button>();
            if (button != null)
            {
                return "button " + element.name + " \"" + Label(button) + "\"" + (button.interactable ? "" : " (disabled)");
            }
            Slider slider = element.GetComponent<Slider>();
            if (slider != null)
            {
                return "slider " + element.name + " " + slider.value + " of " + slider.minValue + ".." + slider.maxValue;
            }
            InputField field = element.GetComponent<InputField>();
            if (field != null)
            {
                return "field " + element.name + " \"" + field.text + "\"";
            }
            Dropdown dropdown = element.GetComponent<Dropdown>();
            if (dropdown != null)
            {
                // The selected option is bracketed, for example "dropdown Quality Low, [High]"
                // when value is 1.
                return "dropdown " + element.name + " " + string.Join(", ", dropdown.options.Select((o, i) => i == dropdown.value ? "[" + o.text + "]" : o.text));
            }
            Text label = element.GetComponent<Text>();
            if (label != null && !string.IsNullOrEmpty(label.text) && element.GetComponentInParent<Button>() == null)
            {
                return "text " + element.name + " \"" + label.text.Replace("\n", " ") + "\"";
            }
            Image image = element.GetComponent<Image>();
            if (image != null && image.sprite != null)
            {
                // Filled images also report their fill amount, so progress bars can be read from
                // the printout.
                return "image " + element.name + " " + image.sprite.name + (image.type == Image.Type.Filled ? " fill " + image.fillAmount : "");
            }
            return null;
        }

        static string Label(Button button)
        {
            // The label is the first Text on the button or its children, and it is empty when
            // there is none.
            Text label = button.GetComponentInChildren<Text>();
            return label != null ? label.text : "";
        }

        static int Depth(Transform element)
        {
            int depth = 0;
            // Only parents below the nearest Canvas are counted. A direct child of a canvas gets
            // 0, and its child gets 1, indented two spaces.
            for (Transform t = element.parent; t != null && t.GetComponent<Canvas>() == null; t = t.parent)
            {
                depth++;
            }
            return depth;
        }

        /// <summary>Active UI elements under the root canvases, in drawing order.</summary>
        public static List<Transform> Elements()
        {
            List<Transform> found = new List<Transform>();
            // Only root canvases are kept, those with no parent or no Canvas above their parent.
            // Nested canvases are reached through their root's walk, so they are not listed twice.
            foreach (Canvas canvas in UnityEngine.Object.FindObjectsOfType<Canvas>().Where(c => c.transform.parent == null || c.transform.parent.GetComponentInParent<Canvas>() == null))
            {
                Walk(canvas.transform, found);
            }
            return found;
        }

        static void Walk(Transform element, List<Transform> found)
        {
            // An inactive object ends the walk for its whole subtree. The walk is depth-first,
            // with each parent before its children, which is what the indentation in Screen relies
            // on.
            if (!element.gameObject.activeInHierarchy)
            {
                return;
            }
            found.Add(element);
            for (int i = 0; i < element.childCount; i++)
            {
                Walk(element.GetChild(i), found);
            }
        }

        static Transform Named(string text, Func<Transform, bool> usable)
        {
            foreach (Transform element in Elements())
            {
                Button button = element.GetComponent<Button>();
                // The match is a case-insensitive substring of the object's name or of its
                // button's label. "ok" matches "OkButton" but also "Book", and the first hit in
                // walk order wins.
                bool named = element.name.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0
                    || (button != null && Label(button).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
                if (named && usable(element))
                {
                    return element;
                }
            }
            return null;
        }

        // A finger lifted from the button (at its centre or at the given point) as the click comes.
        static string Click(string text, Vector2? point)
        {
            // Only buttons that are active and interactable can be clicked. A disabled button with
            // the same name is passed over for a later usable one.
            Transform element = Named(text, e => e.GetComponent<Button>() != null && e.GetComponent<Button>().IsActive() && e.GetComponent<Button>().interactable);
            if (element == null)
            {
                return "no button " + text;
            }
            Vector2 at = point ?? Center(element);
            // The ended touch is set before OnPointerClick, so code that reads touches during the
            // click sees the finger lifted at that point. The touches are then cleared, and one
            // frame lets the click's effects run.
            EngineHost.SetTouches(new Touch { fingerId = 0, position = at, phase = TouchPhase.Ended });
            element.GetComponent<Button>().OnPointerClick(Pointer(at));
            EngineHost.SetTouches();
            EngineHost.Frame();
            return "clicked " + element.name;
        }

        // Types the text into an input field, moves a slider to the value or picks the dropdown's option
        // of that text; the slider and the dropdown fire their events as a player's input does.
        static string Set(string text, string value)
        {
            // The target must be an input field, slider or dropdown that is active and
            // interactable. Other Selectables with a matching name are skipped.
            Transform element = Named(text, e => e.GetComponent<Selectable>() is Selectable input && (input is InputField || input is Slider || input is Dropdown) && input.IsActive() && input.interactable);
            if (element == null)
            {
                return "no input field, slider or dropdown " + text;
            }
            InputField field = element.GetComponent<InputField>();
            Slider slider = element.GetComponent<Slider>();
            Dropdown dropdown = element.GetComponent<Dropdown>();
            if (field != null)
            {
                field.text = value;
            }
            else if (slider != null)
            {
                // The text is parsed with Program.Number before it is assigned to the slider.
                slider.value = Program.Number(value);
            }
            else
            {
                // The option must match its text exactly, ignoring case. When there is no match,
                // the command returns without running a frame.
                int option = dropdown.options.FindIndex(o => string.Equals(o.text, value, StringComparison.OrdinalIgnoreCase));
                if (option < 0)
                {
                    return "no option " + value + " in " + element.name;
                }
                dropdown.value = option;
            }
            EngineHost.Frame();
            return "set " + element.name + " to " + value;
        }

        static string Hold(string text, float seconds)
        {
            // Any element with an IPointerDownHandler qualifies. Unlike Click and Set, it is not
            // checked for being interactable.
            Transform element = Named(text, e => e.GetComponents<IPointerDownHandler>().Length > 0);
            if (element == null)
            {
                return "no repeat button or area " + text;
            }
            Vector2 at = Center(element);
            foreach (IPointerDownHandler handler in element.GetComponents<IPointerDownHandler>())
            {
                // Every down handler gets a press at the centre, then the engine runs for the
                // whole time, and only then do the up handlers fire. A repeat control therefore
                // sees one continuous press.
                handler.OnPointerDown(Pointer(at));
            }
            EngineHost.Run(seconds);
            foreach (IPointerUpHandler handler in element.GetComponents<IPointerUpHandler>())
            {
                handler.OnPointerUp(Pointer(at));
            }
            EngineHost.Frame();
            return "held " + element.name + " " + seconds + " s";
        }

        // A finger put down on the HUD's stick and held at the stick's centre plus (x, y) times its radius.
        static string Stick(float x, float y, float seconds)
        {
            // The first active AnalogController is used. x and y are fractions of its radius: with
            // radius 50, "stick 1 0 2" holds the finger 50 units right of centre for 2 seconds.
            Common.GameUI.AnalogController analog = UnityEngine.Object.FindObjectsOfType<Common.GameUI.AnalogController>().FirstOrDefault(a => a.gameObject.activeInHierarchy);
            if (analog == null)
            {
                return "no analog stick";
            }
            Vector2 center = Center(analog.transform);
            Vector2 at = center + new Vector2(x, y) * analog.radius;
            // The finger first lands at the centre for one frame, so the press begins before the
            // Moved touch carries the offset and its delta.
            EngineHost.SetTouches(new Touch { fingerId = 0, position = center, phase = TouchPhase.Began });
            EngineHost.Frame();
            EngineHost.SetTouches(new Touch { fingerId = 0, position = at, deltaPosition = at - center, phase = TouchPhase.Moved });
            EngineHost.Run(seconds);
            EngineHost.SetTouches(new Touch { fingerId = 0, position = at, phase = TouchPhase.Ended });
            EngineHost.Frame();
            EngineHost.Frame();
            return "pushed the stick " + x + " " + y + " for " + seconds + " s";
        }

        static string Drag(Vector2 from, Vector2 to)
        {
            // A drag takes eleven frames: Began at from, Moved at 0.1 to 0.9 of the way, and Ended
            // at to. A tap takes two frames at the same point, Began then Ended. The mouse button
            // is down on every frame but the last.
            const int steps = 10;
            bool tap = from == to;
            for (int i = 0; i <= (tap ? 1 : steps); i++)
            {
                Vector2 at = Vector2.Lerp(from, to, tap ? 0 : (float)i / steps);
                TouchPhase phase = i == 0 ? TouchPhase.Began : (i == (tap ? 1 : steps) ? TouchPhase.Ended : TouchPhase.Moved);
                EngineHost.SetTouches(new Touch { fingerId = 0, position = at, phase = phase });
                EngineHost.SetMouse(at, phase != TouchPhase.Ended);
                EngineHost.Frame();
            }
            // The touches are cleared and one more frame runs, so the next command starts with no
            // finger down.
            EngineHost.SetTouches();
            EngineHost.Frame();
            return (tap ? "tapped " : "dragged to ") + to.x + " " + to.y;
        }

        static string Find(string text)
        {
            StringBuilder found = new StringBuilder();
            // At most 50 matches are listed, each with its world position. The match is a
            // case-insensitive substring of the object's name.
            foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0).Take(50))
            {
                found.AppendLine(t.name + " at " + t.position);
            }
            return found.Length > 0 ? found.ToString().TrimEnd() : "nothing named " + text;
        }

        static string Menu(string text)
        {
            foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
            {
                // Public and non-public instance methods of every MonoBehaviour are searched. The
                // ContextMenu text must match exactly, with case. Only the first method found
                // runs, with no arguments, followed by one frame.
                foreach (MethodInfo method in behaviour.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    ContextMenu item = method.GetCustomAttribute<ContextMenu>();
                    if (item != null && item.menuItem == text)
                    {
                        method.Invoke(behaviour, null);
                        EngineHost.Frame();
                        return "ran " + text + " on " + behaviour.name;
                    }
                }
            }
            return "no menu item " + text;
        }

        static Vector2 Center(Transform element)
        {
            RectTransform rect = element as RectTransform;
            if (rect == null)
            {
                // A plain Transform has no rect, so it yields (0, 0) rather than a position.
                return Vector2.zero;
            }
            return rect.TransformPoint(rect.rect.center);
        }

        static PointerEventData Pointer(Vector2 at)
        {
            // The pointer id 0 matches the finger id 0 the touch commands use, and the event
            // belongs to the current EventSystem.
            return new PointerEventData(EventSystem.current) { position = at, pressPosition = at, pointerId = 0 };
        }
    }
}
