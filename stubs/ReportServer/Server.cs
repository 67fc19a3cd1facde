// Replacement for the bug-report server that the game's tester tools talk to: an in-memory HTTP server on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace ReportServer
{
    /// <summary>
    /// The debug server of Beldera.Gameserver.Debugger and the target of Connection's check. Only devices
    /// registered by RegisterTester pass /debug/login/. Everything is kept in memory for the run.
    /// </summary>
    public class Server
    {
        /// <summary>Path of the connection check; its reply contains PingText.</summary>
        public const string PingPath = "/debug/ping";
        public const string PingText = "beldera-report-server-ok";
        /// <summary>Status of a report as stored; the client knows "waiting", "solving" and "solved".</summary>
        public const string NewStatus = "waiting";
        public const string ScreenshotPath = "/debug/screenshot";

        readonly object sync = new object();
        readonly Dictionary<string, StoredTester> testers = new Dictionary<string, StoredTester>();
        readonly List<StoredCategory> categories = new List<StoredCategory>();
        readonly List<StoredReport> reports = new List<StoredReport>();
        readonly Dictionary<int, StoredScreenshot> screenshots = new Dictionary<int, StoredScreenshot>();
        int nextTesterId = 1, nextCategoryId = 1, nextReportId = 1, nextScreenshotId = 1;

        HttpListener listener;
        Thread thread;

        /// <summary>e.g. "http://127.0.0.1:54321", without a trailing slash.</summary>
        public string Address { get; private set; }
        public int Port { get; private set; }

        Server()
        {
            foreach (string name in new[] { "Gameplay", "Graphics", "Other" }) AddCategory(name);
        }

        /// <summary>Starts on the given port.</summary>
        public static Server Start(int port)
        {
            var server = new Server();
            server.listener = new HttpListener();
            server.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.listener.Start();
            server.Port = port;
            server.Address = "http://127.0.0.1:" + port;
            server.thread = new Thread(server.Listen) { IsBackground = true, Name = "ReportServer " + server.Port };
            server.thread.Start();
            return server;
        }

        public void Stop()
        {
            if (listener == null) return;
            try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
            listener = null;
            if (thread != null && thread != Thread.CurrentThread) thread.Join(2000);
        }

        #region Server-side calls (tests, tester tools)

        /// <summary>Lets this device through the tester access check; returns its tester id (the same id if already registered).</summary>
        public int RegisterTester(string deviceId, string description = "tester")
        {
            if (string.IsNullOrEmpty(deviceId)) throw new ArgumentException("a device id is needed", "deviceId");
            lock (sync)
            {
                StoredTester tester;
                if (!testers.TryGetValue(deviceId, out tester))
                    testers[deviceId] = tester = new StoredTester { Id = nextTesterId++, DeviceId = deviceId, Description = description };
                return tester.Id;
            }
        }

        /// <summary>A copy of the registered tester, or null.</summary>
        public StoredTester GetTester(string deviceId)
        {
            lock (sync) { StoredTester tester; return deviceId != null && testers.TryGetValue(deviceId, out tester) ? tester.Copy() : null; }
        }

        public int AddCategory(string name)
        {
            lock (sync)
            {
                var category = new StoredCategory { Id = nextCategoryId++, Name = name };
                categories.Add(category);
                return category.Id;
            }
        }

        /// <summary>Copies of all stored reports and comments, in the order they came in.</summary>
        public StoredReport[] GetReports()
        {
            lock (sync) return reports.Select(r => r.Copy()).ToArray();
        }

        public StoredReport GetReport(int id)
        {
            lock (sync) { StoredReport report = Find(id); return report == null ? null : report.Copy(); }
        }

        public StoredScreenshot GetScreenshot(int id)
        {
            lock (sync) { StoredScreenshot shot; return screenshots.TryGetValue(id, out shot) ? shot : null; }
        }

        /// <summary>The URL a report's screenshot is listed under and served at.</summary>
        public string ScreenshotUrl(int id)
        {
            return Address + ScreenshotPath + "/" + id;
        }

        #endregion

        #region HTTP

        /// <summary>A refused request: the reply is the status code with {"error": message}.</summary>
        class Refusal : Exception
        {
            public readonly int Status;
            public Refusal(int status, string message) : base(message) { Status = status; }
        }

        class Reply
        {
            public int Status = 200;
            public string ContentType = "text/plain; charset=utf-8";
            public byte[] Body;

            public static Reply Text(string text) { return new Reply { Body = Encoding.UTF8.GetBytes(text) }; }

            public static Reply Json(object value, int status = 200)
            {
                return new Reply { Status = status, ContentType = "application/json; charset=utf-8", Body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)) };
            }
        }

        void Listen()
        {
            HttpListener own = listener;
            while (own != null && own.IsListening)
            {
                HttpListenerContext context;
                try { context = own.GetContext(); }
                catch (Exception) { break; } // stopped
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            Reply reply;
            try
            {
                reply = Route(context.Request.Url.AbsolutePath.TrimEnd('/'), context.Request);
            }
            catch (Refusal refusal) { reply = Reply.Json(new { error = refusal.Message }, refusal.Status); }
            catch (FormatException bad) { reply = Reply.Json(new { error = bad.Message }, 400); }
            catch (Exception failure) { reply = Reply.Json(new { error = failure.ToString() }, 500); }
            try
            {
                HttpListenerResponse response = context.Response;
                response.StatusCode = reply.Status;
                response.ContentType = reply.ContentType;
                response.ContentLength64 = reply.Body.Length;
                response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                response.Close();
            }
            catch (Exception) { } // the client went away
        }

        Reply Route(string path, HttpListenerRequest request)
        {
            if (path == PingPath) return Reply.Text(PingText);
            if (path.StartsWith(ScreenshotPath + "/", StringComparison.Ordinal)) return ServeScreenshot(path.Substring(ScreenshotPath.Length + 1));

            RequestFields fields = null;
            Func<RequestFields> read = () => fields ?? (fields = RequestFields.Read(request));
            switch (path)
            {
                case "/debug/login": return Login(read());
                case "/debug/session": return Session(read());
                case "/debug/report": return GameReport(read());
                case "/debug/report2": return AddReport(read());
                case "/debug/vote": return Vote(read());
                case "/debug/categories": lock (sync) return Reply.Json(new { categories = categories.Select(c => new { id = c.Id, name = c.Name }) });
                case "/debug/reports": return ListReports(read());
                case ScreenshotPath: return UploadScreenshot(read());
                default: throw new Refusal(404, "no such path: " + path);
            }
        }

        #endregion

        #region Paths

        /// <summary>/debug/login/?version&amp;deviceId&amp;name&amp;type: a registered device gets its tester and error "";
        /// any other device gets allowed false and a non-empty error, which makes the client quit.</summary>
        Reply Login(RequestFields f)
        {
            string deviceId = f["deviceId"];
            lock (sync)
            {
                StoredTester tester;
                if (string.IsNullOrEmpty(deviceId) || !testers.TryGetValue(deviceId, out tester))
                    return Reply.Json(new { tester = (object)null, allowed = false, error = "device '" + deviceId + "' is not a registered tester" });
                tester.Name = f["name"];
                tester.LoggedIn = true;
                tester.LastSeen = DateTime.Now;
                return Reply.Json(new
                {
                    tester = new { id = tester.Id, allowed = true, internal_description = tester.Description },
                    allowed = true,
                    error = string.Empty
                });
            }
        }

        /// <summary>The logged-in tester of the request's deviceId and testerId, or a 403 refusal.</summary>
        StoredTester LoggedInTester(RequestFields f)
        {
            StoredTester tester;
            string deviceId = f["deviceId"];
            if (string.IsNullOrEmpty(deviceId) || !testers.TryGetValue(deviceId, out tester))
                throw new Refusal(403, "device '" + deviceId + "' is not a registered tester");
            if (!tester.LoggedIn) throw new Refusal(403, "device '" + deviceId + "' has not logged in");
            if (f.Int("testerId") != tester.Id) throw new Refusal(403, "tester id " + f["testerId"] + " does not belong to device '" + deviceId + "'");
            return tester;
        }

        /// <summary>/debug/session/?testerId&amp;deviceId: 200 {"error":""} keeps the session alive, else 403.</summary>
        Reply Session(RequestFields f)
        {
            lock (sync)
            {
                StoredTester tester = LoggedInTester(f);
                tester.LastSeen = DateTime.Now;
                return Reply.Json(new { error = string.Empty, testerId = tester.Id });
            }
        }

        /// <summary>/debug/report/?testerId&amp;deviceId&amp;versionId, form description and data: a report from a logged-in tester.</summary>
        Reply GameReport(RequestFields f)
        {
            lock (sync)
            {
                StoredTester tester = LoggedInTester(f);
                var report = Store(new StoredReport
                {
                    Name = f["description"] ?? string.Empty,
                    Text = f["description"] ?? string.Empty,
                    Author = string.IsNullOrEmpty(tester.Name) ? tester.DeviceId : tester.Name,
                    Version = f["versionId"],
                    Data = f["data"] ?? string.Empty,
                    DeviceId = tester.DeviceId,
                    TesterId = tester.Id
                });
                return Reply.Text("Report " + report.Id + " saved");
            }
        }

        /// <summary>/debug/report2/, form name, text, author, category, data, report_id, version, screenshots ("12,15").
        /// report_id 0 makes a report of a known category and needs a name; otherwise a comment on that report, needing text.</summary>
        Reply AddReport(RequestFields f)
        {
            int parentId = f.Int("report_id") ?? 0;
            int category = f.Int("category") ?? 0;
            var shots = new List<int>();
            foreach (string id in (f["screenshots"] ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int shot;
                if (!int.TryParse(id.Trim(), out shot)) throw new FormatException("screenshot id is not a number: " + id);
                shots.Add(shot);
            }
            lock (sync)
            {
                foreach (int shot in shots)
                    if (!screenshots.ContainsKey(shot)) throw new Refusal(400, "no screenshot " + shot);
                if (parentId != 0)
                {
                    StoredReport parent = Find(parentId);
                    if (parent == null) throw new Refusal(404, "no report " + parentId);
                    if (string.IsNullOrEmpty(f["text"])) throw new Refusal(400, "a comment needs a text");
                    category = parent.Category;
                }
                else
                {
                    if (string.IsNullOrEmpty(f["name"])) throw new Refusal(400, "a report needs a name");
                    if (categories.All(c => c.Id != category)) throw new Refusal(400, "no category " + category);
                }
                var report = Store(new StoredReport
                {
                    ParentId = parentId,
                    Category = category,
                    Name = f["name"] ?? string.Empty,
                    Text = f["text"] ?? string.Empty,
                    Author = f["author"] ?? string.Empty,
                    Version = f["version"],
                    Data = f["data"] ?? string.Empty,
                    Screenshots = shots
                });
                return Reply.Text((parentId == 0 ? "Report " : "Comment ") + report.Id + " saved");
            }
        }

        StoredReport Store(StoredReport report)
        {
            report.Id = nextReportId++;
            report.Date = DateTime.Now;
            reports.Add(report);
            return report;
        }

        StoredReport Find(int id)
        {
            return reports.FirstOrDefault(r => r.Id == id);
        }

        /// <summary>/debug/vote/, form report_id, status (1 votes, 0 withdraws), author.</summary>
        Reply Vote(RequestFields f)
        {
            int reportId = f.Int("report_id") ?? 0;
            int status = f.Int("status") ?? 1;
            string author = f["author"];
            if (status != 0 && status != 1) throw new Refusal(400, "a vote is 0 or 1, not " + status);
            if (string.IsNullOrEmpty(author)) throw new Refusal(400, "a vote needs an author");
            lock (sync)
            {
                StoredReport report = Find(reportId);
                if (report == null) throw new Refusal(404, "no report " + reportId);
                report.Voters.Remove(author);
                if (status == 1) report.Voters.Add(author);
                return Reply.Text("Vote saved: report " + report.Id + " has " + report.Voters.Count + " vote(s)");
            }
        }

        /// <summary>/debug/reports?subreports&amp;category: subreports not 0 lists the comments of that report; otherwise the
        /// top-level reports of the category (0: of all categories).</summary>
        Reply ListReports(RequestFields f)
        {
            int parentId = f.Int("subreports") ?? 0;
            int category = f.Int("category") ?? 0;
            lock (sync)
            {
                if (parentId != 0 && Find(parentId) == null) throw new Refusal(404, "no report " + parentId);
                var chosen = reports.Where(r => r.ParentId == parentId && (parentId != 0 || category == 0 || r.Category == category));
                return Reply.Json(new { reports = chosen.Select(ToJson).ToArray() });
            }
        }

        object ToJson(StoredReport r)
        {
            return new
            {
                id = r.Id,
                name = r.Name,
                text = HtmlSpecialChars(r.Text), // the client HTML-decodes the text before showing it
                author = r.Author,
                date = r.Date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                category = r.Category,
                important = r.Important,
                status = r.Status,
                votes = r.Voters.ToArray(),
                screenshots = r.Screenshots.Select(ScreenshotUrl).ToArray(),
                report_id = r.ParentId,
                version = r.Version,
                data = r.Data
            };
        }

        /// <summary>Escapes the five HTML-special characters only, so other text (accents included) stays readable.</summary>
        static string HtmlSpecialChars(string text)
        {
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&#39;");
        }

        /// <summary>/debug/screenshot, multipart form with the file field "screenshot"; replies the new id as text.</summary>
        Reply UploadScreenshot(RequestFields f)
        {
            UploadedFile file = f.File("screenshot");
            if (file == null) throw new Refusal(400, "no file in form field 'screenshot'");
            lock (sync)
            {
                var shot = new StoredScreenshot
                {
                    Id = nextScreenshotId++,
                    ContentType = string.IsNullOrEmpty(file.ContentType) ? "image/png" : file.ContentType,
                    Data = file.Data
                };
                screenshots[shot.Id] = shot;
                return Reply.Text(shot.Id.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>/debug/screenshot/{id}: the uploaded bytes.</summary>
        Reply ServeScreenshot(string id)
        {
            int number;
            StoredScreenshot shot = int.TryParse(id, out number) ? GetScreenshot(number) : null;
            if (shot == null) throw new Refusal(404, "no screenshot " + id);
            return new Reply { ContentType = shot.ContentType, Body = shot.Data };
        }

        #endregion
    }
}
