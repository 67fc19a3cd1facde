// Replacement for the Thread Ninja coroutine library: StartCoroutineAsync runs a coroutine on a worker
// thread until it yields Ninja.JumpToUnity, then goes on in the main thread's player loop.
using System;
using System.Collections;
using UnityEngine;

namespace CielaSpike
{
    public static class Ninja
    {
        public static readonly object JumpToUnity = new object();
    }

    public class Task : IEnumerator
    {
        readonly IEnumerator routine;
        System.Threading.Tasks.Task worker;
        bool background = true;
        bool finished;
        object current;

        public Task(IEnumerator routine) { this.routine = routine; }

        public object Current { get { return current; } }

        public bool MoveNext()
        {
            current = null;
            if (background)
            {
                if (worker == null) worker = System.Threading.Tasks.Task.Run((Action)RunInBackground);
                // A short job ends within the frame, as it would on the device; a long one goes on over frames.
                if (!worker.Wait(TimeSpan.FromSeconds(1))) return true;
                background = false;
                if (finished) return false;
            }
            if (!routine.MoveNext()) return false;
            current = routine.Current;
            return true;
        }

        void RunInBackground()
        {
            try
            {
                while (routine.MoveNext())
                    if (routine.Current == Ninja.JumpToUnity) return;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finished = true;
        }

        public void Reset() { }
    }

    public static class TaskExtension
    {
        public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine)
        {
            return behaviour.StartCoroutine(new Task(routine));
        }
    }
}
