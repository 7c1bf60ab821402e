/*
 * Runs one typed line against the live scenes and returns the text to print, which is empty when a
 * command succeeds quietly. Run splits the line at its first space into a case-insensitive command
 * word and an argument, then hands the argument to one handler. Handlers that need an object
 * search the active hierarchy of every loaded scene, then the App object, depth first, and take
 * the first exact name match that passes a component test. Handlers that act on the game then run
 * a few frames through Program, so replies and later commands see the results.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using jalnenia;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The typed commands: key &lt;Key&gt;, click &lt;object name&gt;, type &lt;object name&gt; &lt;text&gt;,
    /// scroll &lt;object name&gt; &lt;notches&gt;, wait &lt;seconds&gt;, scene &lt;name&gt;, show and quit. Run returns what the command prints.
    /// </summary>
    public static class HostCommands
    {
        public const string Help = "key <Key>, click <object name>, type <object name> <text>, scroll <object name> <notches>, wait <seconds>, scene <name>, show, quit";

        /// <summary>Frames run paced to real time (the host) or as fast as they go (tests).</summary>
        public static bool Paced { get; set; }
        /// <summary>
        /// Only the quit command sets this, and nothing here clears it, so it stays true once set.
        /// </summary>
        public static bool QuitRequested { get; private set; }

        // Frames run after a key, click or typing, so delayed reactions (0.1 s) have happened.
        private const int SettleFrames = 6;

        /// <summary>
        /// Names the Key enum spells differently. They are checked before the enum itself and
        /// matched ignoring case, so "esc" and "ESC" both give Key.Escape.
        /// </summary>
        private static readonly Dictionary<string, Key> KeyAliases = new Dictionary<string, Key>(StringComparer.OrdinalIgnoreCase)
        {
            { "Return", Key.Enter }, { "Esc", Key.Escape }, { "Up", Key.UpArrow }, { "Down", Key.DownArrow },
            { "Left", Key.LeftArrow }, { "Right", Key.RightArrow }
        };

        public static string Run(string line)
        {
            // A null line is treated as empty, and blank lines print nothing.
            line = (line ?? "").Trim();
            if (line.Length == 0)
                return "";

            int space = line.IndexOf(' ');
            // Only the command word is lowercased; the argument keeps its case because object
            // names are matched exactly. For "Click  OkButton ", the trim leaves "Click
            // OkButton", the command is "click" and the argument trims to "OkButton".
            string command = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            string argument = space < 0 ? "" : line.Substring(space + 1).Trim();

            switch (command)
            {
                case "key":
                    return PressKey(argument);
                case "click":
                    return Click(argument);
                case "type":
                    return Type(argument);
                case "scroll":
                    return Scroll(argument);
                case "wait":
                    return Wait(argument);
                case "scene":
                    return OpenScene(argument);
                case "show":
                    return Show();
                case "quit":
                    QuitRequested = true;
                    return "bye";
                default:
                    // The whole line is echoed back, so a mistyped command can be seen next to the
                    // list of valid ones.
                    return "unknown command: " + line + " (commands: " + Help + ")";
            }
        }

        private static string PressKey(string name)
        {
            // An alias wins over an enum name. Enum.TryParse is asked only if no alias matches,
            // and it also ignores case.
            if (!KeyAliases.TryGetValue(name, out Key key) && !Enum.TryParse(name, true, out key))
                return "unknown key: " + name;

            Keyboard.current.Press(key);
            // Settle frames run once the key is known, and the reply is then always empty.
            Program.RunFrames(SettleFrames);
            return "";
        }

        private static string Click(string name)
        {
            // A Button anywhere in the loaded hierarchy is preferred. Only if no Button of that
            // name exists is a second full search made for any pointer click handler, so a handler
            // earlier in the tree loses to a later Button with the same name.
            GameObject target = FindActive(name, go => go.GetComponent<Button>() != null)
                ?? FindActive(name, go => go.GetComponent<IPointerClickHandler>() != null);
            if (target == null)
                return "no active button named " + name;

            Button button = target.GetComponent<Button>();
            // Only a Button's interactable flag is checked; a plain click handler is always
            // invoked.
            if (button != null && !button.interactable)
                return name + " is not interactable";
            // As the engine's event system does, an exception in the click's handler is logged and
            // the game goes on.
            try
            {
                if (button != null)
                    button.onClick.Invoke();
                else
                    target.GetComponent<IPointerClickHandler>().OnPointerClick(new PointerEventData(EventSystem.current));
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
            // Frames run even after a handler threw, so the game still advances as it would after
            // a normal click.
            Program.RunFrames(SettleFrames);
            return "";
        }

        private static string Type(string argument)
        {
            // The object name ends at the first space, so names containing spaces cannot be typed
            // into. Everything after that space is the text, spaces included: "type Name hello
            // world" sets "hello world", and "type Name" alone clears the field.
            int space = argument.IndexOf(' ');
            string name = space < 0 ? argument : argument.Substring(0, space);
            string text = space < 0 ? "" : argument.Substring(space + 1);

            GameObject target = FindActive(name, go => go.GetComponent<TMP_InputField>() != null);
            if (target == null)
                return "no active input named " + name;

            TMP_InputField input = target.GetComponent<TMP_InputField>();
            if (!input.interactable)
                return name + " is not interactable";
            // Replaces the field's whole text rather than appending to it; the settle frames then
            // let reactions to the change run.
            input.text = text;
            Program.RunFrames(SettleFrames);
            return "";
        }

        /// <summary>
        /// The mouse wheel over the named object, as the event system sends it: to the nearest
        /// object up from it that handles scrolling. Positive notches scroll up, negative down.
        /// </summary>
        private static string Scroll(string argument)
        {
            // The notches are taken after the last space, so the name before it may contain
            // spaces: "scroll Item List -2" scrolls "Item List" two notches down.
            int space = argument.LastIndexOf(' ');
            if (space < 0 || !float.TryParse(argument.Substring(space + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out float notches))
                return "scroll needs an object name and a number of notches";
            string name = argument.Substring(0, space);

            // Any active object of that name is accepted; the object that scrolls is found by
            // walking up from it.
            GameObject target = FindActive(name, go => true);
            if (target == null)
                return "no active object named " + name;
            Transform handler = target.transform;
            // Stops at the first object with a scroll handler, starting with the named object
            // itself. Passing the root without finding one leaves null.
            while (handler != null && handler.GetComponent<IScrollHandler>() == null)
                handler = handler.parent;
            if (handler == null)
                return name + " does not scroll";

            // The notches go into the vertical scroll delta only; the horizontal part stays zero.
            var eventData = new PointerEventData(EventSystem.current) { scrollDelta = new Vector2(0, notches) };
            // Every scroll handler on that one object receives the event. Handlers on its children
            // do not, because the filter keeps only components whose transform is the handler's.
            foreach (IScrollHandler scroll in handler.GetComponentsInChildren<IScrollHandler>().Where(h => ((Component)h).transform == handler))
                scroll.OnScroll(eventData);
            Program.RunFrames(SettleFrames);
            return "";
        }

        private static string Wait(string argument)
        {
            // Negative durations are refused. Zero is accepted and runs no frames.
            if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) || seconds < 0)
                return "wait needs a number of seconds";
            // Seconds become a frame count at Program's frame rate, rounded to the nearest whole
            // frame. At 60 frames a second, 0.5 runs 30 frames and 0.01 runs 1.
            Program.RunFrames((int)Math.Round(seconds * Program.FramesPerSecond));
            return "";
        }

        /// <summary>
        /// Closes every scene but Initialization and opens the named one.
        /// </summary>
        private static string OpenScene(string name)
        {
            // Unknown names are refused before anything is unloaded, and the reply lists the valid
            // scenes.
            if (!Scenes.Names.Contains(name))
                return "no scene named " + name + " (scenes: " + string.Join(", ", Scenes.Names) + ")";

            // Taken before UnloadAndGo runs, so Program.WaitLoaded receives the career as it was
            // before the switch, together with the scene to wait for.
            GameData before = GameData.Current;
            App.GameManager.UnloadAndGo(name);
            Program.WaitLoaded(name, before);
            return "";
        }

        /// <summary>
        /// The active texts, inputs and buttons of the open scenes, in hierarchy order; a button shows
        /// its label, and [selected] / [disabled] where that applies.
        /// </summary>
        private static string Show()
        {
            var output = new StringBuilder();
            var seen = new HashSet<GameObject>();
            // Looked up once, so every line is compared with the same selection. With no event
            // system, nothing is marked selected.
            GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;

            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                Scene scene = SceneManager.GetSceneAt(i);
                // Scenes still loading or unloading are left out of the listing.
                if (!scene.isLoaded)
                    continue;
                output.AppendLine("== " + scene.name + " ==");
                foreach (GameObject root in scene.GetRootGameObjects())
                {
                    // Roots are recorded so the App object is not described a second time when it
                    // is already one of them.
                    seen.Add(root);
                    Describe(root, output, selected, false);
                }

                // The App object is kept across scenes (DontDestroyOnLoad); it is shown with the
                // Initialization scene that made it.
                GameObject app = App.AppObject;
                if (scene.name == SceneName.Initialization.ToString() && app != null && seen.Add(app))
                    Describe(app, output, selected, false);
            }
            // TrimEnd drops the final newline, so the reply ends at its last entry.
            return output.ToString().TrimEnd();
        }

        private static void Describe(GameObject go, StringBuilder output, GameObject selected, bool insideButton)
        {
            // An inactive object hides its whole subtree, because nothing below it is visited.
            if (!go.activeInHierarchy)
                return;

            Button button = go.GetComponent<Button>();
            TMP_InputField input = go.GetComponent<TMP_InputField>();
            if (button != null && button.enabled)
            {
                // The label is the first enabled, non-empty text on the button or anywhere below
                // it, searched in hierarchy order.
                TMP_Text label = go.GetComponentsInChildren<TMP_Text>().FirstOrDefault(t => t.enabled && !string.IsNullOrEmpty(t.text));
                output.Append("button ").Append(go.name);
                if (label != null)
                    output.Append(" \"").Append(OneLine(label.text)).Append('"');
                if (!button.interactable)
                    output.Append(" [disabled]");
                if (go == selected)
                    output.Append(" [selected]");
                output.AppendLine();
                // From here down, plain texts are not listed on their own, since they are taken to
                // belong to the button. Nested buttons and inputs are still listed.
                insideButton = true;
            }
            else if (input != null && input.enabled)
            {
                output.Append("input ").Append(go.name).Append(": \"").Append(OneLine(input.text)).Append('"');
                if (!input.interactable)
                    output.Append(" [disabled]");
                if (go == selected)
                    output.Append(" [selected]");
                output.AppendLine();
                // An input's children are not visited at all, so the text it shows is not listed a
                // second time.
                return;
            }
            else if (!insideButton)
            {
                // TextMeshPro texts and legacy UI texts are both listed, each on its own line, and
                // empty ones are skipped.
                TMP_Text text = go.GetComponent<TMP_Text>();
                if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
                    output.Append("text ").Append(go.name).Append(": ").AppendLine(OneLine(text.text));
                Text legacy = go.GetComponent<Text>();
                if (legacy != null && legacy.enabled && !string.IsNullOrEmpty(legacy.text))
                    output.Append("text ").Append(go.name).Append(": ").AppendLine(OneLine(legacy.text));
            }

            for (int i = 0; i < go.transform.childCount; i++)
                Describe(go.transform.GetChild(i).gameObject, output, selected, insideButton);
        }

        /// <summary>
        /// The root objects of the open scenes in load order, then the App object if no scene lists it.
        /// </summary>
        private static IEnumerable<GameObject> Roots()
        {
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                Scene scene = SceneManager.GetSceneAt(i);
                if (!scene.isLoaded)
                    continue;
                foreach (GameObject root in scene.GetRootGameObjects())
                    yield return root;
            }
            GameObject app = App.AppObject;
            // The App object is always yielded last, whether or not a scene already listed it, so
            // searches look there after every scene.
            if (app != null)
                yield return app;
        }

        private static GameObject FindActive(string name, Func<GameObject, bool> match)
        {
            // Roots are searched in load order and the first hit wins, so the same name in two
            // scenes resolves to the earlier scene.
            foreach (GameObject root in Roots())
            {
                GameObject found = FindIn(root, name, match);
                if (found != null)
                    return found;
            }
            return null;
        }

        private static GameObject FindIn(GameObject go, string name, Func<GameObject, bool> match)
        {
            if (!go.activeInHierarchy)
                return null;
            // Names compare exactly, case included. A parent that matches is returned before its
            // children are looked at.
            if (go.name == name && match(go))
                return go;
            for (int i = 0; i < go.transform.childCount; i++)
            {
                GameObject found = FindIn(go.transform.GetChild(i).gameObject, name, match);
                if (found != null)
                    return found;
            }
            return null;
        }

        private static string OneLine(string text)
        {
            // Line breaks are flattened so each entry stays on one output line: "A\r\nB" becomes
            // "A / B".
            return text.Replace("\r", "").Replace("\n", " / ");
        }
    }
}
