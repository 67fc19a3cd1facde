/*
 * Loads remote images into UI Image components, caches the sprites by URL and repeatedly polls a
 * test URL to keep an online or offline status. Coroutines are run through StartCoroutineAsync,
 * which lets them hop between a background thread and the Unity main thread. Each hop to
 * Ninja.JumpToUnity comes before Unity objects are touched, and each hop to Ninja.JumpBack returns
 * to the background for waiting and bookkeeping. The sprite cache is shared by these coroutines
 * and by callers, so every access to it takes cacheLock. StartConnectionCheck begins the endless
 * polling loop, which raises onBecameOnline on the main thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using PridaVia;
using BelderaSystem;
using BelderaSystem.Security;
using CielaSpike;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Beldera.Gameserver
{
    public class Connection : Singleton<Connection, DontDestroyOnLoad>
    {
        /// <summary>
        /// Target for JSON geolocation replies; status is compared with SuccessResult to tell
        /// whether the reply can be used.
        /// </summary>
        public class GeoData
        {
            public const string SuccessResult = "success";

            [JsonProperty("status")]
            public string status { get; set; }

            [JsonProperty("country")]
            public string country { get; set; }

            [JsonProperty("countryCode")]
            public string countryCode { get; set; }

            /// <summary>
            /// With no JsonProperty attribute, this is filled from a JSON field of the same name.
            /// </summary>
            public string city { get; set; }

            /// <summary>
            /// The JSON field "query" is stored here under a different property name.
            /// </summary>
            [JsonProperty("query")]
            public string ipAddress { get; set; }
        }

        public event Action onBecameOnline;

        public Queue<IRequest> requestQueue = new Queue<IRequest>();

        /// <summary>
        /// Sprites keyed by URL; a key appears at most once, and storing it again replaces the
        /// sprite.
        /// </summary>
        public Dictionary<string, Sprite> cache = new Dictionary<string, Sprite>();
        private object cacheLock = new object();

        public Status status;

        public Progress progress;

        public string connectionError;

        public DateTime lastCheck;

        public GeoData userGeoData;

        #region Shortcut

        /// <summary>
        /// Only logs a warning; neither callback is ever invoked.
        /// </summary>
        public void Request<T>(
            string request,
            Action<T> success,
            Action<T> error = null,
            WWWForm postData = null) where T : Model.IAPIResult, new()
        {
            Debug.LogWarning("Custom gameserver is deprecated, use Playfab!");
        }

        public void LoadImage(string url, Image destination)
        {
            Task task;
            this.StartCoroutineAsync(LoadImageAsync(url, destination), out task);
        }

        /// <summary>
        /// Adds the sprite or replaces an existing one, so later LoadImage calls for this URL skip
        /// the download.
        /// </summary>
        public void AddManuallyToCache(string url, Sprite image)
        {
            lock (cacheLock)
            {
                if (cache.ContainsKey(url))
                    cache[url] = image;
                else
                    cache.Add(url, image);
            }
        }
        #endregion

        #region API

        private IEnumerator LoadImageAsync(string url, Image destination)
        {
            bool cached;
            // The lookup runs off the main thread, so it takes the lock that AddManuallyToCache
            // and the download branch also use.
            lock (cacheLock)
                cached = cache.ContainsKey(url);
            if (cached)
            {
                yield return Ninja.JumpToUnity;
                lock (cacheLock)
                    destination.sprite = cache[url];
            }
            else
            {
                // WWW must be created and awaited on the Unity main thread.
                yield return Ninja.JumpToUnity;

                if (Application.isEditor || Debug.isDebugBuild)
                {
                    Debug.LogFormat("downloading: {0}", url);
                }

                WWW www = new WWW(url);
                yield return www;

                // A failed download is neither shown nor cached, so a later load tries again.
                if (!string.IsNullOrEmpty(www.error))
                    yield break;

                Texture2D texture = www.texture;
                // Covers the whole texture with the pivot at the bottom-left corner; a 256x128
                // texture gives Rect(0,0,256,128).
                Sprite image = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
                // The Image may have been destroyed during the download; the sprite is still
                // cached either way.
                if (destination != null && !destination.IsDestroyed())
                    destination.sprite = image;

                lock (cacheLock)
                {
                    if (cache.ContainsKey(url))
                        cache[url] = image;
                    else
                        cache.Add(url, image);
                }
            }
        }

        private IEnumerator GetLocation()
        {
            yield return Ninja.JumpToUnity;

            WWW www = new WWW("");
            yield return www;

            GeoData geoData = null;

            try
            {
                geoData = JsonConvert.DeserializeObject<GeoData>(www.text);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                yield break;
            }

            // A reply that parses but does not carry the success status is logged and dropped.
            if (geoData.status != GeoData.SuccessResult)
            {
                Debug.LogError("Unsuccessful geo data request: " + www.text);
                yield break;
            }

            Debug.Log("Geodata received");
            Debug.Log(www.text);
        }
        #endregion

        #region Connection Check

        /// <summary>
        /// Static, so it holds only the most recently started check task.
        /// </summary>
        private static Task connectionTask;

        public void Awake()
        {
            base.Awake();
        }

        public void StartConnectionCheck()
        {
            //we didnt check the connection recently
            if ((DateTime.Now - lastCheck).TotalSeconds > (5 * SingletonScriptable<GameserverSettings>.Instance.connectionCheck.timeBetweenConnectionCheck))
            {
                this.StartCoroutineAsync(ConnectionCheck(SingletonScriptable<GameserverSettings>.Instance.connectionCheck.defaultTestUrl, SingletonScriptable<GameserverSettings>.Instance.connectionCheck.responseShoudContain), out connectionTask);
            }
        }

        private IEnumerator ConnectionCheck(string url, string responseContain)
        {
            while (true)
            {
                yield return Ninja.JumpToUnity;

                WWW www = new WWW(url);

                yield return www;

                // The results are copied while still on the main thread, because the loop reads
                // them after moving back to the background.
                string www_error = www.error;
                string www_text = www.text;
                yield return Ninja.JumpBack;

                //update last check date
                lastCheck = DateTime.Now;

                Status oldStatus = status;

                //theres no error, seems we are connected
                if (www_error == null || www_error.Equals(string.Empty))
                {
                    // A reply without error counts as online only if it contains the expected
                    // text, which catches pages that load but are not the expected content.
                    if (www_text.Contains(responseContain))
                    {
                        //we are online
                        status = Status.Connected;
                        connectionError = string.Empty;
                    }
                    else
                    {
                        //actually we are offline
                        status = Status.Disconnected;
                        connectionError = www_error;
                    }
                }
                else
                {
                    //we are simply disconnected
                    status = Status.Disconnected;
                    connectionError = www_error;
                }

                //if we just found out that we are online
                if (status == Status.Connected && status != oldStatus)
                {
                    yield return Ninja.JumpToUnity;

                    if (onBecameOnline != null)
                    {
                        onBecameOnline();
                    }
                    else
                    {
                        CLogger.LogFormat("#connection# no event reciever for onBecameOnline event.");
                    }

                    yield return Ninja.JumpBack;
                }

                // Blocks only the background thread between polls; the loop never ends.
                Thread.Sleep((int)(1000 * SingletonScriptable<GameserverSettings>.Instance.connectionCheck.timeBetweenConnectionCheck));
            }
        }
        #endregion
    }
}
