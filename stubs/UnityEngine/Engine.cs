// Stand-in for the Unity engine: the object registry, activation and lifecycle calls, destruction and the frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // The private Awake/Start/Update... methods of one script type, looked up once.
    internal sealed class ScriptInfo
    {
        internal const int Awake = 0;
        internal const int OnEnable = 1;
        internal const int Start = 2;
        internal const int Update = 3;
        internal const int LateUpdate = 4;
        internal const int OnDisable = 5;
        internal const int OnDestroy = 6;

        /// <summary>
        /// FixedUpdate is not among these messages, so no script ever gets FixedUpdate in this
        /// stub, unlike Unity, which calls it on enabled MonoBehaviours at each fixed physics step.
        /// </summary>
        private static readonly string[] Names = { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "OnDisable", "OnDestroy" };
        private static readonly Dictionary<Type, ScriptInfo> Cache = new Dictionary<Type, ScriptInfo>();

        private readonly MethodInfo[] _methods = new MethodInfo[Names.Length];
        internal readonly MethodInfo TriggerEnter;
        internal readonly MethodInfo TriggerExit;
        internal readonly MethodInfo TriggerStay;

        private ScriptInfo(Type type)
        {
            for (int i = 0; i < Names.Length; i++)
            {
                _methods[i] = FindMethod(type, Names[i], Type.EmptyTypes);
            }
            TriggerEnter = FindMethod(type, "OnTriggerEnter", new[] { typeof(Collider) });
            TriggerExit = FindMethod(type, "OnTriggerExit", new[] { typeof(Collider) });
            TriggerStay = FindMethod(type, "OnTriggerStay", new[] { typeof(Collider) });
        }

        internal static ScriptInfo Get(Type type)
        {
            if (!Cache.TryGetValue(type, out ScriptInfo info))
            {
                info = new ScriptInfo(type);
                Cache[type] = info;
            }
            return info;
        }

        internal bool Has(int message) => _methods[message] != null;

        // Searches the script's own classes only, most derived first, private methods included.
        internal static MethodInfo FindMethod(Type type, string name, Type[] parameters)
        {
            const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(name, flags, null, parameters, null);
                if (method != null)
                {
                    return method;
                }
            }
            return null;
        }

        internal object Call(object target, int message) => Invoke(target, _methods[message], null);

        // Exceptions are logged and swallowed, as Unity does for script callbacks.
        internal static object Invoke(object target, MethodInfo method, object[] arguments)
        {
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, arguments, null);
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
                return null;
            }
        }
    }

    internal static class Engine
    {
        private struct PendingDestroy
        {
            public Object Target;
            public float Due;
        }

        internal static readonly List<GameObject> GameObjects = new List<GameObject>();
        internal static readonly List<Component> Components = new List<Component>();
        private static readonly List<PendingDestroy> PendingDestroys = new List<PendingDestroy>();
        private static readonly List<GameObject> Deferred = new List<GameObject>();
        private static int _deferDepth;

        internal static void RegisterGameObject(GameObject go, bool asset)
        {
            go.isAsset = asset;
            go.sceneHandle = SceneManager.ActiveHandle;
            GameObjects.Add(go);
            Transform transform = new Transform();
            go.transformComponent = transform;
            Attach(go, transform);
        }

        internal static void Attach(GameObject go, Component component)
        {
            component.go = go;
            go.components.Add(component);
            Components.Add(component);
            component.OnAttached();
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (!Object.IsAlive(go))
            {
                Debug.LogError("Cannot add a component to a destroyed GameObject.");
                return null;
            }
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError($"AddComponent asking for invalid type '{type}'.");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.transformComponent is RectTransform))
                {
                    ReplaceTransform(go);
                }
                return go.transformComponent;
            }
            Component component = (Component)Activator.CreateInstance(type, true);
            Attach(go, component);
            RefreshComponent(component);
            return component;
        }

        internal static void ReplaceTransform(GameObject go)
        {
            Transform old = go.transformComponent;
            RectTransform replacement = new RectTransform();
            replacement.go = go;
            replacement.TakeOver(old);
            int index = go.components.IndexOf(old);
            go.components[index] = replacement;
            Components.Add(replacement);
            go.transformComponent = replacement;
            old.isDestroyed = true;
            replacement.OnAttached();
        }

        internal static bool IsActiveInHierarchy(GameObject go)
        {
            for (Transform t = go.transformComponent; t != null; t = t.parentTransform)
            {
                if (!t.go.activeSelfFlag)
                {
                    return false;
                }
            }
            return true;
        }

        // Active in the running world: alive, not a prefab asset, not being destroyed, active in hierarchy.
        internal static bool IsLive(GameObject go)
        {
            return go != null && !go.isDestroyed && !go.isAsset && !go.destroying && IsActiveInHierarchy(go);
        }

        internal static void BeginDeferred() => _deferDepth++;

        // Objects built while deferred get their Awake/OnEnable now, in creation order.
        internal static void EndDeferred()
        {
            _deferDepth--;
            if (_deferDepth > 0)
            {
                return;
            }
            List<GameObject> pending = Deferred.Distinct().ToList();
            Deferred.Clear();
            foreach (GameObject go in pending)
            {
                if (!go.isDestroyed)
                {
                    RefreshTree(go);
                }
            }
        }

        internal static void RefreshActivation(GameObject go)
        {
            if (_deferDepth > 0)
            {
                Deferred.Add(go);
                return;
            }
            RefreshTree(go);
        }

        private static void RefreshTree(GameObject go)
        {
            foreach (Component component in go.components.ToArray())
            {
                RefreshComponentNow(component);
            }
            foreach (Transform child in go.transformComponent.children.ToArray())
            {
                if (!child.go.isDestroyed)
                {
                    RefreshTree(child.go);
                }
            }
        }

        internal static void RefreshComponent(Component component)
        {
            if (_deferDepth > 0)
            {
                Deferred.Add(component.go);
                return;
            }
            RefreshComponentNow(component);
        }

        private static void RefreshComponentNow(Component component)
        {
            if (component.isDestroyed)
            {
                return;
            }
            GameObject go = component.go;
            bool live = IsLive(go);
            if (live && !component.awoken)
            {
                component.awoken = true;
                Call(component, ScriptInfo.Awake);
                live = IsLive(go) && !component.isDestroyed;
            }
            bool wantEnabled = live && component.IsEnabledFlag;
            if (wantEnabled && !component.enabledNotified)
            {
                component.enabledNotified = true;
                Call(component, ScriptInfo.OnEnable);
            }
            else if (!wantEnabled && component.enabledNotified)
            {
                component.enabledNotified = false;
                Call(component, ScriptInfo.OnDisable);
            }
            if (!live && component is MonoBehaviour behaviour)
            {
                Coroutines.StopAll(behaviour);
            }
        }

        internal static void Call(Component component, int message)
        {
            try
            {
                switch (message)
                {
                    case ScriptInfo.Awake: component.EngineAwake(); break;
                    case ScriptInfo.OnEnable: component.EngineEnable(); break;
                    case ScriptInfo.Start: component.EngineStart(); break;
                    case ScriptInfo.OnDisable: component.EngineDisable(); break;
                    case ScriptInfo.OnDestroy: component.EngineDestroy(); break;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
            if (component is MonoBehaviour behaviour)
            {
                object result = ScriptInfo.Get(component.GetType()).Call(component, message);
                if (message == ScriptInfo.Start && result is System.Collections.IEnumerator routine)
                {
                    behaviour.StartCoroutine(routine);
                }
            }
        }

        internal static IEnumerable<GameObject> DepthFirst(GameObject root)
        {
            yield return root;
            foreach (Transform child in root.transformComponent.children.ToArray())
            {
                foreach (GameObject go in DepthFirst(child.go))
                {
                    yield return go;
                }
            }
        }

        internal static IEnumerable<GameObject> LiveSceneObjects()
        {
            foreach (GameObject go in GameObjects.ToArray())
            {
                if (!go.isDestroyed && !go.isAsset)
                {
                    yield return go;
                }
            }
        }

        internal static List<GameObject> SceneRoots()
        {
            return LiveSceneObjects().Where(go => go.transformComponent.parentTransform == null).ToList();
        }

        internal static void Destroy(Object obj, float delay)
        {
            if ((object)obj == null)
            {
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError($"Can't destroy Transform component of '{obj.name}'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                return;
            }
            PendingDestroys.Add(new PendingDestroy { Target = obj, Due = Time.time + delay });
        }

        internal static void DestroyImmediate(Object obj)
        {
            if (!Object.IsAlive(obj))
            {
                return;
            }
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform _:
                    Debug.LogError($"Can't destroy Transform component of '{obj.name}'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                    break;
                case Component component:
                    DestroyComponent(component);
                    break;
                case ScriptableObject scriptable:
                    ScriptInfo.Get(scriptable.GetType()).Call(scriptable, ScriptInfo.OnDisable);
                    ScriptInfo.Get(scriptable.GetType()).Call(scriptable, ScriptInfo.OnDestroy);
                    scriptable.isDestroyed = true;
                    break;
                default:
                    obj.isDestroyed = true;
                    break;
            }
        }

        private static void DestroyGameObject(GameObject root)
        {
            List<GameObject> subtree = DepthFirst(root).ToList();
            foreach (GameObject go in subtree)
            {
                go.destroying = true;
            }
            foreach (GameObject go in subtree)
            {
                foreach (Component component in go.components.ToArray())
                {
                    if (component.enabledNotified)
                    {
                        component.enabledNotified = false;
                        Call(component, ScriptInfo.OnDisable);
                    }
                }
            }
            foreach (GameObject go in subtree)
            {
                foreach (Component component in go.components.ToArray())
                {
                    if (component.awoken)
                    {
                        Call(component, ScriptInfo.OnDestroy);
                    }
                    else
                    {
                        component.EngineDestroy();
                    }
                }
            }
            foreach (GameObject go in subtree)
            {
                foreach (Component component in go.components)
                {
                    if (component is MonoBehaviour behaviour)
                    {
                        Coroutines.StopAll(behaviour);
                    }
                    component.isDestroyed = true;
                }
                go.isDestroyed = true;
            }
            Transform parent = root.transformComponent.parentTransform;
            if (parent != null)
            {
                parent.children.Remove(root.transformComponent);
                root.transformComponent.parentTransform = null;
            }
        }

        private static void DestroyComponent(Component component)
        {
            if (component.enabledNotified)
            {
                component.enabledNotified = false;
                Call(component, ScriptInfo.OnDisable);
            }
            if (component.awoken)
            {
                Call(component, ScriptInfo.OnDestroy);
            }
            else
            {
                component.EngineDestroy();
            }
            if (component is MonoBehaviour behaviour)
            {
                Coroutines.StopAll(behaviour);
            }
            component.isDestroyed = true;
            component.go.components.Remove(component);
        }

        internal static void ProcessPendingDestroys()
        {
            for (int pass = 0; pass < 8 && PendingDestroys.Count > 0; pass++)
            {
                List<PendingDestroy> due = PendingDestroys.Where(p => p.Due <= Time.time).ToList();
                if (due.Count == 0)
                {
                    return;
                }
                PendingDestroys.RemoveAll(p => p.Due <= Time.time);
                foreach (PendingDestroy pending in due)
                {
                    DestroyImmediate(pending.Target);
                }
            }
        }

        internal static void Compact()
        {
            GameObjects.RemoveAll(go => go.isDestroyed);
            Components.RemoveAll(c => c.isDestroyed);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null)
            {
                return;
            }
            if (go.transformComponent.parentTransform != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            foreach (GameObject member in DepthFirst(go))
            {
                member.dontDestroyOnLoad = true;
                member.sceneHandle = SceneManager.DontDestroyOnLoadHandle;
            }
        }

        internal static Object FindObjectOfType(Type type, bool includeInactive)
        {
            return FindObjectsOfType(type, includeInactive).FirstOrDefault();
        }

        internal static IEnumerable<Object> FindObjectsOfType(Type type, bool includeInactive)
        {
            if (type == typeof(GameObject))
            {
                foreach (GameObject go in LiveSceneObjects())
                {
                    if (includeInactive || go.activeInHierarchy)
                    {
                        yield return go;
                    }
                }
                yield break;
            }
            foreach (Component component in Components.ToArray())
            {
                if (!component.isDestroyed && !component.go.isAsset && type.IsInstanceOfType(component) && (includeInactive || component.go.activeInHierarchy))
                {
                    yield return component;
                }
            }
        }

        // "a/b" matches an object b whose parent is named a; a leading '/' anchors the path at a root.
        internal static GameObject FindGameObject(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            bool anchored = path.StartsWith("/");
            string[] parts = path.Trim('/').Split('/');
            foreach (GameObject go in LiveSceneObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1])
                {
                    continue;
                }
                Transform t = go.transformComponent;
                bool matches = true;
                for (int i = parts.Length - 2; i >= 0 && matches; i--)
                {
                    t = t.parentTransform;
                    matches = t != null && t.go.name == parts[i];
                }
                if (matches && (!anchored || t.parentTransform == null))
                {
                    return go;
                }
            }
            return null;
        }

        private static List<MonoBehaviour> RunningScripts(int message)
        {
            List<MonoBehaviour> result = new List<MonoBehaviour>();
            foreach (Component component in Components.ToArray())
            {
                if (component is MonoBehaviour behaviour && component.enabledNotified && !component.isDestroyed && ScriptInfo.Get(component.GetType()).Has(message))
                {
                    result.Add(behaviour);
                }
            }
            return result;
        }

        internal static void RunFrame(float deltaTime)
        {
            Time.Advance(deltaTime);
            Input.BeginFrame();
            foreach (Component component in Components.ToArray())
            {
                if (component is MonoBehaviour && component.enabledNotified && !component.started && !component.isDestroyed)
                {
                    component.started = true;
                    Call(component, ScriptInfo.Start);
                }
            }
            Physics.Integrate(Time.deltaTime);
            foreach (MonoBehaviour behaviour in RunningScripts(ScriptInfo.Update))
            {
                if (behaviour.enabledNotified)
                {
                    ScriptInfo.Get(behaviour.GetType()).Call(behaviour, ScriptInfo.Update);
                }
            }
            Coroutines.Tick();
            foreach (MonoBehaviour behaviour in RunningScripts(ScriptInfo.LateUpdate))
            {
                if (behaviour.enabledNotified)
                {
                    ScriptInfo.Get(behaviour.GetType()).Call(behaviour, ScriptInfo.LateUpdate);
                }
            }
            // Trigger messages are worked out here, after LateUpdate, while Unity runs
            // OnTriggerEnter, OnTriggerStay and OnTriggerExit in its physics step, ahead of
            // Update.
            Physics.UpdateTriggers();
            LeanTween.Advance();
            ProcessPendingDestroys();
            SceneManager.ProcessPendingLoad();
            Compact();
        }

        internal static void Reset()
        {
            foreach (GameObject root in SceneRoots())
            {
                DestroyImmediate(root);
            }
            Compact();
            PendingDestroys.Clear();
            Deferred.Clear();
            _deferDepth = 0;
            Coroutines.Clear();
            LeanTween.Clear();
            Physics.Clear();
            Camera.ClearAll();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            EventSystem.ResetCurrent();
            SceneManager.Reset();
        }
    }
}
