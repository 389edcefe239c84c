// Stand-in for the Unity engine: UnityEvent and UnityAction.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    // Persistent listeners stand for the ones set up in the inspector: Instantiate copies them, and a
    // listener whose target is a component or GameObject inside the copied hierarchy is rebound to the
    // copy. Listeners added with AddListener are runtime ones: not copied, as in Unity.
    [Serializable]
    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase CloneForInstantiate(Cloner cloner);

        public abstract void RemoveAllListeners();

        public abstract int GetPersistentEventCount();

        internal static T Rebind<T>(T call, Cloner cloner) where T : Delegate
        {
            if (call.Target is Object target)
            {
                Object mapped = cloner.Remap(target);
                if (!ReferenceEquals(mapped, target))
                {
                    return (T)Delegate.CreateDelegate(typeof(T), mapped, call.Method);
                }
            }
            return call;
        }

        internal static IEnumerable<T> Split<T>(T call) where T : Delegate => call.GetInvocationList().Cast<T>();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> _persistent = new List<UnityAction>();
        private readonly List<UnityAction> _runtime = new List<UnityAction>();

        public void AddListener(UnityAction call) => _runtime.Add(call);
        /// <summary>
        /// List.Remove drops only the first entry equal to call, while Unity removes every runtime
        /// listener with the same target and method.
        /// </summary>
        public void RemoveListener(UnityAction call) => _runtime.Remove(call);
        public override void RemoveAllListeners() => _runtime.Clear();
        public override int GetPersistentEventCount() => _persistent.Count;

        // Host API: an inspector-style listener (see UnityEventBase).
        public void AddPersistentListener(UnityAction call) => _persistent.AddRange(Split(call));

        /// <summary>
        /// Every persistent listener runs here, since the stub has no call state; Unity skips
        /// persistent listeners whose call state is Off.
        /// </summary>
        public void Invoke()
        {
            foreach (UnityAction call in _persistent.Concat(_runtime).ToArray())
            {
                call();
            }
        }

        internal override UnityEventBase CloneForInstantiate(Cloner cloner)
        {
            UnityEvent copy = (UnityEvent)Activator.CreateInstance(GetType(), true);
            copy._persistent.AddRange(_persistent.Select(call => Rebind(call, cloner)));
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> _persistent = new List<UnityAction<T0>>();
        private readonly List<UnityAction<T0>> _runtime = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => _runtime.Add(call);
        public void RemoveListener(UnityAction<T0> call) => _runtime.Remove(call);
        public override void RemoveAllListeners() => _runtime.Clear();
        public override int GetPersistentEventCount() => _persistent.Count;

        // Host API: an inspector-style listener (see UnityEventBase).
        public void AddPersistentListener(UnityAction<T0> call) => _persistent.AddRange(Split(call));

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in _persistent.Concat(_runtime).ToArray())
            {
                call(arg0);
            }
        }

        internal override UnityEventBase CloneForInstantiate(Cloner cloner)
        {
            UnityEvent<T0> copy = (UnityEvent<T0>)Activator.CreateInstance(GetType(), true);
            copy._persistent.AddRange(_persistent.Select(call => Rebind(call, cloner)));
            return copy;
        }
    }
}
