/*
 * Base class for storage backends: PersistData hooks SaveSerialisedData to its save event and
 * passes Deserialise to LoadSerialisedData.
 */
namespace Beldera.Persist
{
    using System;
    using UnityEngine;

    public abstract class Connector : MonoBehaviour
    {
        public abstract void SaveSerialisedData(string data, int version);
        public abstract void LoadSerialisedData(Action<string, Source, int> processDataAfterLoad);

        public abstract Source Source { get; }
    }
}
