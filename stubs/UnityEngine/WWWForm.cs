// Stand-in for the Unity engine's WWWForm: fields are posted url-encoded, or as multipart form data
// once binary data is added.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly List<KeyValuePair<string, byte[]>> files = new List<KeyValuePair<string, byte[]>>();
        readonly List<string> fileNames = new List<string>(), mimeTypes = new List<string>();
        readonly string boundary = "----form" + Guid.NewGuid().ToString("N");

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty)); }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        /// <summary>
        /// A null fileName or mimeType is stored and written as it is in this stub, giving an empty
        /// filename or Content-Type in its part, whereas Unity puts in the field name plus ".dat"
        /// and "application/octet-stream".
        /// </summary>
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            files.Add(new KeyValuePair<string, byte[]>(fieldName, contents));
            fileNames.Add(fileName);
            mimeTypes.Add(mimeType);
        }

        internal string ContentType
        {
            get { return files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=" + boundary; }
        }

        internal byte[] Body()
        {
            if (files.Count == 0)
            {
                var parts = new List<string>();
                foreach (var f in fields) parts.Add(WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value));
                return Encoding.UTF8.GetBytes(string.Join("&", parts));
            }
            var body = new MemoryStream();
            Action<string> write = text => { var b = Encoding.UTF8.GetBytes(text); body.Write(b, 0, b.Length); };
            foreach (var f in fields)
                write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n");
            for (int i = 0; i < files.Count; i++)
            {
                write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + files[i].Key + "\"; filename=\"" + fileNames[i]
                      + "\"\r\nContent-Type: " + mimeTypes[i] + "\r\n\r\n");
                body.Write(files[i].Value, 0, files[i].Value.Length);
                write("\r\n");
            }
            write("--" + boundary + "--\r\n");
            return body.ToArray();
        }
    }
}
