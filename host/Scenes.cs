// The scenes of the game: each builder makes the GameObjects and components that the scene holds and sets
// the values that the scene file carries. Registered with the engine stand-in's SceneManager.
using Beldera.Persist;
using Levels;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public static class Scenes
    {
        public static void Register()
        {
            SceneManager.RegisterBuilder("boot", Boot);
            SceneManager.RegisterBuilder("menu", Menu);
            SceneManager.RegisterBuilder("game", Game);
        }

        static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        public static void Boot()
        {
            var persist = new GameObject("PersistData");
            var local = persist.AddComponent<Beldera.Persist.DataStoreConnector>();
            persist.AddComponent<PersistData>().connectors = new Connector[] { local };

            var loaderObject = new GameObject("LevelLoader");
            var loader = loaderObject.AddComponent<LevelLoader>();
            loader.black = Child(loaderObject, "Black").AddComponent<Image>();
            loader.black.color = Color.black;
            var progress = Child(loaderObject, "Progress");
            loader.fillProgress = progress.AddComponent<Image>();
            loader.loading = progress.AddComponent<Animation>();

            new GameObject("Test").AddComponent<Test>();

            var initializer = new GameObject("GameInitializer").AddComponent<GameInitializer>();
            initializer.firstLoadScene = "game";
            initializer.normalScene = "menu";
        }

        public static void Menu()
        {
            new GameObject("LevelMessages").AddComponent<LevelMessageProccessor>().proccesses = new[]
            {
                new MessageProccess { message = "BONUS_UPDATE" }
            };
        }

        public static void Game()
        {
            new GameObject("LevelMessages").AddComponent<LevelMessageProccessor>().proccesses = new MessageProccess[0];
        }
    }
}
