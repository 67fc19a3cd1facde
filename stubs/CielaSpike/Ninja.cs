// Replacement for the Thread Ninja coroutine library: StartCoroutineAsync runs a coroutine on a worker
// thread until it yields Ninja.JumpToUnity, then goes on in the main thread's player loop until it
// yields Ninja.JumpBack.
using System;
using System.Collections;
using UnityEngine;

namespace CielaSpike
{
    public static class Ninja
    {
        public static readonly object JumpToUnity = new object();
        public static readonly object JumpBack = new object();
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
            while (true)
            {
                if (background)
                {
                    if (worker == null)
                    {
                        worker = System.Threading.Tasks.Task.Run((Action)RunInBackground);
                        // A short job ends within the frame, as it would on the device; a long one goes on over frames.
                        worker.Wait(TimeSpan.FromMilliseconds(250));
                    }
                    if (!worker.IsCompleted) return true;
                    worker = null;
                    background = false;
                    if (finished) return false;
                }
                if (!routine.MoveNext()) return false;
                if (routine.Current == Ninja.JumpBack)
                {
                    background = true;
                    continue;
                }
                current = routine.Current;
                return true;
            }
        }

        void RunInBackground()
        {
            try
            {
                while (routine.MoveNext())
                    if (routine.Current == Ninja.JumpToUnity) return;
            }
            catch (Exception e) when (!(e is System.Threading.ThreadAbortException))
            {
                // A worker still running when the program ends is aborted; that is no error of the job.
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
            Task task;
            return StartCoroutineAsync(behaviour, routine, out task);
        }

        public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine, out Task task)
        {
            task = new Task(routine);
            return behaviour.StartCoroutine(task);
        }
    }
}
