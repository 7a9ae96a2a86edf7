// Stand-in for the game's own REST server: an HttpListener on 127.0.0.1 that routes the BS* service calls to in-memory state and serves the remote-config files from a folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace StubServers
{
	public partial class GameServer : IDisposable
	{
		class Fail : Exception
		{
			public int Status;
			public Fail(int status, string message) : base(message) { Status = status; }
		}

		class Call
		{
			public string Method;
			public string Host;
			public string[] Path;
			public Dictionary<string, string> Query = new Dictionary<string, string>();
			public Dictionary<string, object> Body = new Dictionary<string, object>();
			public HttpListenerRequest Request;
			public Dictionary<string, string> Headers = new Dictionary<string, string>();
			public int Status = 200;
			public string ContentType = "application/json";
			public byte[] Bytes;

			public string Header(string name)
			{
				string v = Request.Headers[name];
				return string.IsNullOrEmpty(v) ? null : v;
			}

			public string Str(string key)
			{
				object v;
				return Body.TryGetValue(key, out v) && v != null ? Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture) : null;
			}

			public long? Long(string key)
			{
				object v;
				if (!Body.TryGetValue(key, out v) || v == null)
				{
					return null;
				}
				try
				{
					return Convert.ToInt64(v, System.Globalization.CultureInfo.InvariantCulture);
				}
				catch (Exception)
				{
					throw new Fail(400, "Invalid value for " + key);
				}
			}
		}

		readonly HttpListener listener;
		readonly object sync = new object();
		readonly Random random = new Random();

		public int Port { get; private set; }
		public string ContentDir { get; private set; }
		public string HostAndPort { get { return "127.0.0.1:" + Port; } }
		public string BaseUrl { get { return "http://" + HostAndPort; } }

		GameServer(HttpListener listener, int port, string contentDir, string stateFile)
		{
			this.listener = listener;
			Port = port;
			ContentDir = contentDir == null ? null : System.IO.Path.GetFullPath(contentDir);
			seasonEnd = DateTime.UtcNow + SeasonLength;
			this.stateFile = stateFile;
			Load();
		}

		public static GameServer Start(int port = 0, string contentDir = null, string stateFile = null)
		{
			for (int attempt = 0; ; attempt++)
			{
				int p = port;
				if (p == 0)
				{
					TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
					probe.Start();
					p = ((IPEndPoint)probe.LocalEndpoint).Port;
					probe.Stop();
				}
				HttpListener l = new HttpListener();
				l.Prefixes.Add("http://127.0.0.1:" + p + "/");
				l.Prefixes.Add("http://localhost:" + p + "/");
				try
				{
					l.Start();
				}
				catch (HttpListenerException)
				{
					l.Close();
					if (port != 0 || attempt >= 10)
					{
						throw;
					}
					continue;
				}
				GameServer server = new GameServer(l, p, contentDir, stateFile);
				Thread thread = new Thread(server.Loop);
				thread.IsBackground = true;
				thread.Name = "GameServer";
				thread.Start();
				return server;
			}
		}

		public void Stop()
		{
			try
			{
				listener.Close();
			}
			catch (Exception)
			{
			}
		}

		public void Dispose()
		{
			Stop();
		}

		void Loop()
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
			}
		}

		void Serve(HttpListenerContext ctx)
		{
			Call call = new Call();
			call.Request = ctx.Request;
			call.Method = ctx.Request.HttpMethod.ToUpperInvariant();
			call.Host = ctx.Request.Headers["Host"] ?? HostAndPort;
			try
			{
				string raw = ctx.Request.RawUrl ?? "/";
				int q = raw.IndexOf('?');
				string path = q >= 0 ? raw.Substring(0, q) : raw;
				if (q >= 0)
				{
					foreach (string pair in raw.Substring(q + 1).Split('&', StringSplitOptions.RemoveEmptyEntries))
					{
						int eq = pair.IndexOf('=');
						call.Query[Unescape(eq >= 0 ? pair.Substring(0, eq) : pair)] = eq >= 0 ? Unescape(pair.Substring(eq + 1)) : string.Empty;
					}
				}
				List<string> segs = new List<string>();
				foreach (string s in path.TrimEnd('/').Split('/'))
				{
					segs.Add(Unescape(s));
				}
				segs.RemoveAt(0);
				call.Path = segs.ToArray();
				if (!ServeFile(call))
				{
					ReadBody(call);
					lock (sync)
					{
						try
						{
							Route(call);
						}
						finally
						{
							Save();
						}
					}
				}
			}
			catch (Fail f)
			{
				Error(call, f.Status, f.Message);
			}
			catch (Exception e)
			{
				Error(call, 500, e.Message);
			}
			try
			{
				HttpListenerResponse resp = ctx.Response;
				resp.StatusCode = call.Status;
				foreach (KeyValuePair<string, string> h in call.Headers)
				{
					resp.Headers[h.Key] = h.Value;
				}
				byte[] bytes = call.Bytes ?? new byte[0];
				resp.ContentType = call.ContentType;
				resp.ContentLength64 = bytes.Length;
				if (call.Method != "HEAD")
				{
					resp.OutputStream.Write(bytes, 0, bytes.Length);
				}
				resp.Close();
			}
			catch (Exception)
			{
			}
		}

		static string Unescape(string s)
		{
			return Uri.UnescapeDataString(s.Replace('+', ' '));
		}

		static void Error(Call call, int status, string message)
		{
			call.Status = status;
			call.Headers.Clear();
			call.Headers["X-Error"] = message;
			Reply(call, new Dictionary<string, object> { { "Error", message } });
		}

		static void Reply(Call call, object json)
		{
			call.ContentType = "application/json";
			call.Bytes = JsonSerializer.SerializeToUtf8Bytes(json);
		}

		bool ServeFile(Call call)
		{
			if (ContentDir == null || (call.Method != "GET" && call.Method != "HEAD") || call.Path.Length == 0 || Array.IndexOf(call.Path, string.Empty) >= 0)
			{
				return false;
			}
			string file = System.IO.Path.GetFullPath(System.IO.Path.Combine(ContentDir, string.Join("/", call.Path)));
			if (!file.StartsWith(ContentDir + System.IO.Path.DirectorySeparatorChar, StringComparison.Ordinal) || !File.Exists(file))
			{
				return false;
			}
			call.Bytes = File.ReadAllBytes(file);
			switch (System.IO.Path.GetExtension(file).ToLowerInvariant())
			{
				case ".json":
					call.ContentType = "application/json";
					break;
				case ".txt":
				case ".csv":
				case ".xml":
					call.ContentType = "text/plain";
					break;
				default:
					call.ContentType = "application/octet-stream";
					break;
			}
			return true;
		}

		static void ReadBody(Call call)
		{
			if (!call.Request.HasEntityBody)
			{
				return;
			}
			byte[] data;
			using (MemoryStream ms = new MemoryStream())
			{
				call.Request.InputStream.CopyTo(ms);
				data = ms.ToArray();
			}
			if (data.Length == 0)
			{
				return;
			}
			// The client's own JSON library reads the body, as the client writes it.
			call.Body = MiniJSON.Json.Deserialize(Encoding.UTF8.GetString(data)) as Dictionary<string, object> ?? throw new Fail(400, "Body must be a JSON object");
		}

		static string Time(DateTime utc)
		{
			return utc.ToString("yyyy-MM-ddTHH:mm:ss.ffffff", System.Globalization.CultureInfo.InvariantCulture);
		}

		string NewId()
		{
			return Guid.NewGuid().ToString();
		}

		string NewToken()
		{
			byte[] b = new byte[16];
			random.NextBytes(b);
			return Convert.ToHexString(b).ToLowerInvariant();
		}

		static void Need(bool ok, int status, string message)
		{
			if (!ok)
			{
				throw new Fail(status, message);
			}
		}

		void Route(Call call)
		{
			string[] p = call.Path;
			string m = call.Method;
			int n = p.Length;
			string r = n < 2 ? string.Empty : p[1];
			if (n == 2 && r == "user" && m == "POST")
			{
				CreateUser(call);
			}
			else if (n == 2 && r == "user" && m == "GET")
			{
				Reply(call, PublicJson(FindUser(call.Query)));
			}
			else if (n == 2 && r == "user" && m == "PUT")
			{
				Need(call.Query.Count > 0, 400, "UserUniq or UserId required");
				Login(call, FindUser(call.Query));
			}
			else if (n == 3 && r == "user" && m == "GET")
			{
				Reply(call, PublicJson(UserByUuid(p[2])));
			}
			else if (n == 3 && r == "user" && m == "PUT")
			{
				PutUser(call, UserByUuid(p[2]));
			}
			else if (n == 2 && r == "users" && m == "GET")
			{
				ListUsers(call, false);
			}
			else if (n == 3 && r == "users" && p[2] == "matchmaking" && m == "GET")
			{
				ListUsers(call, true);
			}
			else if (n == 2 && r == "password" && m == "POST")
			{
				ResetPassword(call);
			}
			else if (n >= 4 && r == "user")
			{
				User u = Authorize(call, p[2]);
				string what = p[3];
				if (what == "game" && n == 4 && m == "POST")
				{
					CreateGame(call, u);
				}
				else if (what == "games" && n == 4 && m == "GET")
				{
					ListGames(call, u);
				}
				else if (what == "game" && n == 5 && m == "PUT")
				{
					UpdateGame(call, u, GameOf(u, p[4]));
				}
				else if (what == "game" && n == 5 && m == "DELETE")
				{
					DeleteGame(call, u, GameOf(u, p[4]));
				}
				else if (what == "game" && n == 6 && p[5] == "notify" && m == "POST")
				{
					NotifyGame(call, u, GameOf(u, p[4]));
				}
				else if (what == "game" && n == 6 && p[5] == "data" && m == "GET")
				{
					Game g = GameOf(u, p[4]);
					call.ContentType = "text/plain";
					call.Bytes = Encoding.UTF8.GetBytes(g.Data ?? string.Empty);
				}
				else if (what == "friends" && n == 4 && m == "POST")
				{
					AddFriend(call, u);
				}
				else if (what == "friends" && n == 4 && m == "GET")
				{
					ListFriends(call, u);
				}
				else if (what == "friends" && n == 5 && m == "DELETE")
				{
					DeleteFriend(call, u, p[4]);
				}
				else if (what == "friendids" && n == 4 && m == "POST")
				{
					SubmitFriendIds(call, u);
				}
				else if (what == "event" && n == 4 && m == "GET")
				{
					ListEvents(call);
				}
				else if (what == "event" && n == 4 && m == "POST")
				{
					PostEvent(call, u);
				}
				else if (what == "leaderboard" && n == 4 && m == "GET")
				{
					GetLeaderboard(call, u, call.Query.ContainsKey("AroundMe") && call.Query["AroundMe"] == "1");
				}
				else if (what == "leaderboard" && n == 4 && m == "POST")
				{
					UpdateLeaderboard(call, u);
				}
				else if (what == "elo" && n == 4 && m == "GET")
				{
					GetElo(call, u);
				}
				else if (what == "elo" && n == 4 && m == "POST")
				{
					UpdateElo(call, u);
				}
				else if (what == "arena" && n == 4 && m == "POST")
				{
					PostArena(call, u);
				}
				else if (what == "feedback" && n == 4 && m == "POST")
				{
					Feedback.Add(new FeedbackEntry(u.Uuid, call.Str("Message") ?? string.Empty, DateTime.UtcNow));
					Reply(call, new Dictionary<string, object>());
				}
				else
				{
					throw new Fail(404, "No such route");
				}
			}
			else if (n == 2 && r == "event" && m == "GET")
			{
				ListEvents(call);
			}
			else if (n == 2 && r == "leaderboard" && m == "GET")
			{
				GetLeaderboard(call, SecretUser(call), false);
			}
			else if (n == 2 && r == "elo" && m == "GET")
			{
				GetElo(call, null);
			}
			else if (n == 2 && r == "arenacheaters" && m == "POST")
			{
				Need(SecretUser(call) != null, 401, "Invalid secret");
				PostCheaters(call);
			}
			else
			{
				throw new Fail(404, "No such route");
			}
		}
	}
}
