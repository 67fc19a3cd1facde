/*
 * Tests the data store: typed setters and getters, edit operations on stored counters with update
 * listeners, and DeleteAll. They also cover a listener that removes itself during notification,
 * and a value changed in PlayerPrefs without going through the store.
 */
using SyleMex;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DataStoreTests : GameTest
    {
        [Fact]
        public void TypedValuesListenersAndEditsAreStored()
        {
            Boot();
            var store = DataStore.Instance;
            store.SetInt("level", 4);
            store.SetFloat("volume", 0.5f);
            store.SetString("name", "runner");
            store.SetStringArray("names", new[] { "a", "b" });
            store.SetIntArray("scores", new[] { 1, 2 });
            store.SetFloatArray("speeds", new[] { 1.5f });
            Assert.Equal(4, store.GetInt("level"));
            Assert.Equal(0.5f, store.GetFloat("volume"));
            Assert.Equal("runner", store.GetString("name"));
            Assert.Equal(new[] { "a", "b" }, store.GetStringArray("names"));
            Assert.Equal(new[] { 1, 2 }, store.GetIntArray("scores"));

            int calls = 0;
            // Listens to the gameCount key. Both successful edits happen before any frame runs,
            // yet only a single call is expected after the frames.
            var listener = DataStore.AddListenerUpdated(() => calls++, StoredInt.gameCount.ToString());
            Assert.True(store.EditValues("gameCount", DataStore.Operation.Add, "3"));
            Assert.True(store.EditValues("gameCount", DataStore.Operation.Substract, "1"));
            // An edit on a key the store does not know returns false.
            Assert.False(store.EditValues("unknownKey", DataStore.Operation.Add, "3"));
            EngineLoop.Run(1);
            Assert.Equal(1, calls);
            DataStore.RemoveListenerUpdated(listener);

            // After DeleteAll the getters fall back to 0 and the empty string.
            DataStore.DeleteAll();
            Assert.Equal(0, store.GetInt("level"));
            Assert.Equal(string.Empty, store.GetString("name"));
        }

        [Fact]
        public void AListenerThatRemovesItselfLetsTheOthersRun()
        {
            Boot();
            UpdateAction once = null;
            int calls = 0;
            // The first listener removes itself while it is being notified, and the listener added
            // after it must still run exactly once.
            once = DataStore.AddListenerUpdated(() => DataStore.RemoveListenerUpdated(once), "level");
            DataStore.AddListenerUpdated(() => calls++, "level");
            EngineLoop.Run(1);
            DataStore.Instance.SetInt("level", 4);
            EngineLoop.Run(1);
            Assert.Equal(1, calls);
        }

        [Fact]
        public void AValueChangedBehindTheCheckIsRefused()
        {
            var store = DataStore.Instance;
            store.SetInt("coins", 50);
            store.SetString("title", "hero");
            // Writing PlayerPrefs directly, around the store, makes its check fail. The int then
            // reads 0, the string reads ErrOnLoad, and the log names the key.
            PlayerPrefs.SetInt("coins", 5000);
            PlayerPrefs.SetString("title", "cheater");
            Assert.Equal(0, store.GetInt("coins"));
            Assert.Equal("ErrOnLoad", store.GetString("title"));
            Assert.Contains("Prefs hack has been detected (coins)", Log);
        }
    }
}
