// Stand-in for the Unity engine's MonoBehaviour: script messages, coroutines and Invoke,
// run by the stand-in's player loop (EngineLoop).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool enableCalled;
        internal readonly List<Invocation> invocations = new List<Invocation>();

        internal class Invocation
        {
            public string method;
            public float time;
            public float repeatRate;
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine((IEnumerator)Messages.Send(this, methodName));
        }

        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0f); }

        /// <summary>
        /// Any repeat rate is stored here; Unity throws for a nonzero repeat rate at or below
        /// 0.00001.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            invocations.Add(new Invocation { method = methodName, time = Time.time + time, repeatRate = repeatRate });
        }

        public void CancelInvoke() { invocations.Clear(); }

        public void CancelInvoke(string methodName) { invocations.RemoveAll(i => i.method == methodName); }

        public static void print(object message) { Debug.Log(message); }
    }
}
