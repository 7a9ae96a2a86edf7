// Stand-in for the HTTP library's Request: sends real HTTP through HttpClient on a background task; callers poll isDone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace HTTP
{
	public class Request
	{
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false, AllowAutoRedirect = true }) { Timeout = TimeSpan.FromMinutes(2) };

		public string method;
		public Uri uri;
		public byte[] Bytes;
		public Headers headers = new Headers();
		public bool useCache = true;
		public Response response;
		public Exception exception;

		volatile bool done;
		volatile int generation;
		float progress;

		public Request(string method, string uri)
		{
			this.method = method;
			this.uri = new Uri(uri);
		}

		public Request(string uri, WWWForm form) : this("POST", uri)
		{
			Bytes = form.data;
			foreach (KeyValuePair<string, string> h in form.headers)
			{
				headers.Set(h.Key, h.Value);
			}
		}

		public bool isDone
		{
			get { return done; }
		}

		public float Progress
		{
			get { return done ? 1f : progress; }
		}

		public void Send()
		{
			done = false;
			progress = 0f;
			response = null;
			exception = null;
			int sent = ++generation;
			Task.Run(() => Run(sent));
		}

		// A resend replaces the earlier attempt, whose late answer is dropped.
		async Task Run(int sent)
		{
			try
			{
				using (HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(method), uri))
				{
					if (Bytes != null)
					{
						msg.Content = new ByteArrayContent(Bytes);
					}
					foreach (string key in headers.Keys)
					{
						if (string.Equals(key, "Content-Length", StringComparison.OrdinalIgnoreCase))
						{
							continue;
						}
						List<string> values = headers.GetAll(key);
						if (!msg.Headers.TryAddWithoutValidation(key, values) && msg.Content != null)
						{
							msg.Content.Headers.Remove(key);
							msg.Content.Headers.TryAddWithoutValidation(key, values);
						}
					}
					if (!useCache)
					{
						msg.Headers.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue { NoCache = true };
					}
					using (HttpResponseMessage res = await client.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead))
					{
						Response r = new Response();
						r.status = (int)res.StatusCode;
						foreach (KeyValuePair<string, IEnumerable<string>> h in res.Headers)
						{
							foreach (string v in h.Value)
							{
								r.headers.Add(h.Key, v);
							}
						}
						foreach (KeyValuePair<string, IEnumerable<string>> h in res.Content.Headers)
						{
							r.headers.Add(h.Key, string.Join(", ", h.Value));
						}
						long? length = res.Content.Headers.ContentLength;
						using (Stream body = await res.Content.ReadAsStreamAsync())
						using (MemoryStream ms = new MemoryStream())
						{
							byte[] buffer = new byte[16384];
							int n;
							while ((n = await body.ReadAsync(buffer, 0, buffer.Length)) > 0)
							{
								ms.Write(buffer, 0, n);
								if (length.HasValue && length.Value > 0 && sent == generation)
								{
									progress = (float)ms.Length / length.Value;
								}
							}
							r.Bytes = ms.ToArray();
						}
						if (sent == generation)
						{
							response = r;
						}
					}
				}
			}
			catch (Exception e)
			{
				if (sent == generation)
				{
					exception = e;
				}
			}
			if (sent == generation)
			{
				done = true;
			}
		}
	}
}
