// Part of the engine stand-in (not a Unity API): the player loop that the host and the tests drive.
// Each frame: scene loads, Start, FixedUpdate, Update, Invoke, coroutines, the animators, LateUpdate, end of frame,
// then the destruction of objects passed to Destroy.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float Step = 1f / 60f;

        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<ScriptableObject> assets = new List<ScriptableObject>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        internal static int building;
        static float fixedTime;

        /// <summary>True once Application.Quit was called; the host then ends its run.</summary>
        public static bool QuitRequested { get; internal set; }

        static EngineLoop() { Time.Reset(); }

        /// <summary>Forgets every object, scene, coroutine and stored preference, sets the time to zero, and starts the
        /// ad and billing stand-ins afresh (not initialized, nothing bought).</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.all)
            {
                go.destroyed = true;
                foreach (var c in go.components) c.destroyed = true;
            }
            foreach (var asset in assets) asset.destroyed = true;
            GameObject.all.Clear();
            assets.Clear();
            behaviours.Clear();
            Animator.all.Clear();
            pendingDestroy.Clear();
            Coroutines.Clear();
            SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reload();
            Resources.Clear();
            Advertisements.Advertisement.Reset();
            Purchasing.BillingTestHooks.Reset();
            fixedTime = 0f;
            QuitRequested = false;
        }

        /// <summary>Runs one frame of Step seconds.</summary>
        public static void Frame()
        {
            Time.Advance(Step);
            Input.BeginFrame();
            SceneManager.Process();
            StartPass();
            fixedTime += Time.deltaTime;
            while (fixedTime >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                fixedTime -= Time.fixedDeltaTime;
                SendToRunning("FixedUpdate");
            }
            StartPass();
            SendToRunning("Update");
            RunInvocations();
            Coroutines.Process(false);
            Animator.Animate();
            SendToRunning("LateUpdate");
            Coroutines.Process(true);
            foreach (var pending in pendingDestroy.ToArray())
            {
                if (pending.Value > Time.time) continue;
                pendingDestroy.Remove(pending);
                DestroyNow(pending.Key);
            }
            Input.EndFrame();
        }

        /// <summary>Runs frames for that many seconds, or until the game asks to quit.</summary>
        public static void Run(float seconds)
        {
            int frames = Mathf.CeilToInt(seconds / Step - 0.001f);
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        /// <summary>Tells every script that the application lost or regained focus and was paused or resumed.</summary>
        public static void Pause(bool paused)
        {
            SendToActive("OnApplicationFocus", !paused);
            SendToActive("OnApplicationPause", paused);
            if (paused) PlayerPrefs.Save();
        }

        /// <summary>Ends the run as the engine does: OnApplicationQuit, the quitting event, then every object is destroyed.</summary>
        public static void Quit()
        {
            SendToActive("OnApplicationQuit");
            Application.RaiseQuitting();
            foreach (var go in GameObject.all.Where(g => g.transform.parent == null).ToArray()) DestroyNow(go);
            foreach (var asset in assets.ToArray()) DestroyNow(asset);
            PlayerPrefs.Save();
        }

        static bool Running(MonoBehaviour mb) { return !mb.destroyed && mb.started && mb.isActiveAndEnabled; }

        static void SendToRunning(string message)
        {
            foreach (var mb in behaviours.ToArray())
                if (Running(mb)) Messages.Send(mb, message);
        }

        static void SendToActive(string message, params object[] args)
        {
            foreach (var mb in behaviours.ToArray())
                if (!mb.destroyed && mb.gameObject.activeInHierarchy) Messages.Send(mb, message, args);
        }

        static void StartPass()
        {
            foreach (var mb in behaviours.ToArray())
            {
                if (mb.destroyed || mb.started || !mb.awoken || !mb.isActiveAndEnabled) continue;
                mb.started = true;
                var routine = Messages.Send(mb, "Start") as System.Collections.IEnumerator;
                if (routine != null && !mb.destroyed) mb.StartCoroutine(routine);
            }
        }

        static void RunInvocations()
        {
            foreach (var mb in behaviours.ToArray())
            {
                foreach (var call in mb.invocations.ToArray())
                {
                    if (mb.destroyed || call.time > Time.time) continue;
                    if (call.repeatRate > 0f) call.time += call.repeatRate;
                    else mb.invocations.Remove(call);
                    Messages.Send(mb, call.method);
                }
            }
        }

        internal static void Build(Action builder, SceneData scene)
        {
            building++;
            try
            {
                builder();
            }
            finally
            {
                building--;
            }
            foreach (var go in new Scene(scene).GetRootGameObjects()) Built(go);
        }

        /// <summary>Wakes a hierarchy that was made with the messages held back (a scene or a copy).</summary>
        internal static void Built(GameObject go)
        {
            if (building == 0 && go.activeInHierarchy) Activate(go);
        }

        /// <summary>Makes a prefab: a GameObject in no scene, which gets no messages and is only copied.</summary>
        public static GameObject NewPrefab(string name)
        {
            var go = new GameObject(name);
            go.sceneData = null;
            return go;
        }

        internal static void ComponentAdded(Component component)
        {
            var mb = component as MonoBehaviour;
            if (mb == null) return;
            behaviours.Add(mb);
            if (building == 0 && mb.gameObject.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Messages.Send(mb, "Awake");
            }
            if (!mb.destroyed && mb.enabled && !mb.enableCalled && mb.gameObject.activeInHierarchy)
            {
                mb.enableCalled = true;
                Messages.Send(mb, "OnEnable");
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.enableCalled) return;
            mb.enableCalled = false;
            Messages.Send(mb, "OnDisable");
        }

        internal static void ActivationChanged(GameObject go, bool was)
        {
            if (building > 0 || was == go.activeInHierarchy) return;
            if (was) Deactivate(go);
            else Activate(go);
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            var mb = behaviour as MonoBehaviour;
            if (mb == null || building > 0 || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled) Wake(mb);
            else Disable(mb);
        }

        static void Activate(GameObject go)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (!mb.destroyed) Wake(mb);
            }
            foreach (var child in go.transform.children.ToArray())
                if (go.activeInHierarchy && child.gameObject.activeSelf) Activate(child.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
            {
                Disable(mb);
                Coroutines.StopAll(mb);
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            var go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy) Deactivate(go);
                DestroyTree(go);
                go.transform.Detach();
                return;
            }
            var component = obj as Component;
            if (component != null)
            {
                // Destroying a Transform here destroys its whole GameObject, unlike Unity, which
                // refuses to destroy a Transform component and only logs an error.
                if (component is Transform)
                {
                    DestroyNow(component.gameObject);
                    return;
                }
                DestroyComponent(component);
                component.gameObject.components.Remove(component);
                return;
            }
            var asset = obj as ScriptableObject;
            if (asset != null)
            {
                Messages.Send(asset, "OnDisable");
                Messages.Send(asset, "OnDestroy");
                assets.Remove(asset);
            }
            obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (var component in go.components.ToArray()) DestroyComponent(component);
            go.destroyed = true;
            GameObject.all.Remove(go);
        }

        static void DestroyComponent(Component component)
        {
            var mb = component as MonoBehaviour;
            if (mb != null)
            {
                Disable(mb);
                Coroutines.StopAll(mb);
                mb.invocations.Clear();
                if (mb.awoken) Messages.Send(mb, "OnDestroy");
                behaviours.Remove(mb);
            }
            component.destroyed = true;
        }
    }
}
