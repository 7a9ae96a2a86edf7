// Stand-in for UnityEngine.WWW and WWWForm: http(s) through HttpClient in the background, file:// URLs and plain paths read from disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		byte[] body;
		string err;
		volatile bool done;
		Dictionary<string, string> headers = new Dictionary<string, string>();

		public WWW(string url)
		{
			this.url = url;
			if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
			{
				Task.Run(() => Fetch(url));
				return;
			}
			string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
			try
			{
				body = File.ReadAllBytes(path);
			}
			catch (Exception e)
			{
				err = "Couldn't open file " + path + ": " + e.Message;
			}
			done = true;
		}

		async Task Fetch(string url)
		{
			try
			{
				using (HttpResponseMessage r = await client.GetAsync(url))
				{
					body = await r.Content.ReadAsByteArrayAsync();
					Dictionary<string, string> h = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					foreach (KeyValuePair<string, IEnumerable<string>> p in r.Headers.Concat(r.Content.Headers)) h[p.Key.ToUpperInvariant()] = string.Join(", ", p.Value);
					h["STATUS"] = "HTTP/" + r.Version + " " + (int)r.StatusCode + " " + r.ReasonPhrase;
					headers = h;
					if (!r.IsSuccessStatusCode) err = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				err = e.Message;
			}
			done = true;
		}

		public string url { get; private set; }
		public bool isDone { get { return done; } }
		/// <summary>
		/// Only 0 or 1 here, whereas Unity's progress rises through fractions while a download
		/// runs.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }
		public string error { get { return done ? err : null; } }
		public byte[] bytes { get { return done ? body : null; } }
		public string text { get { return done && body != null ? Encoding.UTF8.GetString(body) : ""; } }
		public Dictionary<string, string> responseHeaders { get { return headers; } }
		public Texture2D texture
		{
			get
			{
				// Data that is not PNG or JPEG leaves a plain 2x2 texture here, whereas Unity
				// returns a small question-mark image.
				Texture2D t = new Texture2D(2, 2);
				if (bytes != null) t.LoadImage(bytes);
				return t;
			}
		}
		public Texture2D textureNonReadable { get { return texture; } }

		/// <summary>
		/// Empty here, so a fetch keeps running, whereas Unity's Dispose stops a download in
		/// progress.
		/// </summary>
		public void Dispose() { }

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
		/// <summary>
		/// The encoding argument is ignored here and UTF-8 is used, whereas Unity escapes with the
		/// encoding given.
		/// </summary>
		public static string EscapeURL(string s, Encoding e) { return WebUtility.UrlEncode(s); }
	}

	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		readonly List<KeyValuePair<string, byte[]>> files = new List<KeyValuePair<string, byte[]>>();
		readonly string boundary = Guid.NewGuid().ToString("N");

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents) { files.Add(new KeyValuePair<string, byte[]>(fieldName, contents)); }

		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=" + boundary } }; }
		}
		public byte[] data
		{
			get
			{
				if (files.Count == 0) return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value))));
				MemoryStream body = new MemoryStream();
				Action<string> text = t => { byte[] b = Encoding.UTF8.GetBytes(t); body.Write(b, 0, b.Length); };
				foreach (KeyValuePair<string, string> f in fields) text("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n");
				foreach (KeyValuePair<string, byte[]> f in files)
				{
					text("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"; filename=\"file.dat\"\r\nContent-Type: application/octet-stream\r\n\r\n");
					body.Write(f.Value, 0, f.Value.Length);
					text("\r\n");
				}
				text("--" + boundary + "--\r\n");
				return body.ToArray();
			}
		}
	}
}
