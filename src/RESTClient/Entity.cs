/*
 * Holds the parts of an HTTP message that requests share: protocol string, headers and body.
 * Headers are kept under lowercased, trimmed names, each with a list of values, and the body is a
 * stream that is replaced whole through the Text or Bytes properties. The static version strings
 * and CRLF bytes are shared with subclasses that build the request.
 */
using System.Text;
using System.IO;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace RESTClient
{
    public class Entity
    {
        /// <summary>
        /// Assigned only as a MemoryStream by the setters below, and the getters rely on that.
        /// </summary>
        protected Stream body;
        public System.Exception error;

        public int bufferSize = 4096;
        public string protocol = "HTTP/1.1";
        public Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>();
        public Entity()
        {
        }
        protected static string unityVersion = Application.unityVersion;
        /// <summary>
        /// Parentheses are stripped because the value is placed inside parentheses in the
        /// User-Agent header.
        /// </summary>
        protected static string osVersion = SystemInfo.operatingSystem.Replace("(", string.Empty).Replace(")", string.Empty);
        protected static byte[] CRLF = new byte[] { 13, 10 };
        /// <summary>
        /// Reads the body back as UTF-8 text; with no body it returns an empty string.
        /// </summary>
        public virtual string Text
        {
            get
            {
                if (body == null)
                {
                    return string.Empty;
                }
                return Encoding.UTF8.GetString((body as MemoryStream).ToArray());
            }
            set
            {
                body = new MemoryStream(Encoding.UTF8.GetBytes(value));
            }
        }
        public virtual byte[] Bytes
        {
            get
            {
                if (body == null)
                {
                    return new byte[0];
                }
                return (body as MemoryStream).ToArray();
            }
            set
            {
                body = new MemoryStream(value);
            }
        }
        public void AddHeader(string key, string value)
        {
            // Names are normalized, so "Content-Type" and " content-type" share one entry; this
            // adds a value without removing earlier ones.
            key = key.ToLower().Trim();
            if (!headers.ContainsKey(key))
            {
                headers[key] = new List<string>();
            }
            headers[key].Add(value);
        }
        /// <summary>
        /// Replaces every earlier value for the name with this single one.
        /// </summary>
        public void SetHeader(string key, string value)
        {
            key = key.ToLower().Trim();
            headers[key] = new List<string>();
            headers[key].Add(value);
        }
        /// <summary>
        /// Returns a complete header line such as "host: example.com", with the lowercased name and
        /// values joined by commas, or an empty string when the name is absent.
        /// </summary>
        public string GetHeader(string key)
        {
            key = key.ToLower().Trim();
            if (!headers.ContainsKey(key))
            {
                return string.Empty;
            }
            return key + ": " + string.Join(",", headers[key].ToArray());
        }
        /// <summary>
        /// Same lookup as GetHeader but returns only the comma-joined values, without the name.
        /// </summary>
        public string GetHeaderRaw(string key)
        {
            key = key.ToLower().Trim();
            if (!headers.ContainsKey(key))
            {
                return string.Empty;
            }
            return string.Join(",", headers[key].ToArray());
        }
        /// <summary>
        /// One formatted line per header name, in dictionary order.
        /// </summary>
        public List<string> GetHeaders()
        {
            List<string> headerList = new List<string>();
            foreach (string key in headers.Keys)
            {
                headerList.Add(GetHeader(key));
            }
            return headerList;
        }

    }
}
