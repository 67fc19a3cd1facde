// Stand-in for the Unity engine's WWW: a real HTTP request (through HttpWebRequest) made on a worker thread;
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
            request = Task.Run(() => Fetch(url));
        }

        void Fetch(string url)
        {
            try
            {
                var web = (HttpWebRequest)WebRequest.Create(url);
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
    }
}
