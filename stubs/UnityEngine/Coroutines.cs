// Part of the engine stand-in: coroutines and the instructions they yield, resumed by the player loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal object waitingFor;
        internal int yieldFrame;
        internal float resumeTime;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static void Clear() { running.Clear(); }

        /// <summary>
        /// Start runs the routine's first step at once, without checking whether the owner's object
        /// is active. Unity instead logs an error and starts nothing on an inactive object. Here
        /// such a routine is stopped only by the next Process pass, after that first step has run.
        /// </summary>
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            running.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            if (c == null) return;
            c.done = true;
            running.Remove(c);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var c in running.ToArray())
                if (ReferenceEquals(c.owner, owner)) Stop(c);
        }

        static void Step(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more || c.done)
            {
                Stop(c);
                return;
            }
            var current = c.routine.Current;
            c.yieldFrame = Time.frameCount;
            c.waitingFor = current;
            var seconds = current as WaitForSeconds;
            if (seconds != null) c.resumeTime = Time.time + seconds.seconds;
            var nested = current as IEnumerator;
            if (nested != null && !(current is CustomYieldInstruction)) c.waitingFor = Start(c.owner, nested);
        }

        static bool Ready(Coroutine c)
        {
            var w = c.waitingFor;
            if (w is WaitForSeconds) return Time.time >= c.resumeTime;
            var custom = w as CustomYieldInstruction;
            if (custom != null) return !custom.keepWaiting;
            var other = w as Coroutine;
            if (other != null) return other.done;
            var operation = w as AsyncOperation;
            if (operation != null) return operation.isDone;
            return true;
        }

        /// <summary>Resumes the coroutines whose wait is over: after Update, or at the end of the frame.</summary>
        internal static void Process(bool endOfFrame)
        {
            foreach (var c in running.ToArray())
            {
                if (c.done) continue;
                if (c.owner == null || !c.owner.gameObject.activeInHierarchy)
                {
                    Stop(c);
                    continue;
                }
                if ((c.waitingFor is WaitForEndOfFrame) != endOfFrame) continue;
                if (!endOfFrame && c.yieldFrame >= Time.frameCount) continue;
                if (Ready(c)) Step(c);
            }
        }
    }
}
