// Stand-in for Facebook's servers behind the Prime31 plugin: the user that GAME_FACEBOOK_USER names ("First Last;Friend One;..."; read again when it changes, as another phone's account), its friends, its page likes, the scores posted and the shares and app requests sent, answering Graph and FQL requests in Graph's shapes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Prime31
{
	internal static class FacebookGraph
	{
		sealed class Person
		{
			internal string id, name, firstName, lastName;
		}

		sealed class Store
		{
			public Dictionary<string, long> scores { get; set; } = new Dictionary<string, long>();
			public List<string> likes { get; set; } = new List<string>();
			public List<Dictionary<string, string>> posts { get; set; } = new List<Dictionary<string, string>>();
		}

		static List<Person> people;
		static string peopleSetting;
		static Store store;
		static string token;

		internal static string AccessToken
		{
			get { return token; }
		}

		static List<Person> People
		{
			get
			{
				string setting = Environment.GetEnvironmentVariable("GAME_FACEBOOK_USER");
				if (people == null || setting != peopleSetting)
				{
					people = new List<Person>();
					peopleSetting = setting;
					foreach (string entry in (setting ?? string.Empty).Split(';'))
					{
						if (entry.Trim().Length > 0)
						{
							people.Add(MakePerson(entry.Trim()));
						}
					}
				}
				return people;
			}
		}

		static Person MakePerson(string name)
		{
			Person p = new Person();
			p.name = name;
			int space = name.IndexOf(' ');
			p.firstName = space < 0 ? name : name.Substring(0, space);
			p.lastName = space < 0 ? string.Empty : name.Substring(space + 1).Trim();
			ulong hash = 14695981039346656037UL;
			foreach (char c in name.ToLowerInvariant())
			{
				hash = (hash ^ c) * 1099511628211UL;
			}
			// Ids come from a hash of the lowercased name, giving 15 digits from 100000000000000
			// to 999999999999999, unlike Facebook, which assigns them: a name gets the same id on
			// every run, and two names differing only in case share one.
			p.id = (100000000000000UL + hash % 900000000000000UL).ToString(CultureInfo.InvariantCulture);
			return p;
		}

		static string StorePath
		{
			get { return Path.Combine(Application.persistentDataPath, "facebook.json"); }
		}

		static Store Data
		{
			get
			{
				if (store == null)
				{
					store = File.Exists(StorePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(StorePath)) : new Store();
				}
				return store;
			}
		}

		static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(StorePath));
			File.WriteAllText(StorePath, JsonSerializer.Serialize(store));
		}

		internal static string Login()
		{
			if (People.Count == 0)
			{
				return "Login failed: no Facebook account on this device (GAME_FACEBOOK_USER is not set)";
			}
			// The token is a fresh random hex string held only in memory, so each run starts
			// signed out, unlike the Facebook SDK, which keeps its session between runs.
			token = Guid.NewGuid().ToString("N");
			Debug.Log("Facebook: " + People[0].name + " logged in");
			return null;
		}

		internal static void Logout()
		{
			token = null;
		}

		internal static void Compose(string kind, Dictionary<string, object> parameters)
		{
			bool success = token != null;
			Debug.Log("Facebook: " + kind + " dialog " + (success ? "sent " + Describe(parameters) : "cancelled, not logged in"));
			if (success)
			{
				Dictionary<string, string> post = new Dictionary<string, string> { { "kind", kind }, { "from", People[0].id } };
				foreach (KeyValuePair<string, object> pair in parameters)
				{
					post[pair.Key] = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
				}
				Data.posts.Add(post);
				Save();
			}
			SdkDispatch.Later(() => FacebookManager.RaiseComposerCompleted(success));
		}

		internal static object Answer(string path, HTTPVerb verb, Dictionary<string, object> parameters, out string error)
		{
			error = null;
			if (token == null)
			{
				error = "An active access token must be used to query information about the current user.";
				return null;
			}
			Dictionary<string, string> args = new Dictionary<string, string>();
			string route = path.Trim('/');
			int query = route.IndexOf('?');
			if (query >= 0)
			{
				foreach (string pair in route.Substring(query + 1).Split('&'))
				{
					int eq = pair.IndexOf('=');
					if (eq > 0)
					{
						args[Uri.UnescapeDataString(pair.Substring(0, eq))] = Uri.UnescapeDataString(pair.Substring(eq + 1));
					}
				}
				route = route.Substring(0, query);
			}
			if (parameters != null)
			{
				foreach (KeyValuePair<string, object> pair in parameters)
				{
					args[pair.Key] = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
				}
			}
			if (route.Length > 1 && route[0] == 'v' && char.IsDigit(route[1]) && route.IndexOf('/') > 0)
			{
				route = route.Substring(route.IndexOf('/') + 1);
			}
			string fields;
			args.TryGetValue("fields", out fields);
			Person me = People[0];
			string[] parts = route.Split('/');
			if (parts[0] == me.id)
			{
				parts[0] = "me";
			}
			string at = string.Join("/", parts, 0, Math.Min(2, parts.Length));
			if (verb == HTTPVerb.GET && parts.Length == 1 && at == "me")
			{
				return Fields(me, fields, true);
			}
			if (verb == HTTPVerb.GET && at == "me/friends")
			{
				JsonArray friends = new JsonArray();
				for (int i = 1; i < People.Count; i++)
				{
					friends.Add(Fields(People[i], fields, false));
				}
				return new JsonObject { { "data", friends }, { "summary", new JsonObject { { "total_count", (long)friends.Count } } } };
			}
			if (at == "me/scores" && verb == HTTPVerb.GET)
			{
				JsonArray list = new JsonArray();
				long score;
				if (Data.scores.TryGetValue(me.id, out score))
				{
					list.Add(new JsonObject { { "user", new JsonObject { { "id", me.id }, { "name", me.name } } }, { "score", score } });
				}
				return new JsonObject { { "data", list } };
			}
			if (at == "me/scores" && verb == HTTPVerb.POST)
			{
				long score;
				string value;
				if (!args.TryGetValue("score", out value) || !long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out score))
				{
					error = "(#100) The parameter score is required";
					return null;
				}
				Data.scores[me.id] = score;
				Save();
				return true;
			}
			if (at == "me/likes" && verb == HTTPVerb.GET)
			{
				JsonArray list = new JsonArray();
				foreach (string page in Data.likes)
				{
					if (parts.Length < 3 || parts[2] == page)
					{
						list.Add(new JsonObject { { "id", page }, { "name", page } });
					}
				}
				return new JsonObject { { "data", list } };
			}
			if (parts.Length == 2 && parts[1] == "likes" && verb == HTTPVerb.POST)
			{
				if (!Data.likes.Contains(parts[0]))
				{
					Data.likes.Add(parts[0]);
					Save();
				}
				return true;
			}
			if (route == "fql" && verb == HTTPVerb.GET && args.ContainsKey("q"))
			{
				return Fql(args["q"], me, out error);
			}
			error = "(#803) Unsupported " + verb + " request: " + path;
			return null;
		}

		static JsonObject Fields(Person p, string fields, bool isMe)
		{
			JsonObject all = new JsonObject();
			all["id"] = p.id;
			all["name"] = p.name;
			all["first_name"] = p.firstName;
			all["last_name"] = p.lastName;
			if (isMe)
			{
				all["email"] = (p.firstName + " " + p.lastName).Trim().ToLowerInvariant().Replace(' ', '.') + "@example.com";
			}
			JsonObject some = new JsonObject();
			if (fields == null)
			{
				foreach (string key in isMe ? new[] { "id", "name", "first_name", "last_name", "email" } : new[] { "id", "name" })
				{
					some[key] = all[key];
				}
				return some;
			}
			foreach (string field in fields.Split(','))
			{
				string key = field.Trim();
				int cut = key.IndexOfAny(new[] { '.', '{', '(' });
				if (cut >= 0)
				{
					key = key.Substring(0, cut);
				}
				if (key == "picture")
				{
					some["picture"] = new JsonObject { { "data", new JsonObject { { "url", PictureUrl(p) }, { "is_silhouette", false } } } };
				}
				else if (all.ContainsKey(key))
				{
					some[key] = all[key];
				}
			}
			return some;
		}

		static string PictureUrl(Person p)
		{
			// A file URL under the data folder (facebook/<id>.jpg), not an image on Facebook's
			// servers; nothing here checks that the file exists.
			return new Uri(Path.Combine(Application.persistentDataPath, "facebook", p.id + ".jpg")).AbsoluteUri;
		}

		static object Fql(string q, Person me, out string error)
		{
			error = null;
			JsonArray data = new JsonArray();
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(q))
				{
					foreach (JsonProperty named in doc.RootElement.EnumerateObject())
					{
						string text = named.Value.GetString().ToLowerInvariant();
						JsonArray rows = new JsonArray();
						// Tables are told apart only by the text "from score" or "from user", and
						// "uid = me()" is the only condition honoured; unlike real FQL, no other
						// clause or column list is evaluated.
						if (text.Contains("from score"))
						{
							for (int i = 1; i < People.Count; i++)
							{
								long score;
								if (Data.scores.TryGetValue(People[i].id, out score))
								{
									rows.Add(new JsonObject { { "user_id", People[i].id }, { "value", score } });
								}
							}
						}
						else if (text.Contains("from user"))
						{
							bool onlyMe = text.Contains("uid = me()");
							for (int i = onlyMe ? 0 : 1; i < (onlyMe ? 1 : People.Count); i++)
							{
								rows.Add(new JsonObject { { "uid", long.Parse(People[i].id, CultureInfo.InvariantCulture) }, { "name", People[i].name }, { "pic_square", PictureUrl(People[i]) } });
							}
						}
						else
						{
							error = "(#601) Parser error: unexpected table in " + named.Name;
							return null;
						}
						data.Add(new JsonObject { { "name", named.Name }, { "fql_result_set", rows } });
					}
				}
			}
			catch (Exception e) when (e is JsonException || e is InvalidOperationException)
			{
				error = "(#601) Parser error: " + e.Message;
				return null;
			}
			return new JsonObject { { "data", data } };
		}

		internal static string Describe(object value)
		{
			IDictionary map = value as IDictionary;
			if (map != null)
			{
				List<string> entries = new List<string>();
				foreach (DictionaryEntry entry in map)
				{
					entries.Add(entry.Key + ": " + Describe(entry.Value));
				}
				return "{" + string.Join(", ", entries) + "}";
			}
			IList list = value as IList;
			if (list != null && !(value is string))
			{
				List<string> items = new List<string>();
				foreach (object item in list)
				{
					items.Add(Describe(item));
				}
				return "[" + string.Join(", ", items) + "]";
			}
			return value == null ? "null" : value.ToString();
		}
	}
}
