/*
 * Connects the running game to a debug server: it logs the device in, buffers console warnings and
 * errors, and offers coroutine-backed calls for filing reports, voting, fetching categories and
 * reports, session pings and screenshot upload. init detaches the singleton object, keeps it
 * across scene loads, hooks Application.logMessageReceived and starts the login coroutine. A login
 * reply without an error starts a ten-second session ping, while an error reply or a failed
 * request quits the app after one second. Calls that send the tester id (session check and
 * sendRecord) need loginInfo from a successful login first. The Serializable classes mirror the
 * server's JSON replies for JsonUtility.
 */
using AdvancedInspector;
using Beldera.UI;
using PridaVia;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Beldera.Gameserver.Debugger
{
    /// <summary>
    /// Tester record from the login reply; its id is sent with session checks and game records.
    /// </summary>
    [Serializable]
    public class User
    {
        public int id;
        public bool allowed;
        public string internal_description;
    }

    /// <summary>
    /// JsonUtility parses only an object at the top level, so the category list has to arrive
    /// inside the categories field.
    /// </summary>
    [Serializable]
    public class Categories
    {
        public Category[] categories;
    }

    [Serializable]
    public class Category
    {
        public int id;
        public string name;
    }

    /// <summary>
    /// Wrapper for the same reason as Categories: the report array sits inside an object field.
    /// </summary>
    [Serializable]
    public class Reports
    {
        public Report[] reports;
    }

    [Serializable]
    public class Report
    {
        public int id;
        public string name;
        public string text;
        public string author;
        public string date;
        public int category;
        public bool important;
        public string status;
        /// <summary>
        /// Each entry is read as "status,name"; UIReportCategory splits it on the comma and skips
        /// entries that do not give exactly two parts.
        /// </summary>
        public string[] votes;
        public string[] screenshots;

        /// <summary>
        /// Maps "solved" to dark green, "solving" to orange and any other status text to dark red;
        /// the comparisons are case-sensitive.
        /// </summary>
        public Color GetStatusColor()
        {
            if (status.Equals("solved"))
                return new Color(0f, 0.5f, 0f);
            else if (status.Equals("solving"))
                return new Color(1f, 0.5f, 0f);
            else
                return new Color(0.7f, 0f, 0f);
        }
    }

    [Serializable]
    public class LoginInfo : object
    {
        [SerializeField]public User tester;
        public bool allowed;
        /// <summary>
        /// A non-empty value makes login quit the application after one second.
        /// </summary>
        public string error;
    }

    public class Debugger : Singleton<Debugger>
    {
        [Serializable]
        public class LogMessage
        {
            public string message;
            public string trace;
            public string type;
        }

        [Serializable]
        public class Logs : List<LogMessage>
        {
        }

        public DebuggerSettings settings;
        /// <summary>
        /// Holds the latest server reply or error text; resetText and quit clear it.
        /// </summary>
        private string textTodisplay = string.Empty;
        /// <summary>
        /// Filled by HandleLog and trimmed by SendReportCor only after an upload succeeds.
        /// </summary>
        private Logs logs = new Logs();
        /// <summary>
        /// Holds the coroutine most recently started by init, reportGame or sendSessionCheck; each
        /// start replaces the earlier reference.
        /// </summary>
        IEnumerator connection;
        public LoginInfo loginInfo;
        /// <summary>
        /// A cached yield instruction that every screenshot request reuses instead of allocating a
        /// new one.
        /// </summary>
        WaitForEndOfFrame frameEnd = new WaitForEndOfFrame();

        public TMP_Text lastError;

        GUIStyle style = new GUIStyle();
        GUIStyle namestyle = new GUIStyle();

        public void Start()
        {
            init();
        }

        #region Debugging tools

        [Inspect]
        public void SerialiseTest()
        {
            // Prints the buffered messages as JSON without removing them from the buffer.
            Debug.Log(JsonConvert.SerializeObject(logs));
        }

        /// <summary>
        /// Logs exception into debugger and onto toast message.
        /// </summary>
        /// <param name="logString"></param>
        /// <param name="stackTrace"></param>
        /// <param name="type"></param>
        void HandleLog(string logString, string stackTrace, LogType type)
        {
            // Plain Log messages are dropped, so only warnings, errors, asserts and exceptions
            // reach the buffer and the debug bar.
            if (type == LogType.Log) return;
            logs.Add(new Debugger.LogMessage { message = logString, trace = stackTrace, type = type.ToString() });

            //Last error showing in debugbar
            if (lastError != null)
            {
                // Cancelling first restarts the two-second timer, so a burst of messages leaves
                // the newest one visible for a full two seconds.
                CancelInvoke("ResetLog");
                lastError.text = logString;
                Invoke("ResetLog", 2);
            }
        }

        void ResetLog()
        {
            if (lastError != null)
            {
                lastError.text = string.Empty;
            }
        }

        public bool inited = false;
        #endregion


        public void init()
        {
            // The guard turns repeated calls into no-ops, so the log handler is not subscribed
            // twice and login is not started twice.
            if (inited) return;
            settings = DebuggerSettings.Instance;
            // DontDestroyOnLoad works only on root GameObjects, so the object is detached from any
            // parent first.
            gameObject.transform.SetParent(null);
            DontDestroyOnLoad(gameObject);
            Application.logMessageReceived += HandleLog;


            connection = login();
            StartCoroutine(connection);
            inited = true;
        }

        /// <summary>
        /// Registers DebugUser /for now only existing device on the server gets the tester object/.
        /// When user is not allowed or denied username than aplicaion wil automaticalu quit.
        /// </summary>
        /// <returns></returns>
        IEnumerator login()
        {
            // Device name and model are escaped because they can contain spaces and symbols; the
            // version and device id are added unescaped.
            string url = settings.serverAddress
                + "/debug/login/?version=" + Application.version
                + "&deviceId=" + SystemInfo.deviceUniqueIdentifier
                + "&name=" + Uri.EscapeDataString(SystemInfo.deviceName)
                + "&type=" + Uri.EscapeDataString(SystemInfo.deviceModel);

            CLogger.LogFormat<Debugger>("url: " + url);
            UnityEngine.WWW www = new UnityEngine.WWW(url);

            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {

                CLogger.LogFormat<Debugger>("result: {0}", www.text);
                loginInfo = JsonUtility.FromJson<LoginInfo>(www.text);

                if (!loginInfo.error.Equals(string.Empty))
                {
                    CLogger.LogWarningFormat<Debugger>("Error: {0}", loginInfo.error);
                    textTodisplay = "Error: " + loginInfo.error;
                    Invoke("quit", 1);
                }
                else
                {
                    // The first session ping comes after ten seconds and then repeats every ten
                    // seconds while this component lives.
                    InvokeRepeating("sendSessionCheck", 10, 10);
                }
            }
            else
            {
                CLogger.LogWarningFormat<Debugger>("Error: {0}", www.error);
                textTodisplay = "Error: " + www.error;
                // A network failure also quits after one second, so the app does not keep running
                // unregistered.
                Invoke("quit", 1);
            }
        }

        public void reportGame(string desc, string data)
        {
            connection = sendRecord(desc, data);
            StartCoroutine(connection);
        }

        public void sendSessionCheck()
        {
            connection = sessionCheck();
            StartCoroutine(connection);
        }

        private void resetText()
        {
            textTodisplay = string.Empty;
        }

        IEnumerator sendRecord(string desc, string data)
        {
            // Needs loginInfo.tester from a successful login; the record data and description
            // travel in the form body.
            string url = settings.serverAddress
                + "/debug/report/?testerId=" + loginInfo.tester.id
                + "&deviceId=" + SystemInfo.deviceUniqueIdentifier
                + "&versionId=" + Application.version;
            WWWForm form = new WWWForm();
            form.AddField("data", data);
            form.AddField("description", desc);

            UnityEngine.WWW www = new UnityEngine.WWW(url, form);
            yield return www;

            // Here only a null error counts as success; on success the reply becomes the status
            // text for one second.
            if (www.error == null)
            {
                textTodisplay = www.text;
                CLogger.LogFormat<Debugger>(www.text);
                Invoke("resetText", 1);
            }
            else
                CLogger.LogFormat<Debugger>("ERROR: " + www.error);
        }

        #region Other stuff

        public void SendReport(string name, string text, string author, int category, int subreport = 0, string screenshots = "")
        {
            StartCoroutine(SendReportCor(name, text, author, category, subreport, screenshots));
        }

        IEnumerator SendReportCor(string name, string text, string author, int category, int subreport = 0, string screenshots = "")
        {
            string url = settings.serverAddress + "/debug/report2/";
            WWWForm form = new WWWForm();
            form.AddField("name", name);
            form.AddField("text", text);
            form.AddField("author", author);
            form.AddField("category", category);
            // The sent entries leave the buffer only once the upload succeeds.
            int sent = logs.Count;
            // An empty buffer sends an empty string instead of an empty JSON array.
            form.AddField("data", (logs.Count <= 0) ? string.Empty : JsonConvert.SerializeObject(logs));
            // UIReportAdd passes its subreport id here, and 0 when it files a top-level report.
            form.AddField("report_id", subreport);
            form.AddField("version", Application.version);
            // Comma-separated screenshot ids, as built by ScreenhotManager.GetScreenshots.
            form.AddField("screenshots", screenshots);

            UnityEngine.WWW www = new UnityEngine.WWW(url, form);

            yield return www;

            if (www.error == null)
            {
                // Example: 5 messages are buffered at send time and 2 more arrive during the
                // upload; success removes the first 5 and keeps the 2 newer ones, while a failure
                // keeps all 7 for the next report.
                logs.RemoveRange(0, sent);
                textTodisplay = www.text;
                CLogger.LogFormat<Debugger>(www.text);
                Invoke("resetText", 1);
            }
            else
                CLogger.LogFormat<Debugger>("ERROR: " + www.error);
        }

        public void VoteForReport(int reportId, string author, int status = 1)
        {
            StartCoroutine(VoteForReportCor(reportId, author, status));
        }

        /// <summary>
        /// Posts the vote with its author; the reply handling matches SendReportCor, but the log
        /// buffer is left alone.
        /// </summary>
        IEnumerator VoteForReportCor(int reportId, string author, int status = 1)
        {
            string url = settings.serverAddress + "/debug/vote/";
            WWWForm form = new WWWForm();
            form.AddField("report_id", reportId);
            form.AddField("status", status);
            form.AddField("author", author);

            UnityEngine.WWW www = new UnityEngine.WWW(url, form);

            yield return www;

            if (www.error == null)
            {
                textTodisplay = www.text;
                CLogger.LogFormat<Debugger>(www.text);
                Invoke("resetText", 1);
            }
            else
                CLogger.LogFormat<Debugger>("ERROR: " + www.error);
        }

        public void GetCategories(Action<Categories> onSuccess)
        {
            StartCoroutine(GetCategoriesCor(onSuccess));
        }

        IEnumerator GetCategoriesCor(Action<Categories> onSuccess)
        {
            string url = settings.serverAddress + "/debug/categories";

            CLogger.LogFormat<Debugger>("url: " + url);

            UnityEngine.WWW www = new UnityEngine.WWW(url);

            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                CLogger.LogFormat<Debugger>("result: {0}", www.text);
                Categories cats = JsonUtility.FromJson<Categories>(www.text);
                // onSuccess runs only on success; on failure the caller gets no callback, and only
                // the error text is set.
                onSuccess.Invoke(cats);
            }
            else
            {
                CLogger.LogWarningFormat<Debugger>("Error: {0}", www.error);
                textTodisplay = "Error: " + www.error;
            }
        }

        public void GetReports(Action<Reports> onSuccess, int subreportsFor = 0, int category = 0)
        {
            StartCoroutine(GetReportsCor(onSuccess, subreportsFor, category));
        }

        IEnumerator GetReportsCor(Action<Reports> onSuccess, int subreportsFor = 0, int category = 0)
        {
            // Both filters default to 0; UIReportCategory passes 0 for subreports and its own
            // category id.
            string url = settings.serverAddress + "/debug/reports?subreports=" + subreportsFor + "&category=" + category;

            CLogger.LogFormat<Debugger>("url: " + url);
            UnityEngine.WWW www = new UnityEngine.WWW(url);

            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                CLogger.LogFormat<Debugger>("result: {0}", www.text);
                Reports reports = JsonUtility.FromJson<Reports>(www.text);
                onSuccess.Invoke(reports);
            }
            else
            {
                CLogger.LogWarningFormat<Debugger>("Error: {0}", www.error);
                textTodisplay = "Error: " + www.error;
            }
        }

        IEnumerator sessionCheck()
        {
            // Needs loginInfo.tester, which the login reply sets before this ping is first
            // scheduled.
            string url = settings.serverAddress
                + "/debug/session/?testerId=" + loginInfo.tester.id
                + "&deviceId=" + SystemInfo.deviceUniqueIdentifier;

            UnityEngine.WWW www = new UnityEngine.WWW(url);

            yield return www;

            // Failures are only logged; the repeating ping keeps running.
            if (!string.IsNullOrEmpty(www.error))
            {
                CLogger.LogFormat<Debugger>("ERROR: {0}", www.error);
            }
        }

        public void SendScreenShot(string namePrefix, Action<string> afterUpload)
        {
            StartCoroutine(SendScreenShotCor(namePrefix, afterUpload));
        }

        IEnumerator SendScreenShotCor(string namePrefix, Action<string> afterUpload)
        {
            // Waiting for the end of the frame lets ReadPixels copy the fully rendered frame.
            yield return frameEnd;
            string url = settings.serverAddress + "/debug/screenshot";
            int width = Screen.width;
            int height = Screen.height;
            // Sized to the current screen, without mipmaps, in RGB24, so the PNG has no alpha
            // channel.
            Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
            tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            tex.Apply();
            byte[] bytes = tex.EncodeToPNG();
            // Only the PNG bytes are needed after this, so the texture is destroyed right away.
            UnityEngine.Object.Destroy(tex);
            //Async
            WWWForm form = new WWWForm();
            form.AddField("frameCount", Time.frameCount.ToString());
            form.AddBinaryData("screenshot", bytes, "screenShot.png", "image/png");
            form.AddField("name", namePrefix);

            UnityEngine.WWW www = new UnityEngine.WWW(url, form);               // Asynchronous - this is not blocking.
            yield return www;
            //wait for finish
            if (!string.IsNullOrEmpty(www.error))
            {
                print(www.error);
                // An empty string tells the callback that the upload failed; ScreenhotManager
                // skips empty ids.
                afterUpload.Invoke(string.Empty);
            }
            else
            {
                print("Finished Uploading Screenshot");
                // The reply text serves as the id of the uploaded screenshot.
                afterUpload.Invoke(www.text);
                // ExternalCall calls a JavaScript function of the hosting page when the game runs
                // in a browser.
                Application.ExternalCall("debug", "Finished Uploading Screenshot");
            }
        }


        #endregion Other stuff

        public void quit()
        {
            textTodisplay = string.Empty;
            // Application.Quit has no effect inside the editor.
            Application.Quit();
        }

    }

}
