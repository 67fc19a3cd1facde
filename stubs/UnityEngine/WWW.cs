// Stand-in for the Unity engine's WWW: a real HTTP request (through HttpWebRequest) made on a worker thread,
// a POST when a form is given;
// yielding it waits until the answer or the error is in. The device holds no asset bundles.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        readonly Task request;
        byte[] body = new byte[0];
        string failure;

        public WWW(string url)
        {
            request = Task.Run(() => Fetch(url, null));
        }

        public WWW(string url, WWWForm form)
        {
            request = Task.Run(() => Fetch(url, form));
        }

        void Fetch(string url, WWWForm form)
        {
            try
            {
                var web = (HttpWebRequest)WebRequest.Create(url);
                if (form != null)
                {
                    var data = form.Body();
                    web.Method = "POST";
                    web.ContentType = form.ContentType;
                    using (var stream = web.GetRequestStream()) stream.Write(data, 0, data.Length);
                }
                using (var response = web.GetResponse())
                using (var stream = response.GetResponseStream())
                using (var memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    body = memory.ToArray();
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
        }

        public bool isDone { get { return request.IsCompleted; } }

        public override bool keepWaiting { get { return !isDone; } }

        public string error { get { return isDone ? failure : null; } }

        public string text { get { return isDone ? Encoding.UTF8.GetString(body) : string.Empty; } }

        public AssetBundle assetBundle { get { return null; } }

        public Texture2D texture { get { return isDone ? Texture2D.FromFile(body) : new Texture2D(8, 8); } }
    }
}
