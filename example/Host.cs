/*
 * Resets the engine host, registers the scene builders with the server address and loads the login
 * scene, then advances fixed 1/60-second frames on demand. Execute splits one text command into a
 * verb and the rest of the line. It drives clicks, typing, key presses, axis holds, mouse moves
 * and drags through EngineHost and Input, and most input commands step at least one frame so their
 * effect lands before the next command. Find resolves slash-separated paths over the active scene
 * roots for those commands, and Show walks the same hierarchy to print each active object's state.
 * Running turns false on a quit command or when EngineHost raises QuitRequested, and Wait stops
 * early once it does.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Renredor.Example
{
    /// <summary>
    /// Does Unity's part: registers the scene builders, runs frames and turns typed commands into
    /// input. Tests drive the same class.
    /// </summary>
    public class Host
    {
        /// <summary>
        /// Simulated seconds per frame, passed to EngineHost.Step; Wait turns seconds into frames
        /// with it, so 0.5 seconds becomes 30 frames.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        /// <summary>
        /// Real time slept after each simulated frame; zero or less means no sleep, so frames run
        /// back to back.
        /// </summary>
        private readonly int _frameMilliseconds;

        /// <summary>
        /// Starts true; the quit command or QuitRequested clears it, and Program's loop ends when
        /// it is false.
        /// </summary>
        public bool Running { get; private set; } = true;

        public Host(string serverHost, int serverPort, int frameMilliseconds)
        {
            _frameMilliseconds = frameMilliseconds;
            EngineHost.Reset();
            Scenes.Register(serverHost, serverPort);
            EngineHost.QuitRequested += OnQuitRequested;
            // LoadFirstScene is given the same name under which Register has just filed
            // BuildLogin.
            EngineHost.LoadFirstScene(Scenes.Login);
        }

        private void OnQuitRequested()
        {
            Running = false;
            // The handler detaches itself, so it runs at most once per Host even if QuitRequested
            // fires again.
            EngineHost.QuitRequested -= OnQuitRequested;
        }

        public void Step()
        {
            // One simulated frame of FrameTime seconds; with 16 ms of sleep after it, the loop
            // runs at nearly 60 frames per real second.
            EngineHost.Step(FrameTime);
            if (_frameMilliseconds > 0)
            {
                Thread.Sleep(_frameMilliseconds);
            }
        }

        public void Wait(float seconds)
        {
            // Rounds to the nearest frame count but never below one: 0.5 gives 30 frames, while
            // 0.001 rounds to 0 and is raised to 1.
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            // Checked before every frame, so a quit during the wait stops the remaining frames.
            for (int i = 0; i < frames && Running; i++)
            {
                Step();
            }
        }

        /// <summary>
        /// Runs one command line and returns what it prints.
        /// </summary>
        public string Execute(string line)
        {
            // Only leading space is trimmed, so "type" keeps the text's spaces exactly; "click
            // Canvas/Menu" gives command "click" and rest "Canvas/Menu", and a blank line gives
            // command "".
            string trimmed = line.TrimStart();
            int space = trimmed.IndexOf(' ');
            string command = space < 0 ? trimmed.Trim() : trimmed.Substring(0, space);
            string rest = space < 0 ? "" : trimmed.Substring(space + 1);
            try
            {
                switch (command)
                {
                    case "":
                        return "";
                    case "show":
                        return Show();
                    case "click":
                        // A missing path makes FindOrThrow throw an ArgumentException, which the
                        // catch below prints as an "error:" line.
                        EngineHost.Click(FindOrThrow(rest.Trim()));
                        Step();
                        return "";
                    case "type":
                        // The first space ends the path, so the path cannot hold spaces: "type
                        // Canvas/Login/SignIn/Username alice smith" types "alice smith"; with no
                        // text after the path, "" is typed.
                        int pathEnd = rest.IndexOf(' ');
                        string path = pathEnd < 0 ? rest : rest.Substring(0, pathEnd);
                        EngineHost.Type(FindOrThrow(path), pathEnd < 0 ? "" : rest.Substring(pathEnd + 1));
                        Step();
                        return "";
                    case "key":
                        // "LeftControl+A" presses A while LeftControl is held; a single name such
                        // as "Return" holds nothing. Parsing ignores case, and an unknown name
                        // throws ArgumentException.
                        string[] keys = rest.Trim().Split('+');
                        Press(Enum.Parse<KeyCode>(keys[^1], true), keys.Length > 1 ? Enum.Parse<KeyCode>(keys[0], true) : KeyCode.None);
                        return "";
                    case "hold":
                        // "hold Horizontal 1 0.5" sets the Horizontal axis to 1 for 30 frames,
                        // then sets it back to 0 and steps once more so the release is seen;
                        // missing fields throw IndexOutOfRangeException.
                        string[] hold = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        Input.SetAxis(hold[0], Number(hold[1]));
                        Wait(Number(hold[2]));
                        Input.SetAxis(hold[0], 0f);
                        Step();
                        return "";
                    case "mouse":
                        string[] mouse = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        // Screen coordinates x and y, with z left at 0.
                        Input.SetMousePosition(new Vector3(Number(mouse[0]), Number(mouse[1]), 0f));
                        Step();
                        return "";
                    case "drag":
                        // The last two tokens are the offset and the rest rejoined is the path, so
                        // the path may hold spaces: "drag Canvas/Menu/Login - Button 100 -20"
                        // drags that button from its screen point to 100 right and 20 down,
                        // passing 4 to Drag.
                        string[] drag = rest.Trim().Split(' ');
                        GameObject dragged = FindOrThrow(string.Join(" ", drag.Take(drag.Length - 2)));
                        Vector2 from = EngineHost.ScreenPointOf(dragged);
                        EngineHost.Drag(dragged, from, from + new Vector2(Number(drag[^2]), Number(drag[^1])), 4);
                        Step();
                        return "";
                    case "click-mouse":
                        // Presses the left button for one frame and releases it for another, at
                        // the last position set by "mouse".
                        Input.SetMouseButton(0, true);
                        Step();
                        Input.SetMouseButton(0, false);
                        Step();
                        return "";
                    case "wait":
                        Wait(Number(rest.Trim()));
                        return "";
                    case "quit":
                        // Only clears Running; Program's loop stops before taking another command.
                        Running = false;
                        return "";
                    default:
                        return $"unknown command: {command}\n";
                }
            }
            catch (Exception exception) when (exception is ArgumentException || exception is FormatException || exception is IndexOutOfRangeException)
            {
                // Only argument, format and index errors become "error:" lines, which covers bad
                // paths, key names, numbers and missing fields; any other exception propagates.
                return $"error: {exception.Message}\n";
            }
        }

        /// <summary>
        /// The held key goes down first and comes up last, so for one frame both are down, and a
        /// second frame shows both released.
        /// </summary>
        public void Press(KeyCode key, KeyCode held = KeyCode.None)
        {
            Input.SetKey(held, true);
            Input.SetKey(key, true);
            Step();
            Input.SetKey(key, false);
            Input.SetKey(held, false);
            Step();
        }

        private static float Number(string text)
        {
            // The invariant culture makes "0.5" parse the same whatever the system locale.
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The active object at a path such as "Canvas/Login/Username". Where several objects
        /// share a name, the first whose path goes on is taken, and "Slot(Clone)[2]" picks the third.
        /// </summary>
        public GameObject Find(string path)
        {
            // Unity's == null is also true for destroyed objects, so the removed roots are
            // skipped.
            IEnumerable<Transform> roots = EngineHost.SceneRoots.Where(root => root != null).Select(root => root.transform);
            return Find(roots, path.Split('/'), 0);
        }

        private static GameObject Find(IEnumerable<Transform> nodes, string[] parts, int depth)
        {
            // "Slot(Clone)[2]" gives name "Slot(Clone)" and index 2; bracket > 0 keeps a name such
            // as "[2]" from being split into an empty name.
            string name = parts[depth];
            int index = -1;
            int bracket = name.LastIndexOf('[');
            if (name.EndsWith("]") && bracket > 0 && int.TryParse(name.Substring(bracket + 1, name.Length - bracket - 2), out index))
            {
                name = name.Substring(0, bracket);
            }

            // Only objects active in the hierarchy count, taken in child order.
            List<Transform> matches = nodes.Where(node => node.name == name && node.gameObject.activeInHierarchy).ToList();
            if (index >= 0)
            {
                // The index counts among the active matches only; an index past the end leaves no
                // match, so the path yields null.
                matches = index < matches.Count ? new List<Transform> { matches[index] } : new List<Transform>();
            }
            foreach (Transform match in matches)
            {
                // Depth-first with backtracking: if one match has no descendant that fits the rest
                // of the path, the next match of the same name is tried.
                GameObject found = depth == parts.Length - 1 ? match.gameObject : Find(Children(match), parts, depth + 1);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static IEnumerable<Transform> Children(Transform node)
        {
            for (int i = 0; i < node.childCount; i++)
            {
                yield return node.GetChild(i);
            }
        }

        private GameObject FindOrThrow(string path)
        {
            // Null becomes an ArgumentException, which Execute reports as "error: no active object
            // at ...".
            return Find(path) ?? throw new ArgumentException($"no active object at {path}");
        }

        /// <summary>
        /// Every active object with its text, value, interactable flag, position, rotation and
        /// anchored position, and the selected one marked; objects outside the canvas also get their
        /// screen point, to aim the mouse at them.
        /// </summary>
        public string Show()
        {
            var output = new StringBuilder();
            // ToList takes a copy of the roots before any are described.
            foreach (GameObject root in EngineHost.SceneRoots.ToList())
            {
                // An inactive root is left out with all its children.
                if (root != null && root.activeInHierarchy)
                {
                    Describe(root.transform, root.name, output);
                }
            }
            return output.ToString();
        }

        /// <summary>
        /// Appends one line for the node, its path followed by its attributes, then recurses into
        /// each active child with the path extended by "/name".
        /// </summary>
        private static void Describe(Transform node, string path, StringBuilder output)
        {
            output.Append(path);
            GameObject go = node.gameObject;
            var input = go.GetComponent<TMP_InputField>();
            var text = go.GetComponent<TMP_Text>();
            // An input field's own text is shown ahead of any TMP_Text on the same object, and a
            // plain TMP_Text is shown only while it is enabled.
            if (input != null)
            {
                output.Append($" text=\"{input.text}\"");
            }
            else if (text != null && text.enabled)
            {
                output.Append($" text=\"{text.text}\"");
            }
            var slider = go.GetComponent<Slider>();
            if (slider != null)
            {
                // Prints as current over maximum, such as "value=0.5/1".
                output.Append($" value={slider.value.ToString(CultureInfo.InvariantCulture)}/{slider.maxValue.ToString(CultureInfo.InvariantCulture)}");
            }
            var toggle = go.GetComponent<Toggle>();
            if (toggle != null)
            {
                output.Append($" on={toggle.isOn}");
            }
            var canvas = go.GetComponent<Canvas>();
            // Only a disabled canvas is flagged; an enabled one adds nothing.
            if (canvas != null && !canvas.enabled)
            {
                output.Append(" canvas=off");
            }
            var selectable = go.GetComponent<Selectable>();
            if (selectable != null)
            {
                output.Append($" interactable={selectable.interactable}");
            }
            // Objects without a RectTransform are world objects: the world position is printed
            // with up to two decimals, such as "pos=(1.5, 0, -3)", and the screen point only when
            // the main camera has the object in front of it (z > 0).
            if (!(node is RectTransform))
            {
                Vector3 position = node.position;
                output.Append(FormattableString.Invariant($" pos=({position.x:0.##}, {position.y:0.##}, {position.z:0.##})"));
                Camera camera = Camera.main;
                if (camera != null)
                {
                    Vector3 screen = camera.WorldToScreenPoint(position);
                    if (screen.z > 0f)
                    {
                        output.Append(FormattableString.Invariant($" screen=({screen.x:0}, {screen.y:0})"));
                    }
                }
            }
            else if (node is RectTransform rect && rect.anchoredPosition != Vector2.zero)
            {
                // UI objects print their anchored position only when it is not zero.
                output.Append(FormattableString.Invariant($" anchor=({rect.anchoredPosition.x:0.##}, {rect.anchoredPosition.y:0.##})"));
            }
            Vector3 euler = node.eulerAngles;
            // Each angle is rounded and folded into 0 to 359, so 359.6 becomes 360 and then 720 %
            // 360 = 0; near-zero rotations then print nothing.
            euler = new Vector3((Mathf.Round(euler.x) + 360f) % 360f, (Mathf.Round(euler.y) + 360f) % 360f, (Mathf.Round(euler.z) + 360f) % 360f);
            if (euler != Vector3.zero)
            {
                output.Append(FormattableString.Invariant($" rot=({euler.x:0}, {euler.y:0}, {euler.z:0})"));
            }
            // The null-conditional operator handles a scene with no current EventSystem.
            if (go == EventSystem.current?.currentSelectedGameObject)
            {
                output.Append(" selected");
            }
            output.Append('\n');

            for (int i = 0; i < node.childCount; i++)
            {
                Transform child = node.GetChild(i);
                // The parent is already active, so activeSelf here means active in the hierarchy.
                if (child.gameObject.activeSelf)
                {
                    Describe(child, path + "/" + child.name, output);
                }
            }
        }
    }
}
