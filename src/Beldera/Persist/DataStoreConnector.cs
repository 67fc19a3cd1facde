/*
 * Stores the whole serialised string and its version as two DataStore entries under fixed keys, so
 * each save overwrites the previous one, and reports LocalStorage as its source.
 */
using SyleMex;

namespace Beldera.Persist
{
    using System;
    using UnityEngine;

    public class DataStoreConnector : Connector
    {
        private Source source;

        public const string key = "PERSIST";
        public const string versionKey = "PERSIST_VERSION";

        public override void SaveSerialisedData(string data, int version)
        {
            DataStore.Instance.SetString(key, data);
            DataStore.Instance.SetInt(versionKey, version);
        }

        public override void LoadSerialisedData(Action<string, Source, int> processDataAfterLoad)
        {
            // Loads synchronously: the callback runs before this method returns, with whatever
            // DataStore gives back for both keys.
            processDataAfterLoad(DataStore.Instance.GetString(key), Source, DataStore.Instance.GetInt(versionKey));
        }

        public override Source Source => Source.LocalStorage;
    }
}
