// Stand-in for the Unity engine's SceneManager. Scene files are engine data, so each scene is made by a
// builder that the host registers under the scene's name (RegisterBuilder); loads run in the player loop.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        class Load
        {
            public string name;
            public LoadSceneMode mode;
            public AsyncOperation operation;
        }

        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<Load> loads = new List<Load>();
        static readonly List<SceneData> loaded = new List<SceneData>();
        static SceneData active;
        internal static SceneData dontDestroyScene;
        internal static SceneData creationScene;

        /// <summary>
        /// Unity also raises sceneUnloaded when a single load removes the previous scenes; this
        /// stub has no such event, so code listening for unloads is never called.
        /// </summary>
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        static SceneManager() { Reset(); }

        /// <summary>Registers the code that makes a scene's objects (the stand-in's scene files).</summary>
        public static void RegisterBuilder(string sceneName, Action builder) { builders[sceneName] = builder; }

        internal static void Reset()
        {
            loads.Clear();
            loaded.Clear();
            active = new SceneData { name = string.Empty };
            loaded.Add(active);
            creationScene = active;
            dontDestroyScene = new SceneData { name = "DontDestroyOnLoad" };
            sceneLoaded = null;
            activeSceneChanged = null;
        }

        public static Scene GetActiveScene() { return new Scene(active); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            var operation = LoadSceneAsync(sceneName, mode);
            if (operation != null) operation.progress = 0.9f;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var load = new Load { name = sceneName, mode = mode, operation = new AsyncOperation() };
            loads.Add(load);
            return load.operation;
        }

        /// <summary>Called once a frame by the player loop: loads advance to 0.9, then activate when allowed.</summary>
        internal static void Process()
        {
            foreach (var load in loads.ToArray())
            {
                var operation = load.operation;
                if (operation.progress < 0.9f)
                {
                    operation.progress = Mathf.Min(0.9f, operation.progress + 0.3f);
                    continue;
                }
                if (!operation.allowSceneActivation) continue;
                loads.Remove(load);
                Activate(load);
                operation.Complete();
            }
        }

        static void Activate(Load load)
        {
            var previous = active;
            if (load.mode == LoadSceneMode.Single)
            {
                foreach (var scene in loaded.ToArray())
                {
                    foreach (var go in new Scene(scene).GetRootGameObjects()) Object.DestroyImmediate(go);
                    loaded.Remove(scene);
                }
            }
            var data = new SceneData { name = load.name };
            loaded.Add(data);
            creationScene = data;
            if (load.mode == LoadSceneMode.Single)
            {
                active = data;
                Time.levelLoadTime = Time.time;
            }
            EngineLoop.Build(builders[load.name], data);
            creationScene = active;
            if (active != previous) activeSceneChanged?.Invoke(new Scene(previous), new Scene(data));
            sceneLoaded?.Invoke(new Scene(data), load.mode);
        }
    }
}
