// Stand-in for the Unity engine: scenes, built by the host's registered builders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Scenes here are not assets: a name loads only if the host has registered a builder for it
    /// with Register, and loading runs that builder to create the scene's objects. LoadScene only
    /// queues the request, which takes effect when ProcessPendingLoad is called; Load skips the
    /// queue and builds at once.
    /// </summary>
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene : IEquatable<Scene>
    {
        internal Scene(int handle)
        {
            this.handle = handle;
        }

        public int handle { get; }
        public string name => SceneManager.NameOf(handle);
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public bool Equals(Scene other) => handle == other.handle;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    // LoadScene takes effect at the end of the frame: every object not kept with DontDestroyOnLoad is
    // destroyed, the host's builder runs (its objects get Awake/OnEnable once it returns), then sceneLoaded.
    public static class SceneManager
    {
        internal const int DontDestroyOnLoadHandle = -1;

        private static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        private static readonly Dictionary<int, string> Names = new Dictionary<int, string> { { DontDestroyOnLoadHandle, "DontDestroyOnLoad" } };
        private static readonly List<(string Name, LoadSceneMode Mode)> PendingLoads = new List<(string, LoadSceneMode)>();
        private static int _nextHandle = 1;

        internal static int ActiveHandle { get; private set; }

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene(ActiveHandle);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (sceneName == null || !Builders.ContainsKey(sceneName))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            PendingLoads.Add((sceneName, mode));
        }

        internal static string NameOf(int handle) => Names.TryGetValue(handle, out string name) ? name : "";
        internal static Scene SceneOf(GameObject go) => new Scene(go.sceneHandle);
        internal static void Register(string name, Action build) => Builders[name] = build;

        internal static void ProcessPendingLoad()
        {
            List<(string Name, LoadSceneMode Mode)> loads = PendingLoads.ToList();
            PendingLoads.Clear();
            foreach ((string name, LoadSceneMode mode) in loads)
            {
                Load(name, mode);
            }
        }

        internal static void Load(string name, LoadSceneMode mode)
        {
            if (!Builders.TryGetValue(name, out Action build))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject root in Engine.SceneRoots())
                {
                    if (!root.dontDestroyOnLoad)
                    {
                        Engine.DestroyImmediate(root);
                    }
                }
                foreach (int handle in Names.Keys.Where(h => h > 0).ToList())
                {
                    Names.Remove(handle);
                }
            }
            int newHandle = _nextHandle++;
            Names[newHandle] = name;
            int previous = ActiveHandle;
            ActiveHandle = newHandle;
            Engine.BeginDeferred();
            try
            {
                build();
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
            finally
            {
                Engine.EndDeferred();
            }
            if (mode == LoadSceneMode.Additive && previous != 0)
            {
                ActiveHandle = previous;
            }
            foreach (Action<Scene, LoadSceneMode> handler in sceneLoaded?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                try
                {
                    handler(new Scene(newHandle), mode);
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                }
            }
        }

        internal static void Reset()
        {
            PendingLoads.Clear();
            foreach (int handle in Names.Keys.Where(h => h > 0).ToList())
            {
                Names.Remove(handle);
            }
            ActiveHandle = 0;
        }
    }
}
