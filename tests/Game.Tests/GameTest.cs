using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Each test starts from a reset engine and servers with its own data folder and the program's scenes.</summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        protected readonly List<string> Log = new List<string>();

        protected GameTest()
        {
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
            Host.Scenes.Tester = false;
            PlayFab.PlayFabServer.Reset();
            Facebook.Unity.FacebookTestHooks.Reset();
            VoxelBusters.NativePlugins.GameServicesTestHooks.Reset();
            VoxelBusters.NativePlugins.NotificationTestHooks.Reset();
            UnityEngine.Purchasing.BillingTestHooks.Reset();
            Restart(false);
        }

        /// <summary>A new run of the program on the same data folder; the boot scene is loaded when asked.</summary>
        protected void Restart(bool boot = true)
        {
            EngineLoop.Reset();
            StaticState.Restore();
            Host.Scenes.Register();
            Application.logMessageReceived += (message, stack, type) => { lock (Log) Log.Add(message); };
            if (boot) Boot();
        }

        protected static void Boot()
        {
            SceneManager.LoadScene("boot");
            EngineLoop.Frame();
        }

        /// <summary>Starts the program and goes on to a scene through the level loader.</summary>
        protected static void GoTo(string scene)
        {
            Boot();
            EngineLoop.Run(3);
            Levels.LevelLoader.Instance.loadLevel(scene);
            EngineLoop.Run(3);
        }

        /// <summary>Starts the program as a player who has done the tutorial and goes on to a game.</summary>
        protected static void PlayPastTutorial()
        {
            Boot();
            EngineLoop.Run(3);
            Beldera.Persist.PersistData.Instance.Set(TutorialManager.tutorialDoneKey, 1);
            Levels.LevelLoader.Instance.loadLevel("game");
            EngineLoop.Run(3);
        }

        /// <summary>The finger goes down at the centre of the screen, through the points (from the centre), and up.</summary>
        protected static void Draw(params float[] points)
        {
            var centre = new Vector2(540f, 960f);
            Input.PointerDown(centre);
            EngineLoop.Frame();
            for (int i = 0; i < points.Length; i += 2)
            {
                Input.PointerMove(centre + new Vector2(points[i], points[i + 1]));
                EngineLoop.Run(0.05f);
            }
            Input.PointerUp();
            EngineLoop.Frame();
        }

        /// <summary>The player leaves the game: it pauses, finishes its saves and the device writes the preferences.</summary>
        protected static void EndRun()
        {
            EngineLoop.Pause(true);
            var end = DateTime.Now.AddSeconds(0.5);
            while (DateTime.Now < end)
            {
                EngineLoop.Frame();
                System.Threading.Thread.Sleep(5);
            }
            PlayerPrefs.Save();
        }

        protected static void Press(KeyCode key)
        {
            Input.PressKey(key);
            EngineLoop.Frame();
        }

        protected static string ActiveScene { get { return SceneManager.GetActiveScene().name; } }

        public void Dispose()
        {
            EngineLoop.Reset();
            if (Directory.Exists(DataDir)) Directory.Delete(DataDir, true);
        }
    }
}
