/*
 * Checks the persisted value store within one run and across a restart: a Get default, typed reads
 * of absent keys, Increment and Set, and a subscription that only hears its own key. EndRun and
 * Restart then show that saved int and float values come back in the next run.
 */
using System.Collections.Generic;
using Beldera.Persist;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PersistTests : GameTest
    {
        [Fact]
        public void ValuesAndCallbacksWorkAndASavedValueIsThereInTheNextRun()
        {
            Boot();
            var persist = PersistData.Instance;
            // The default is kept, not just returned: the next Get without a default still reads
            // 5, and so does the Get after the restart.
            Assert.Equal(5, persist.Get<int>("lives", 5));
            Assert.Equal(5, persist.Get<int>("lives"));
            Assert.Empty(persist.Get<string[]>("names"));

            var sources = new List<Source>();
            // The callback is tied to "coins" only, so Set("other", 1) adds no source, and each
            // Increment adds one UserChange.
            persist.Subscribe(source => sources.Add(source), "coins");
            persist.Increment("coins", 10);
            persist.Increment("coins", 2);
            persist.Set("other", 1);
            Assert.Equal(12, persist.Get<int>("coins"));
            Assert.Equal(new List<Source> { Source.UserChange, Source.UserChange }, sources);

            persist.Set("title", "twelve");
            // Incrementing a key that holds a string leaves the string as it was.
            persist.Increment("title", 1);
            Assert.Equal("twelve", persist.Get<string>("title"));
            persist.Set("volume", 0.5f);

            EndRun();
            Restart();
            Assert.Equal(12, PersistData.Instance.Get<int>("coins"));
            Assert.Equal(5, PersistData.Instance.Get<int>("lives"));
            Assert.Equal(0.5f, PersistData.Instance.Get<float>("volume"));
        }
    }
}
