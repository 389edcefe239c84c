// Stand-in for the Unity engine: Time, Input, Screen, Application, Debug and Resources.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        private static float _timeScale = 1f;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }

        // Accumulated frame time rather than the wall clock, so runs are reproducible.
        public static float realtimeSinceStartup => unscaledTime;

        public static float timeScale
        {
            get => _timeScale;
            set => _timeScale = Math.Max(0f, value);
        }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * _timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = 0f;
            deltaTime = 0f;
            unscaledTime = 0f;
            unscaledDeltaTime = 0f;
            frameCount = 0;
            _timeScale = 1f;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Clear = 12,
        Return = 13,
        Pause = 19,
        Escape = 27,
        Space = 32,
        Comma = 44,
        Minus = 45,
        Period = 46,
        Slash = 47,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        Delete = 127,
        KeypadEnter = 271,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Insert = 277,
        Home = 278,
        End = 279,
        PageUp = 280,
        PageDown = 281,
        F1 = 282,
        F2 = 283,
        F3 = 284,
        F4 = 285,
        F5 = 286,
        F6 = 287,
        F7 = 288,
        F8 = 289,
        F9 = 290,
        F10 = 291,
        F11 = 292,
        F12 = 293,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325,
        Mouse3 = 326,
        Mouse4 = 327,
        Mouse5 = 328,
        Mouse6 = 329
    }

    // The host feeds keys, axes and the mouse; presses and releases become edges at the next frame,
    // so a press and release between two frames still shows as down, held and up for one frame.
    public static partial class Input
    {
        private static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> PendingDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> PendingUp = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> DownThisFrame = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> UpThisFrame = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        private static Vector3 _mousePosition;

        public static Vector3 mousePosition => _mousePosition;
        public static bool GetKey(KeyCode key) => Held.Contains(key) || DownThisFrame.Contains(key);
        public static bool GetKeyDown(KeyCode key) => DownThisFrame.Contains(key);
        public static bool GetKeyUp(KeyCode key) => UpThisFrame.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(MouseKey(button));
        public static bool GetMouseButtonDown(int button) => GetKeyDown(MouseKey(button));
        public static bool GetMouseButtonUp(int button) => GetKeyUp(MouseKey(button));

        public static float GetAxis(string axisName) => Axes.TryGetValue(axisName, out float value) ? value : 0f;
        public static float GetAxisRaw(string axisName) => Math.Sign(GetAxis(axisName));

        public static void SetKey(KeyCode key, bool down)
        {
            if (down && Held.Add(key))
            {
                PendingDown.Add(key);
            }
            else if (!down && Held.Remove(key))
            {
                PendingUp.Add(key);
            }
        }

        public static void SetAxis(string axis, float value) => Axes[axis] = value;
        public static void SetMousePosition(Vector3 position) => _mousePosition = position;
        public static void SetMouseButton(int button, bool down) => SetKey(MouseKey(button), down);

        private static KeyCode MouseKey(int button) => KeyCode.Mouse0 + button;

        internal static void BeginFrame()
        {
            DownThisFrame.Clear();
            UpThisFrame.Clear();
            DownThisFrame.UnionWith(PendingDown);
            UpThisFrame.UnionWith(PendingUp);
            PendingDown.Clear();
            PendingUp.Clear();
        }

        internal static void Reset()
        {
            Held.Clear();
            PendingDown.Clear();
            PendingUp.Clear();
            DownThisFrame.Clear();
            UpThisFrame.Clear();
            Axes.Clear();
            _mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }

        internal static void Reset() => SetResolution(1920, 1080, false);
    }

    public static class Application
    {
        public static bool isPlaying => true;

        // The host decides whether to stop.
        public static void Quit() => EngineHost.RaiseQuitRequested();
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        // Every message, for tests that capture the log.
        public static event Action<LogType, string> Logged;

        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        private static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine($"[{type}] {text}");
            Logged?.Invoke(type, text);
        }
    }

    // Gizmos are drawn only in the editor's scene view; the stand-in keeps the colour and draws nothing.
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> Registered = new Dictionary<string, Object>();
        private static readonly Dictionary<(string, Type), Object> Placeholders = new Dictionary<(string, Type), Object>();

        internal static void Register(string path, Object asset) => Registered[path] = asset;

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        // A registered asset of another type answers null, as Unity does; nothing registered gives a
        // blank placeholder named after the path's last part, the same one on every call.
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            if (Registered.TryGetValue(path, out Object asset) && Object.IsAlive(asset))
            {
                if (systemTypeInstance.IsInstanceOfType(asset))
                {
                    return asset;
                }
                if (asset is GameObject prefab && typeof(Component).IsAssignableFrom(systemTypeInstance))
                {
                    return prefab.GetComponent(systemTypeInstance);
                }
                return null;
            }
            if (!Placeholders.TryGetValue((path, systemTypeInstance), out Object placeholder) || !Object.IsAlive(placeholder))
            {
                placeholder = CreatePlaceholder(path.Substring(path.LastIndexOf('/') + 1), systemTypeInstance);
                Placeholders[(path, systemTypeInstance)] = placeholder;
            }
            return placeholder;
        }

        private static Object CreatePlaceholder(string name, Type type)
        {
            if (type == typeof(Object) || type == typeof(GameObject))
            {
                return new GameObject(name, true);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                return new GameObject(name, true).AddComponent(type);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                ScriptableObject instance = ScriptableObject.CreateInstance(type);
                instance.name = name;
                return instance;
            }
            if (type == typeof(Sprite))
            {
                Texture2D texture = new Texture2D(1, 1) { name = name };
                Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
                sprite.name = name;
                return sprite;
            }
            if (type == typeof(Texture2D) || type == typeof(Texture))
            {
                return new Texture2D(1, 1) { name = name };
            }
            if (type.IsAbstract)
            {
                return null;
            }
            Object created = (Object)Activator.CreateInstance(type, true);
            created.name = name;
            return created;
        }
    }
}
