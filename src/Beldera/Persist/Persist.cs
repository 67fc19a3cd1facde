/*
 * Keeps every persisted value in one string-keyed map on the PersistData singleton, with small
 * components that read and write integers in it. A write through Set marks a change. A later save
 * raises version, serialises the map to JSON with type names, shortens tokens through stripLibrary
 * and hands the string and version to every Connector via OnDataReadyToSave. Loads run the other
 * way: the tokens are restored, the JSON is parsed under a type binder, and entries are merged,
 * with callbacks run afterwards on Unity's main thread. Saves happen on scene changes, focus and
 * pause events, quit, and on a timer in one scene.
 */
using System.Linq;
using PridaVia;

namespace Beldera.Persist
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using AdvancedInspector;
    using CielaSpike;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;
    using UnityEngine;
    using UnityEngine.SceneManagement;

    /// <summary>
    /// Shows or hides its own GameObject by comparing the stored integer under key with value;
    /// enableIfTrue picks which outcome activates it.
    /// </summary>
    public class PersistDataEnabler : MonoBehaviour
    {
        public String key;
        public Int32 value;

        public Boolean enableIfTrue = true;
        public void OnEnable()
        {
            Resolve();
        }

        /// <summary>
        /// Get reads a missing key as 0 and stores it, so with value 0 and enableIfTrue the object
        /// stays active. Once it is hidden, it only rechecks when something enables it again or
        /// calls Resolve.
        /// </summary>
        public void Resolve()
        {
            gameObject.SetActive(
                PersistData.Instance.Get<Int32>(this.key) == this.value ? enableIfTrue : !enableIfTrue);
        }
    }

    /// <summary>
    /// Integer edits on one key, callable from Unity events; every write goes through
    /// PersistData.Set(String, Int32), which skips a value equal to the one stored.
    /// </summary>
    public class PersistIntSetter : MonoBehaviour
    {
        public String key;

        public void Set(Int32 value)
        {
            PersistData.Instance.Set(key, value);
        }

        /// <summary>
        /// Reads and then writes, e.g. stored 4 and Add(3) stores 7; a missing key counts as 0.
        /// </summary>
        public void Add(Int32 value)
        {
            PersistData.Instance.Set(key, PersistData.Instance.Get<Int32>(this.key) + value);
        }

        public void Substract(Int32 value)
        {
            PersistData.Instance.Set(key, PersistData.Instance.Get<Int32>(this.key) - value);
        }

        public Int32 Get()
        {
            return PersistData.Instance.Get<Int32>(this.key);
        }
    }

    /// <summary>
    /// The one store of all persisted values, kept across scene loads and also running in the
    /// editor.
    /// </summary>
    [ExecuteInEditMode]
    public class PersistData : Singleton<PersistData, DontDestroyOnLoad>
    {
        /// <summary>
        /// When true, Save returns at once; SaveSync does not check it.
        /// </summary>
        public Boolean disableSaving;
        /// <summary>
        /// The first argument carries the full stripped JSON string, as SaveAsync and SaveSync
        /// raise it.
        /// </summary>
        public delegate void DataToSave(String key, Int32 version);
        public event DataToSave OnDataReadyToSave;

        /// <summary>
        /// Each connector is hooked to OnDataReadyToSave and loaded in OnEnable; in edit mode only
        /// LocalStorage connectors are used.
        /// </summary>
        [SerializeField]
        public Connector[] connectors;

        /// <summary>
        /// Held by Clear and Increment; the other reads and writes lock the data dictionary itself.
        /// </summary>
        private readonly System.Object dataLock = new System.Object();
        /// <summary>
        /// Held while a load writes its entries and refills waitingCallbacsKeys.
        /// </summary>
        private readonly System.Object dataDeserialisingLock = new System.Object();

        [Inspect]
        private Dictionary<String, System.Object> data = new Dictionary<String, System.Object>();

        /// <summary>
        /// Set by Set when a change should count; the next save turns it into a version increment
        /// and clears it.
        /// </summary>
        private Boolean versionChanged;

        /// <summary>
        /// Current data version, raised by one for each save that follows a change.
        /// </summary>
        [NonSerialized]
        [Inspect]
        private Int32 version;

        /// <summary>
        /// Version last handed to connectors or taken over from a load; when it equals version, an
        /// unforced save writes nothing.
        /// </summary>
        [SerializeField]
        private Int32 serialisedVersion;

        /// <summary>
        /// Name of the only scene in which Update autosaves, every autosaveInterval seconds of
        /// unscaled time.
        /// </summary>
        public String autosaveInScene = "menu";
        public Single autosaveInterval = 30;

        private Boolean isInAutosaveScene;

        private Single fromLastSave;

        /// <summary>
        /// Per-key callbacks, run with the Source of the change after Set or after a background
        /// load.
        /// </summary>
        private readonly Dictionary<String, HashSet<Action<Source>>> callbacks = new Dictionary<string, HashSet<Action<Source>>>();
        /// <summary>
        /// Filled by Subscribe when it gets no keys.
        /// </summary>
        private readonly HashSet<Action<Source>> globalCallbacks = new HashSet<Action<Source>>();

        /// <summary>
        /// TypeNameHandling.All writes $type on every object, so values come back as their saved
        /// types; the binder limits which types may be named.
        /// </summary>
        private JsonSerializerSettings settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All, SerializationBinder = new SavedTypesBinder() };
        /// <summary>
        /// Cached in OnEnable; Set and SaveAsync read this copy rather than Application.isPlaying.
        /// </summary>
        private Boolean applicationIsPlaying;

        //this is workaround because Unity runs OnEnable before Awake for ExecuteInEditMode scripts
        private static PersistData firstInstance = null;

        public void Awake()
        {
            if (firstInstance == null)
                firstInstance = this;

            // In play mode, any instance after the first destroys itself at once; in edit mode
            // duplicates remain.
            if (firstInstance != this && Application.isPlaying)
                DestroyImmediate(gameObject);

            isInAutosaveScene = SceneManager.GetActiveScene().name.Equals(autosaveInScene);
        }

        /// <summary>
        /// Applied key-to-value after serialising and value-to-key before parsing, e.g. "Key":1 is
        /// saved as "K":1 and read back as "Key":1.
        /// </summary>
        private Dictionary<String, String> stripLibrary = new Dictionary<String, String>
        {
            { "Assembly-CSharp", "#a@" },
            { "System.String", "#s@" },
            { "mscorlib", "#m@" },
            { "\"Key\"", "\"K\"" },
            { "\"Value\"", "\"V\"" },
            { "\"$type\"", "\"$t\"" },
            { "\"$values\"", "\"$v\"" }
        };

        /// <summary>
        /// Used by Get when the caller's default is null, so a missing String key is stored as
        /// String.Empty and a missing Int32[] as an empty array.
        /// </summary>
        private Dictionary<Type, System.Object> commonDefaultValues = new Dictionary<Type, System.Object>()
        {
            { typeof(Int32[]), new Int32[0] },
            { typeof(String[]), new String[0] },
            { typeof(String), String.Empty },
            { typeof(Single[]), new Single[0] }
        };

        /// <summary>
        /// Keys written by the latest load whose callbacks have not run yet; cleared when a load
        /// starts and after its callbacks fire.
        /// </summary>
        private HashSet<String> waitingCallbacsKeys = new HashSet<String>();

        public Boolean ApplicationIsPlaying => applicationIsPlaying;

        public void OnEnable()
        {
            applicationIsPlaying = Application.isPlaying;
            // Copying version here means an unforced save has nothing to write until a change
            // raises version.
            serialisedVersion = version;
            for (Int32 i = 0; i < connectors.Length; i++)
            {
                // Outside play mode, non-local connectors are neither written nor read.
                if (Application.isPlaying || connectors[i].Source == Source.LocalStorage)
                {
                    OnDataReadyToSave += connectors[i].SaveSerialisedData;
                    // The DataStore connector calls back before returning, so its data is in place
                    // when OnEnable ends.
                    connectors[i].LoadSerialisedData(Deserialise);
                }
            }
        }

        #region Autosave unity scene only
        public void Update()
        {
            if (!isInAutosaveScene)
                return;

            // Unscaled time keeps the autosave running while the time scale is zero.
            fromLastSave += Time.unscaledDeltaTime;

            if (fromLastSave > autosaveInterval)
            {
                // A change since the last save is written; with no change, the tick reloads the
                // non-local sources instead.
                if (versionChanged)
                {
                    Save();
                }
                else
                {
                    TrySyncSources();
                }
                fromLastSave = 0;
            }
        }

        private void TrySyncSources()
        {
            // Reloads only non-local connectors; local storage is read in OnEnable or by Load.
            if (connectors == null)
            {
                Debug.LogError("#persist# there is no connector!");
                return;
            }

            for (Int32 i = 0; i < connectors.Length; i++)
            {
                if (connectors[i].Source != Source.LocalStorage)
                {
                    connectors[i].LoadSerialisedData(Deserialise);
                }
            }
        }
        #endregion

        public void Start()
        {
            if (Application.isPlaying)
                DontDestroyOnLoad(gameObject);

            // Each scene change updates whether autosave applies in the new scene and forces a
            // save even when version is unchanged.
            SceneManager.activeSceneChanged += (arg0, scene) =>
            {
                isInAutosaveScene = scene.name.Equals(autosaveInScene);

                Save(true);
            };
        }

        public Int32 SerialisedVersion => serialisedVersion;

        public void OnApplicationFocus(Boolean focus)
        {
            // Losing focus forces a save; regaining it reloads the non-local sources.
            if (!focus)
                Save(true);
            else
                TrySyncSources();
        }

        public void OnApplicationPause(Boolean pauseStatus)
        {
            // Forces a save when pauseStatus is false and reloads the non-local sources when it is
            // true.
            if (!pauseStatus)
                Save(true);
            else
                TrySyncSources();
        }

        public void OnApplicationQuit()
        {
            Save(true);
        }

        /// <summary>
        /// With no keys the callback goes to globalCallbacks; otherwise it is added once per key,
        /// and the HashSet ignores a repeat of the same delegate.
        /// </summary>
        public void Subscribe(Action<Source> callback, params String[] key)
        {
            if (key == null || key.Length == 0)
            {
                globalCallbacks.Add(callback);
            }
            else
            {
                for (Int32 i = 0; i < key.Length; i++)
                {
                    if (!callbacks.ContainsKey(key[i]))
                        callbacks.Add(key[i], new HashSet<Action<Source>>());

                    CLogger.LogFormat("#persist callback# Registering {0} for {1}",
                        callback.Method.Name, key[i]);
                    callbacks[key[i]].Add(callback);
                }
            }
        }

        public static void Unsubscribe(String key, Action<Source> callback)
        {
            CLogger.LogFormat("#persist callback# start unsubscribing {0} ",
                callback.GetDelegateName());
            // Returns before touching Instance once the singleton's flag reports that the
            // application is quitting.
            if (Singleton<PersistData, DontDestroyOnLoad>.applicationIsQuitting)
                return;

            // A null or empty key removes the callback from every per-key set; globalCallbacks is
            // left as it is.
            if (String.IsNullOrEmpty(key))
            {
                CLogger.Log("#persist callback# removing from all keys ");
                //Unsubscribe from all keys
                foreach (KeyValuePair<String, HashSet<Action<Source>>> keyValuePair in Instance.callbacks)
                {
                    keyValuePair.Value.Remove(callback);
                }
            }
            else if (Instance.callbacks.ContainsKey(key))
            {
                CLogger.LogFormat("#persist callback# removing from key {0} ", key);
                Instance.callbacks[key].Remove(callback);
            }
        }

        public void Deserialise(String serialised, Source source, Int32 version)
        {
            CLogger.LogFormat("#persist# async deserialisation start source {0}, version: {1}",
                source, version);

            // In play mode, data from a non-local source goes through StartCoroutineAsync, so
            // parsing runs before the first yield off the main thread. Local storage and all
            // edit-mode loads are parsed at once on the caller's thread, and no callbacks run for
            // their keys.
            if (Application.isPlaying && source != Source.LocalStorage)
                this.StartCoroutineAsync(DeserialiseAsync(serialised, source, version));
            else
                DeserialiseSync(serialised, source, version,true);
        }

        private IEnumerator DeserialiseAsync(String serialised, Source source, Int32 version)
        {
            DeserialiseSync(serialised, source, version,false);
            
            // Ninja.JumpToUnity moves the rest onto Unity's main thread, where the callbacks and
            // the save request run.
            yield return Ninja.JumpToUnity;
            // An Initialisation load drops its pending keys without running callbacks; any other
            // source runs them with that source.
            if (source == Source.Initialisation)
                waitingCallbacsKeys.Clear();
            else
            {
                InvokeWaitingCallbacks(source);
            }
            // The load has just set serialisedVersion to version, so this unforced save writes
            // only if a change came in between.
            if(source==Source.Server)
                Save();
        }

        private void DeserialiseSync(String serialised, Source source, Int32 version, Boolean inMainThread = true)
        {
            CLogger.LogFormat("#persist# deserialisation start");
            // Restores each short token to its original before parsing.
            foreach (KeyValuePair<String, String> keyValuePair in stripLibrary)
            {
                serialised = serialised.Replace(keyValuePair.Value, keyValuePair.Key);
            }

            try
            {
                // The binder throws on a disallowed type name, and the catch below then ends the
                // whole load with no entries applied.
                var keyValues = JsonConvert.DeserializeObject<Dictionary<String, System.Object>>(serialised, settings);

                Dictionary<String, System.Object> deserialisedData = keyValues.ToDictionary(keyItem => keyItem.Key, valueItem => valueItem.Value);

                lock (dataDeserialisingLock)
                {
                    waitingCallbacsKeys.Clear();
                    foreach (KeyValuePair<String, System.Object> keyValuePair in deserialisedData)
                    {
                        // Entries are merged: loaded keys overwrite, and keys absent from the load
                        // keep their values. Callbacks and version marking are off, and
                        // TypeConverter turns Json.NET's Int64 numbers back into Int32 where they
                        // fit.
                        Set(keyValuePair.Key, TypeConverter(keyValuePair.Value), invokeCallbacks:false,source:source, updateVersion:false);
                        waitingCallbacsKeys.Add(keyValuePair.Key);
                    }

                    print("#persist# source"+source);
                }
                // The source's version becomes both current and saved, so a save right after a
                // load has nothing new unless it is forced.
                this.version = version;
                serialisedVersion = version;

                versionChanged = false;
            }
            catch (Exception e)
            {
                CLogger.LogFormat("#persist# not serialised: {0}\n{1}", e.Message, e.StackTrace);
                // Only a failed local-storage load touches serialisedVersion, setting it to the
                // version the connector reported; the data and version stay as they were.
                if (source == Source.LocalStorage)
                {
                    CLogger.LogFormat("#persist# Fail to load local storage, set version to 0");
                    serialisedVersion = version;
                }
            }
            CLogger.LogFormat("#persist# deserialisation end");
        }

        [Inspect]
        public void TestAdd()
        {
            Set("int", 25);
            Set("float", 25.385d);
            Set("stringarray", new[] { "asd", "asdw", "wtf" });
        }

        [Inspect]
        public void Clear()
        {
            lock (dataLock)
            {
                data.Clear();
            }
        }

        [Inspect]
        public void Load()
        {
            for (Int32 i = 0; i < connectors.Length; i++)
            {
                connectors[i].LoadSerialisedData(Deserialise);
                CLogger.LogFormat("#persist# lodading data using {0}", connectors[i].GetType().Name);
            }
        }

        public void Save(bool force = false)
        {
            if (disableSaving) return;

            // Returns at once; the work runs in SaveAsync through StartCoroutineAsync, and force
            // writes even when version is unchanged.
            this.StartCoroutineAsync(SaveAsync(force));
        }

        private IEnumerator SaveAsync(Boolean force)
        {
            #region Versioning
            // Example: version 7, serialisedVersion 7 and a pending change give version 8, so the
            // save goes on; with no change and force false it stops here. Changes made in edit
            // mode never raise version.
            if (versionChanged && applicationIsPlaying)
                version++;
            versionChanged = false;
            if (serialisedVersion == version && !force)
                yield break;
            #endregion

            String strippedData;
            // The lock on data keeps Set and Get from changing the dictionary while it is
            // serialised before the jump to the main thread.
            lock (data)
            {
                strippedData = JsonConvert.SerializeObject(data, settings);
            }

            foreach (KeyValuePair<String, String> keyValuePair in stripLibrary)
            {
                strippedData = strippedData.Replace(keyValuePair.Key, keyValuePair.Value);
            }

            // Length counts UTF-16 chars, so doubling it gives bytes.
            CLogger.LogFormat("#persist# serialised data size: {0}", strippedData.Length * 2);
            CLogger.LogFormat("#persist# serialised data: {0}", strippedData);
            yield return Ninja.JumpToUnity;
            // serialisedVersion is updated and the connectors are called on the main thread.
            serialisedVersion = version;
            if (OnDataReadyToSave != null)
                OnDataReadyToSave(strippedData, version);
        }

        [Inspect]
        private void SaveSync()
        {
            SaveSync(true);
        }
        /// <summary>
        /// Runs the same steps as SaveAsync at once on the caller's thread; in edit mode Set calls
        /// it after every write.
        /// </summary>
        private void SaveSync(Boolean force)
        {
            #region Versioning
            if (versionChanged && applicationIsPlaying)
                version++;
            versionChanged = false;
            if (serialisedVersion == version && !force)
                return;
            #endregion

            var strippedData = JsonConvert.SerializeObject(data, settings);

            foreach (KeyValuePair<String, String> keyValuePair in stripLibrary)
            {
                strippedData = strippedData.Replace(keyValuePair.Key, keyValuePair.Value);
            }
            CLogger.LogFormat("#persist# serialised data size: {0}", strippedData.Length * 2);
            CLogger.LogFormat("#persist# serialised data: {0}", strippedData);
            serialisedVersion = version;
            if (OnDataReadyToSave != null)
                OnDataReadyToSave(strippedData, version);
        }

        public T Get<T>(String key)
        {
            // Reading a missing key stores and returns default(T), or the common default for
            // String and array types, so the key exists afterwards.
            return Get<T>(key, default(T));
        }

        public T Get<T>(String key, T defaultValue)
        {
            lock (data)
            {
                if (data.ContainsKey(key))
                {
                    // A primitive request is converted, e.g. a stored Int64 5 read as Int32 gives
                    // 5; a failed cast or conversion logs and returns default(T), leaving the
                    // entry unchanged.
                    try
                    {
                        // A number comes back from storage as Int32, Int64 or Double, whatever type it was saved as.
                        return (T)(typeof(T).IsPrimitive && data[key] is ValueType ? Convert.ChangeType(data[key], typeof(T)) : data[key]);
                    }
                    catch (Exception e)
                    {
                        CLogger.LogWarningFormat("Can't cast {0} to {1}.\n Error: {2}", data[key].GetType().FullName, typeof(T).FullName, e.Message);
                        return default(T);
                    }
                }

                // Storing the default adds the key without marking a change.
                System.Object defaultValueToStore = defaultValue != null || !commonDefaultValues.ContainsKey(typeof(T)) ? defaultValue : commonDefaultValues[typeof(T)];
                data.Add(key, defaultValueToStore);

                return (T)defaultValueToStore;
            }
        }
        public void Set(String key,Int32 value)
        {
            // If an equal Int32 is already stored, nothing happens: no version change and no
            // callbacks.
            if(data.ContainsKey(key))
                if ((Int32) data[key] == value)
                    return;
            Set<Int32>(key, value);
        }
        public void Set<T>(String key, T value, Boolean invokeCallbacks = true, Source source = Source.UserChange, Boolean updateVersion = true)
        {
            lock (data)
            {
                if (data.ContainsKey(key)) data[key] = value;
                else data.Add(key, value);
            }

            // A change counts only after the first second since startup and while Time.deltaTime
            // is above zero, so writes at startup or with a zero time scale do not raise version
            // on their own.
            if (updateVersion && Time.realtimeSinceStartup > 1 && Time.deltaTime>0)
            {
                CLogger.LogFormat("#persist# increasing version by {0} in time {1}", key, Time.realtimeSinceStartup);
                versionChanged = true;
            }

            if (applicationIsPlaying)
            {
                // Callbacks for this key run at once on the calling thread; an exception is
                // written to the console and rethrown, so the key's remaining callbacks are
                // skipped.
                if (invokeCallbacks && callbacks.ContainsKey(key))
                {
                    foreach (Action<Source> action in callbacks[key])
                    {
                        CLogger.LogFormat("#persist callback# Calling {0} by {1}", action.Method.Name, key);
                        try
                        {
                            action(source);
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                            throw;
                        }
                    }
                }
            }
            else
            {
                // In edit mode every write calls SaveSync(false), which writes only if version
                // already differs from serialisedVersion.
                SaveSync(false);
            }
        }

        public void Increment(String key, Int32 value)
        {
            // Accepts any stored value whose text parses as Int32, e.g. stored 3 plus 2 stores 5;
            // a value such as 2.5 is left unchanged and a warning is logged. A missing key is set
            // to value.
            lock (dataLock)
            {
                if (data.ContainsKey(key))
                {
                    System.Object oldValue = data[key];
                    if (Int32.TryParse(oldValue.ToString(), out Int32 result))
                        Set(key,result + value);
                    else
                        CLogger.LogWarningFormat("#persist# Can't increment {0}, because it's not integer", key);
                }
                else
                {
                    Set(key, value);
                }
            }
        }

        private void InvokeWaitingCallbacks(Source source)
        {
            // Unlike Set, a throwing callback is logged and the remaining callbacks still run.
            foreach (String callbackKey in waitingCallbacsKeys)
            {
                if (callbacks.ContainsKey(callbackKey))
                {
                    foreach (Action<Source> action in callbacks[callbackKey])
                    {
                        try
                        {
                            CLogger.LogFormat("#persist callback# Calling {0} by {1}", action.Method.Name, callbackKey);
                            action(source);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                }
            }
            waitingCallbacsKeys.Clear();
        }

        public static System.Object TypeConverter(System.Object data)
        {
            // Json.NET reads integer literals as Int64; values up to Int32.MaxValue become Int32,
            // e.g. 42 becomes Int32 42 while 3000000000 stays Int64.
            if (data is Int64)
                return ((Int64)data) > Int32.MaxValue ? data : (Int32)((Int64)data);
            // An Int64 array is converted only as a whole: a single item above Int32.MaxValue
            // returns the original Int64 array unchanged.
            if (data is Int64[])
            {
                Int32[] intArray = new int[((Int64[])data).Length];
                var int64Items = ((Int64[])data);
                for (Int32 i = 0; i < int64Items.Length; i++)
                {
                    Int64 int64Item = int64Items[i];
                    if (int64Item > Int32.MaxValue)
                        return int64Items;

                    intArray[i] = (Int32)int64Item;
                }

                return intArray;
            }

            return data;
        }

        /// <summary>
        /// Saved data names the types it is read back as; only the store itself and plain values or arrays of them are made.
        /// </summary>
        private class SavedTypesBinder : DefaultSerializationBinder
        {
            public override Type BindToType(String assemblyName, String typeName)
            {
                // The base binder resolves the name; for an array the element type decides, so
                // String[] and Int32[] pass, while any other named class throws.
                Type type = base.BindToType(assemblyName, typeName);
                Type element = type.IsArray ? type.GetElementType() : type;
                if (type == typeof(Dictionary<String, System.Object>) || element.IsPrimitive || element == typeof(String))
                    return type;
                throw new JsonSerializationException("#persist# type not allowed in saved data: " + typeName);
            }
        }
    }
}
