using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Ionic.Zlib;

namespace RESTClient
{
	/// <summary>
	/// An HTTP/1.1 response read from the connection: the status line, the headers (Set-Cookie goes
	/// into the client's cookie jar), and the body by Content-Length, chunked transfer or up to the
	/// end of the connection, un-gzipped when the server says so.
	/// </summary>
	public class Response : Entity
	{
		public int status = 200;
		public string message = "OK";
		public Request request;

		public Response(Request request, Stream stream)
		{
			this.request = request;
			ReadFromStream(stream);
		}

		/// <summary>The body as a JSON object, or null when it is not one.</summary>
		public Dictionary<string, object> Object
		{
			get { return MiniJSON.Json.Deserialize(Text) as Dictionary<string, object>; }
		}

		/// <summary>The body as a JSON array, or null when it is not one.</summary>
		public List<object> Array
		{
			get { return MiniJSON.Json.Deserialize(Text) as List<object>; }
		}

		static string ReadLine(Stream stream)
		{
			List<byte> line = new List<byte>();
			int b;
			while ((b = stream.ReadByte()) != -1)
			{
				if (b == '\n') break;
				if (b != '\r') line.Add((byte)b);
			}
			if (b == -1 && line.Count == 0) return null;
			return Encoding.ASCII.GetString(line.ToArray());
		}

		static void ReadExactly(Stream from, Stream to, int count)
		{
			byte[] buffer = new byte[4096];
			while (count > 0)
			{
				int read = from.Read(buffer, 0, Math.Min(buffer.Length, count));
				if (read <= 0) throw new ParseResponseException("Connection closed before the body ended");
				to.Write(buffer, 0, read);
				count -= read;
			}
		}

		protected void ReadFromStream(Stream stream)
		{
			string statusLine = ReadLine(stream);
			if (statusLine == null) throw new ParseResponseException("No response");
			string[] parts = statusLine.Split(new[] { ' ' }, 3);
			int code;
			if (parts.Length < 2 || !parts[0].StartsWith("HTTP/") || !int.TryParse(parts[1], out code))
				throw new ParseResponseException("Bad status line: " + statusLine);
			protocol = parts[0];
			status = code;
			message = parts.Length > 2 ? parts[2] : string.Empty;

			string line;
			while (!string.IsNullOrEmpty(line = ReadLine(stream)))
			{
				int colon = line.IndexOf(':');
				if (colon <= 0) throw new ParseResponseException("Bad header: " + line);
				string name = line.Substring(0, colon), value = line.Substring(colon + 1).Trim();
				AddHeader(name, value);
				if (name.Trim().ToLower() == "set-cookie" && RESTClient.Instance != null)
					RESTClient.Instance.CookieJar.SetCookies(request.uri, value);
			}

			MemoryStream raw = new MemoryStream();
			if (GetHeaderRaw("transfer-encoding").ToLower().Contains("chunked"))
			{
				while (true)
				{
					string sizeLine = ReadLine(stream);
					if (sizeLine == null) throw new ParseResponseException("Connection closed inside a chunked body");
					int size = int.Parse(sizeLine.Split(';')[0].Trim(), NumberStyles.HexNumber);
					if (size == 0)
					{
						while (!string.IsNullOrEmpty(ReadLine(stream))) { }
						break;
					}
					ReadExactly(stream, raw, size);
					ReadLine(stream);
				}
			}
			else if (GetHeaderRaw("content-length") != string.Empty)
			{
				ReadExactly(stream, raw, int.Parse(GetHeaderRaw("content-length")));
			}
			else
			{
				stream.CopyTo(raw);
			}

			if (GetHeaderRaw("content-encoding").ToLower().Contains("gzip"))
				Bytes = GZipStream.UncompressBuffer(raw.ToArray());
			else
				Bytes = raw.ToArray();
		}
	}
}
