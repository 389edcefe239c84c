// Stand-in for the Unity engine: Object.Instantiate as a deep copy of a hierarchy, with the fields Unity would serialize.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal sealed class Cloner
    {
        private static readonly Dictionary<Type, FieldInfo[]> FieldCache = new Dictionary<Type, FieldInfo[]>();
        private readonly Dictionary<Object, Object> _map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
        private readonly List<KeyValuePair<Component, Component>> _pairs = new List<KeyValuePair<Component, Component>>();

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (!Object.IsAlive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceObject = original as GameObject ?? (original as Component)?.gameObject;
            Cloner cloner = new Cloner();
            if (sourceObject == null)
            {
                return cloner.CloneAsset(original);
            }
            Engine.BeginDeferred();
            try
            {
                GameObject copy = cloner.CreateTree(sourceObject, parent);
                cloner.CopyState();
                Place(copy.transformComponent, sourceObject.transformComponent, parent, worldSpace, position, rotation);
                copy.name = sourceObject.name + "(Clone)";
                Engine.RefreshActivation(copy);
                return cloner._map[original];
            }
            finally
            {
                Engine.EndDeferred();
            }
        }

        internal Object Remap(Object value)
        {
            if ((object)value != null && _map.TryGetValue(value, out Object mapped))
            {
                return mapped;
            }
            return value;
        }

        private static void Place(Transform copy, Transform source, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (position.HasValue)
            {
                copy.rotation = rotation ?? Quaternion.identity;
                copy.position = position.Value;
            }
            else if (parent == null || worldSpace)
            {
                copy.rotation = source.rotation;
                copy.position = source.position;
                if (parent != null)
                {
                    copy.localScale = Transform.DivideScale(source.lossyScale, parent.lossyScale);
                }
            }
        }

        private GameObject CreateTree(GameObject source, Transform parent)
        {
            GameObject copy = new GameObject(source.name, parent != null && parent.go.isAsset);
            _map[source] = copy;
            copy.activeSelfFlag = source.activeSelfFlag;
            copy.tag = source.tag;
            copy.layer = source.layer;
            if (parent != null)
            {
                copy.dontDestroyOnLoad = parent.go.dontDestroyOnLoad;
                copy.sceneHandle = parent.go.sceneHandle;
            }
            if (source.transformComponent is RectTransform)
            {
                Engine.ReplaceTransform(copy);
            }
            Transform copyTransform = copy.transformComponent;
            copyTransform.parentTransform = parent;
            parent?.children.Add(copyTransform);
            _map[source.transformComponent] = copyTransform;
            _pairs.Add(new KeyValuePair<Component, Component>(source.transformComponent, copyTransform));
            foreach (Component component in source.components)
            {
                if (component is Transform || component.isDestroyed)
                {
                    continue;
                }
                Component clone = (Component)Activator.CreateInstance(component.GetType(), true);
                Engine.Attach(copy, clone);
                _map[component] = clone;
                _pairs.Add(new KeyValuePair<Component, Component>(component, clone));
            }
            foreach (Transform child in source.transformComponent.children)
            {
                if (!child.go.isDestroyed)
                {
                    CreateTree(child.go, copyTransform);
                }
            }
            return copy;
        }

        private void CopyState()
        {
            foreach (KeyValuePair<Component, Component> pair in _pairs)
            {
                pair.Value.CopyEngineState(pair.Key, this);
                CopyFields(pair.Key, pair.Value, 0);
            }
        }

        private Object CloneAsset(Object original)
        {
            Object copy;
            if (original is ScriptableObject)
            {
                copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, 0);
                copy.name = original.name + "(Clone)";
                ScriptInfo.Get(copy.GetType()).Call(copy, ScriptInfo.Awake);
                ScriptInfo.Get(copy.GetType()).Call(copy, ScriptInfo.OnEnable);
            }
            else
            {
                copy = original.CloneShallow();
                copy.name = original.name + "(Clone)";
            }
            return copy;
        }

        private void CopyFields(object source, object target, int depth)
        {
            foreach (FieldInfo field in SerializedFields(source.GetType()))
            {
                field.SetValue(target, CopyValue(field.GetValue(source), depth));
            }
        }

        // Public or [SerializeField], instance, not [NonSerialized], not readonly/const, not delegates,
        // dictionaries or sets. The stand-in's own classes copy their state in CopyEngineState instead,
        // except [Serializable] plain classes such as Gradient.
        private static FieldInfo[] SerializedFields(Type type)
        {
            if (FieldCache.TryGetValue(type, out FieldInfo[] cached))
            {
                return cached;
            }
            bool plainClass = !typeof(Object).IsAssignableFrom(type);
            List<FieldInfo> fields = new List<FieldInfo>();
            const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = type; t != null && t != typeof(object) && (plainClass || t.Assembly != typeof(Object).Assembly); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(flags))
                {
                    if (field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false))
                    {
                        continue;
                    }
                    if (!IsSerializableType(field.FieldType))
                    {
                        continue;
                    }
                    fields.Add(field);
                }
            }
            cached = fields.ToArray();
            FieldCache[type] = cached;
            return cached;
        }

        private static bool IsSerializableType(Type type)
        {
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsPointer)
            {
                return false;
            }
            foreach (Type implemented in type.GetInterfaces())
            {
                if (implemented.IsGenericType)
                {
                    Type definition = implemented.GetGenericTypeDefinition();
                    if (definition == typeof(IDictionary<,>) || definition == typeof(ISet<>) || definition == typeof(IReadOnlyDictionary<,>))
                    {
                        return false;
                    }
                }
            }
            return !typeof(IDictionary).IsAssignableFrom(type);
        }

        private object CopyValue(object value, int depth)
        {
            switch (value)
            {
                // A null field stays null in the clone here, whereas Unity's serializer gives the
                // clone an empty string, an empty array or List, or a new instance of a
                // [Serializable] class in its place.
                case null:
                    return null;
                case Object unityObject:
                    return Remap(unityObject);
                case string _:
                    return value;
                case UnityEventBase unityEvent:
                    return unityEvent.CloneForInstantiate(this);
                case Array array when array.Rank == 1:
                {
                    Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        copy.SetValue(CopyValue(array.GetValue(i), depth + 1), i);
                    }
                    return copy;
                }
            }
            Type type = value.GetType();
            if (type.IsValueType)
            {
                return value;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList source = (IList)value;
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in source)
                {
                    copy.Add(CopyValue(item, depth + 1));
                }
                return copy;
            }

            // Unity copies [Serializable] classes by value, to a depth of 10.
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly && depth < 10)
            {
                object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true)
                    : RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, copy, depth + 1);
                return copy;
            }
            // The clone shares the same instance for a reference value that reaches this line.
            // Unity does not serialize a class that lacks [Serializable], so its clone keeps
            // whatever its own constructor assigned to that field.
            return value;
        }
    }
}
