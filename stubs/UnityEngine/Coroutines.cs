// Stand-in for the Unity engine: coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal float resumeAt;
        internal int lastStepFrame = -1;
        internal bool finished;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }
    }

    internal static class Coroutines
    {
        private static readonly List<Coroutine> Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!Object.IsAlive(owner) || !Engine.IsLive(owner.gameObject))
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner?.name}' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(owner, routine);
            Running.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        // Runs the routine up to its next yield and records what it waits for.
        private static void Advance(Coroutine coroutine)
        {
            coroutine.lastStepFrame = Time.frameCount;
            coroutine.waitingFor = null;
            while (!coroutine.finished)
            {
                IEnumerator top = coroutine.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                    Finish(coroutine);
                    return;
                }
                if (coroutine.finished)
                {
                    return;
                }
                if (!moved)
                {
                    coroutine.stack.Pop();
                    if (coroutine.stack.Count == 0)
                    {
                        Finish(coroutine);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    coroutine.stack.Push(nested);
                    continue;
                }
                coroutine.waitingFor = current;
                if (current is WaitForSeconds wait)
                {
                    coroutine.resumeAt = Time.time + wait.seconds;
                }
                return;
            }
        }

        private static void Finish(Coroutine coroutine)
        {
            coroutine.finished = true;
            Running.Remove(coroutine);
        }

        // Anything else yielded, null included, resumes on the next frame.
        private static bool Ready(Coroutine coroutine)
        {
            switch (coroutine.waitingFor)
            {
                case WaitForSeconds _:
                    return Time.time >= coroutine.resumeAt;
                case Coroutine other:
                    return other.finished;
                // Any other yielded value resumes on the next frame. This includes instructions
                // that Unity schedules at a particular point in the frame or after an operation
                // completes.
                default:
                    return true;
            }
        }

        internal static void Tick()
        {
            foreach (Coroutine coroutine in Running.ToArray())
            {
                if (coroutine.finished)
                {
                    continue;
                }
                if (!Object.IsAlive(coroutine.owner) || !Engine.IsLive(coroutine.owner.gameObject))
                {
                    Finish(coroutine);
                    continue;
                }
                if (coroutine.lastStepFrame != Time.frameCount && Ready(coroutine))
                {
                    Advance(coroutine);
                }
            }
        }

        internal static void Stop(MonoBehaviour owner, Coroutine coroutine)
        {
            if (coroutine != null && coroutine.owner == owner)
            {
                Finish(coroutine);
            }
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine coroutine in Running.ToArray())
            {
                if (ReferenceEquals(coroutine.owner, owner) && ReferenceEquals(coroutine.routine, routine))
                {
                    Finish(coroutine);
                }
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in Running.ToArray())
            {
                if (ReferenceEquals(coroutine.owner, owner))
                {
                    Finish(coroutine);
                }
            }
        }

        internal static void Clear() => Running.Clear();
    }
}
