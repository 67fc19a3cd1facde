/*
 * Tests the start-up path. They check which scene the boot scene leads to on a first and on a
 * later start, and how the level loader fades and switches scenes while only one loader and one
 * persistent store exist. They also check how queued level messages reach their scene. Each test
 * drives boot, restart and frames through the test host and reads the active scene's name.
 */
using System.Linq;
using Beldera.Persist;
using Levels;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BootTests : GameTest
    {
        [Fact]
        public void FirstStartLoadsGameThenNormalStartLoadsMenu()
        {
            // On a first start the boot scene hands over to the game scene within 3 s and stores
            // firststart as 1 in the prefs.
            Boot();
            Assert.Equal("boot", ActiveScene);
            EngineLoop.Run(3);
            Assert.Equal("game", ActiveScene);
            Assert.Equal(1, PlayerPrefs.GetInt("firststart"));

            // With the tutorial marked done and the run ended, the restarted program is expected
            // to take the normal path to the menu.
            PersistData.Instance.Set("tutorialDoneKey", 1);
            EndRun();
            Restart(false);
            bool normal = false, first = false;
            // Runs on every scene load but only subscribes where a GameInitializer exists, so it
            // catches the initializer that the next boot creates.
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) =>
            {
                var init = Object.FindObjectOfType<GameInitializer>();
                if (init == null) return;
                init.normalStart.AddListener(() => normal = true);
                init.firstStart.AddListener(() => first = true);
            };
            Boot();
            EngineLoop.Run(3);
            Assert.True(normal);
            Assert.False(first);
            Assert.Equal("menu", ActiveScene);
        }

        [Fact]
        public void LoadLevelFadesToBlackBeforeSwitchingAndKeepsOneLoaderAndStore()
        {
            Boot();
            EngineLoop.Run(3);
            var loader = LevelLoader.Instance;
            var persist = PersistData.Instance;
            persist.Set("marker", 7);

            // Two load requests in a row: the first one wins, so the switch goes to menu and not
            // to boot.
            loader.loadLevel("menu");
            loader.loadLevel("boot");
            float alphaAtSwitch = -1;
            // Reads the black overlay's alpha on each frame while the old scene is still active.
            // The last value read is the alpha just before the switch, which must be at least 1.3.
            while (ActiveScene == "game")
            {
                alphaAtSwitch = loader.black.color.a;
                EngineLoop.Frame();
            }
            Assert.Equal("menu", ActiveScene);
            Assert.True(alphaAtSwitch >= 1.3f);
            // By the time of the switch the store has been written to prefs, and the marker
            // appears in its JSON.
            Assert.Contains("\"marker\":7", PlayerPrefs.GetString(Beldera.Persist.DataStoreConnector.key));

            EngineLoop.Run(3);
            Assert.False(loader.black.gameObject.activeSelf);
            Assert.Equal("menu", ActiveScene);
            // Objects kept across loads must not be duplicated by the scene that was loaded, and
            // the singleton accessor returns the same loader.
            Assert.Single(Object.FindObjectsOfType<LevelLoader>());
            Assert.Single(Object.FindObjectsOfType<PersistData>());
            Assert.Same(loader, UnityEngine.Singleton<LevelLoader, UnityEngine.DontDestroyOnLoad>.Instance);
        }

        [Fact]
        public void MessagesReachTheirSceneOnceAndHigherPriorityWinsInAGroup()
        {
            int received = 0, parameter = 0;
            // The builder for menu wires the first message processor's onReceived when the scene
            // is built, before any message could arrive.
            UnityEngine.SceneManagement.SceneManager.RegisterBuilder("menu", () =>
            {
                Host.Scenes.Menu();
                Object.FindObjectOfType<LevelMessageProccessor>().proccesses[0].onReceived
                    .AddListener(value => { received++; parameter = value; });
            });
            Boot();
            EngineLoop.Run(3);
            var loader = LevelLoader.Instance;
            // Three messages for menu, all in the "hint" group, with 1, 2 and 3 before the group
            // and 2, 4 and 1 after it. Only one is expected to arrive, carrying 2: the second
            // message has the highest of 2, 4 and 1.
            loader.AddMessage("menu", "BONUS_UPDATE", 1, "hint", 2);
            loader.AddMessage("menu", "BONUS_UPDATE", 2, "hint", 4);
            loader.AddMessage("menu", "BONUS_UPDATE", 3, "hint", 1);
            // Messages wait until their scene is loaded.
            Assert.Equal(0, received);

            loader.loadLevel("menu");
            EngineLoop.Run(3);
            Assert.Equal(1, received);
            Assert.Equal(2, parameter);

            // Loading the menu once more delivers nothing new, so each message is used only once.
            loader.loadLevel("game");
            EngineLoop.Run(3);
            loader.loadLevel("menu");
            EngineLoop.Run(3);
            Assert.Equal("menu", ActiveScene);
            Assert.Equal(1, received);
        }
    }
}
