// Stand-in for the Unity engine: coroutines, yield instructions and Invoke timers.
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

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal int yieldFrame;
        internal float resumeAt;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    internal static class Coroutines
    {
        private sealed class Timer
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
        }

        private static readonly List<Coroutine> running = new List<Coroutine>();
        private static readonly List<Timer> timers = new List<Timer>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(owner, routine);
            running.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator runs nested in place.
        private static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.done = true;
                    return;
                }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.waitingOn = top.Current;
                c.yieldFrame = Time.frameCount;
                if (top.Current is WaitForSeconds wait) c.resumeAt = Time.time + wait.seconds;
                return;
            }
        }

        internal static void Stop(Coroutine c)
        {
            if (c != null) c.done = true;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var c in running)
            {
                if (ReferenceEquals(c.owner, owner)) c.done = true;
            }
        }

        // After Update each frame: coroutines waiting on null, WaitForSeconds or another coroutine; then Invoke timers.
        internal static void ResumeAfterUpdate()
        {
            running.RemoveAll(c => c.done);
            foreach (var c in running.ToArray())
            {
                if (c.done) continue;
                bool ready;
                switch (c.waitingOn)
                {
                    case WaitForEndOfFrame _:
                    case WaitForFixedUpdate _:
                        ready = false;
                        break;
                    case WaitForSeconds _:
                        ready = c.yieldFrame < Time.frameCount && Time.time >= c.resumeAt;
                        break;
                    case Coroutine other:
                        ready = other.done;
                        break;
                    default:
                        ready = c.yieldFrame < Time.frameCount;
                        break;
                }
                if (ready) Advance(c);
            }

            foreach (var timer in timers.ToArray())
            {
                if (timer.owner.destroyed) timers.Remove(timer);
                else if (Time.time >= timer.due && timers.Remove(timer) && !Messages.Send(timer.owner, timer.method))
                {
                    Debug.LogError("Trying to Invoke method: " + timer.owner.GetType().Name + "." + timer.method + " couldn't be called.");
                }
            }
        }

        internal static void Resume<T>() where T : YieldInstruction
        {
            foreach (var c in running.ToArray())
            {
                if (!c.done && c.waitingOn is T) Advance(c);
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay)
        {
            timers.Add(new Timer { owner = owner, method = method, due = Time.time + delay });
        }

        internal static void Clear()
        {
            running.Clear();
            timers.Clear();
        }
    }
}
