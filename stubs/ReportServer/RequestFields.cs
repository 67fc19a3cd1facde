// Replacement for the bug-report server's request parsing: the fields of a request from its query string and
// its body, as application/x-www-form-urlencoded or multipart/form-data (with uploaded files).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace ReportServer
{
    /// <summary>An uploaded file of a multipart form.</summary>
    public class UploadedFile
    {
        public string ContentType;
        public byte[] Data;
    }

    /// <summary>Query and form fields of one request; a body field wins over a query field of the same name.</summary>
    public class RequestFields
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.Ordinal);
        readonly Dictionary<string, UploadedFile> files = new Dictionary<string, UploadedFile>(StringComparer.Ordinal);

        public static RequestFields Read(HttpListenerRequest request)
        {
            var fields = new RequestFields();
            fields.AddUrlEncoded(request.Url.Query.TrimStart('?'));
            if (!request.HasEntityBody) return fields;

            byte[] body;
            using (var memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                body = memory.ToArray();
            }
            string type = request.ContentType ?? string.Empty;
            if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
                fields.AddMultipart(body, Parameter(type, "boundary"));
            else
                fields.AddUrlEncoded(Encoding.UTF8.GetString(body));
            return fields;
        }

        public string this[string name]
        {
            get { string value; return values.TryGetValue(name, out value) ? value : null; }
        }

        public UploadedFile File(string name)
        {
            UploadedFile file;
            return files.TryGetValue(name, out file) ? file : null;
        }

        /// <summary>The field as a whole number; null when it is missing or empty, and a FormatException when it is not a number.</summary>
        public int? Int(string name)
        {
            string text = this[name];
            if (string.IsNullOrEmpty(text)) return null;
            int result;
            if (!int.TryParse(text.Trim(), out result))
                throw new FormatException("field '" + name + "' is not a whole number: " + text);
            return result;
        }

        void AddUrlEncoded(string text)
        {
            foreach (string pair in text.Split('&'))
            {
                if (pair.Length == 0) continue;
                int equals = pair.IndexOf('=');
                string name = WebUtility.UrlDecode(equals < 0 ? pair : pair.Substring(0, equals));
                values[name] = equals < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(equals + 1));
            }
        }

        void AddMultipart(byte[] body, string boundary)
        {
            if (string.IsNullOrEmpty(boundary)) throw new FormatException("multipart body without a boundary");
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
            byte[] headerEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
            int position = IndexOf(body, delimiter, 0);
            while (position >= 0)
            {
                int start = position + delimiter.Length;
                if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-') break; // closing delimiter
                int headersEnd = IndexOf(body, headerEnd, start);
                if (headersEnd < 0) break;
                int next = IndexOf(body, delimiter, headersEnd + headerEnd.Length);
                if (next < 0) throw new FormatException("multipart body is cut off");
                int dataEnd = next - 2; // the CRLF before the delimiter belongs to it
                int dataStart = headersEnd + headerEnd.Length;
                byte[] data = new byte[Math.Max(0, dataEnd - dataStart)];
                Array.Copy(body, dataStart, data, 0, data.Length);
                AddPart(Encoding.UTF8.GetString(body, start, headersEnd - start), data);
                position = next;
            }
        }

        void AddPart(string headers, byte[] data)
        {
            string disposition = null, type = null;
            foreach (string line in headers.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                int colon = line.IndexOf(':');
                if (colon < 0) continue;
                string key = line.Substring(0, colon).Trim();
                string value = line.Substring(colon + 1).Trim();
                if (key.Equals("Content-Disposition", StringComparison.OrdinalIgnoreCase)) disposition = value;
                else if (key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) type = value;
            }
            string name = disposition == null ? null : Parameter(disposition, "name");
            if (name == null) return;
            if (Parameter(disposition, "filename") != null)
                files[name] = new UploadedFile { ContentType = type, Data = data };
            else
                values[name] = Encoding.UTF8.GetString(data);
        }

        /// <summary>A parameter of a header value such as 'form-data; name="x"' or 'multipart/form-data; boundary=y'.</summary>
        static string Parameter(string header, string key)
        {
            foreach (string piece in header.Split(';'))
            {
                string part = piece.Trim();
                int equals = part.IndexOf('=');
                if (equals < 0 || !part.Substring(0, equals).Trim().Equals(key, StringComparison.OrdinalIgnoreCase)) continue;
                string value = part.Substring(equals + 1).Trim();
                if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"') value = value.Substring(1, value.Length - 2);
                return value;
            }
            return null;
        }

        static int IndexOf(byte[] haystack, byte[] needle, int from)
        {
            for (int i = from; i <= haystack.Length - needle.Length; i++)
            {
                int j = 0;
                while (j < needle.Length && haystack[i + j] == needle[j]) j++;
                if (j == needle.Length) return i;
            }
            return -1;
        }
    }
}
