// Stand-in for the game server's accounts: registration (guest, email, Facebook, invited), login by password or Facebook token, secrets, profile updates, password reset and friends.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace StubServers
{
	public partial class GameServer
	{
		User UserByUuid(string uuid)
		{
			User u;
			Need(uuid != null && usersByUuid.TryGetValue(uuid, out u), 400, "User does not exist");
			return usersByUuid[uuid];
		}

		User ByUniq(string uniq)
		{
			return uniq == null ? null : users.Find(x => x.UserUniq != null && string.Equals(x.UserUniq, uniq, StringComparison.OrdinalIgnoreCase));
		}

		User ById(ulong? id)
		{
			return id == null ? null : users.Find(x => x.UserId == id);
		}

		User FindUser(Dictionary<string, string> query)
		{
			string v;
			User u = null;
			if (query.TryGetValue("UserUniq", out v))
			{
				u = ByUniq(v);
			}
			else if (query.TryGetValue("UserId", out v))
			{
				ulong id;
				Need(ulong.TryParse(v, out id), 400, "Invalid UserId");
				u = ById(id);
			}
			else
			{
				throw new Fail(400, "UserUniq or UserId required");
			}
			Need(u != null, 400, "User does not exist");
			return u;
		}

		User Authorize(Call call, string uuid)
		{
			User u = UserByUuid(uuid);
			string secret = call.Header("X-Secret");
			Need(secret != null && secret == u.Secret, 401, "Invalid secret");
			return u;
		}

		User SecretUser(Call call)
		{
			string secret = call.Header("X-Secret");
			return secret == null ? null : users.Find(x => x.Secret == secret);
		}

		static ulong? ULong(Call call, string key)
		{
			object v;
			if (!call.Body.TryGetValue(key, out v) || v == null)
			{
				return null;
			}
			try
			{
				return Convert.ToUInt64(v, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				throw new Fail(400, "Invalid " + key);
			}
		}

		Dictionary<string, object> PublicJson(User u)
		{
			Dictionary<string, object> d = new Dictionary<string, object>();
			d["Uuid"] = u.Uuid;
			if (u.Name != null)
			{
				d["Name"] = u.Name;
			}
			if (u.UserUniq != null)
			{
				d["UserUniq"] = u.UserUniq;
			}
			if (u.UserId != null)
			{
				d["UserId"] = u.UserId.Value;
			}
			d["Wins"] = u.Wins;
			d["Loses"] = u.Losses;
			if (u.FirstLoginAt != null)
			{
				d["FirstLoginAt"] = Time(u.FirstLoginAt.Value);
			}
			if (u.LastLoginAt != null)
			{
				d["LastLoginAt"] = Time(u.LastLoginAt.Value);
			}
			return d;
		}

		Dictionary<string, object> FullJson(User u)
		{
			Dictionary<string, object> d = PublicJson(u);
			if (u.Email != null)
			{
				d["Email"] = u.Email;
			}
			return d;
		}

		void CreateUser(Call call)
		{
			string uniq = call.Str("UserUniq");
			ulong? id = ULong(call, "UserId");
			object inv;
			bool invited = call.Body.TryGetValue("Invited", out inv) && inv is bool && (bool)inv;
			Need(!string.IsNullOrEmpty(uniq) || id != null, 400, "UserUniq or UserId required");
			Need(id == null || call.Header("X-Facebook-Token") != null, 401, "Facebook token required");
			string refSecret = call.Header("X-Referer-Secret");
			User referrer = refSecret == null ? null : users.Find(x => x.Secret == refSecret);
			Need(!invited || referrer != null, 401, "Invalid referer");
			User byUniq = ByUniq(uniq);
			User byId = ById(id);
			User u;
			if (byUniq != null && byUniq.Invited && byUniq.Password == null && !invited && byId == null)
			{
				u = byUniq;
			}
			else
			{
				Need(byUniq == null && byId == null, 400, "User already exists");
				u = new User();
				u.Uuid = NewId();
				users.Add(u);
				usersByUuid[u.Uuid] = u;
			}
			u.Invited = invited;
			if (invited)
			{
				u.Referrer = referrer.Uuid;
			}
			else
			{
				u.Password = call.Header("X-Password") ?? NewToken();
				call.Headers["X-Password"] = u.Password;
			}
			u.UserUniq = uniq ?? u.UserUniq;
			u.UserId = id ?? u.UserId;
			u.Name = call.Str("Name") ?? u.Name;
			u.Email = call.Str("Email") ?? u.Email;
			call.Status = 201;
			Reply(call, FullJson(u));
		}

		void PutUser(Call call, User u)
		{
			if (call.Header("X-Password") != null || call.Header("X-Facebook-Token") != null)
			{
				Login(call, u);
				return;
			}
			string secret = call.Header("X-Secret");
			Need(secret != null, 401, "Missing credentials");
			Need(secret == u.Secret, 401, "Invalid secret");
			string uniq = call.Str("UserUniq");
			ulong? id = ULong(call, "UserId");
			User other = ByUniq(uniq) ?? ById(id);
			Need(other == null || other == u, 400, "User already exists");
			u.UserUniq = uniq ?? u.UserUniq;
			u.UserId = id ?? u.UserId;
			u.Name = call.Str("Name") ?? u.Name;
			u.Email = call.Str("Email") ?? u.Email;
			Reply(call, FullJson(u));
		}

		void Login(Call call, User u)
		{
			string password = call.Header("X-Password");
			if (password != null)
			{
				Need(u.Password != null && password == u.Password, 403, "Wrong password");
			}
			else
			{
				Need(call.Header("X-Facebook-Token") != null, 401, "Missing credentials");
				Need(u.UserId != null, 403, "User has no Facebook login");
			}
			DateTime now = DateTime.UtcNow;
			u.Secret = NewToken();
			u.Invited = false;
			u.LastLoginAt = now;
			if (u.FirstLoginAt == null)
			{
				u.FirstLoginAt = now;
			}
			object rating;
			if (call.Body.TryGetValue("Rating", out rating) && rating != null)
			{
				u.Rating = Convert.ToDouble(rating, System.Globalization.CultureInfo.InvariantCulture);
			}
			u.PushToken = call.Str("GCMToken") ?? call.Str("APNToken") ?? u.PushToken;
			call.Headers["X-Secret"] = u.Secret;
			Reply(call, FullJson(u));
		}

		void ListUsers(Call call, bool matchmaking)
		{
			List<User> list = users.FindAll(x => !x.Invited && (!matchmaking || x.LastLoginAt != null));
			if (matchmaking)
			{
				list.Sort((a, b) => b.LastLoginAt.Value.CompareTo(a.LastLoginAt.Value));
				if (list.Count > 20)
				{
					list.RemoveRange(20, list.Count - 20);
				}
			}
			Reply(call, list.ConvertAll(x => (object)PublicJson(x)));
		}

		void ResetPassword(Call call)
		{
			User u = FindUser(call.Query);
			string to = u.Email ?? (u.UserUniq != null && u.UserUniq.Contains('@') ? u.UserUniq : null);
			Need(to != null, 400, "User has no email address");
			const string chars = "abcdefghjkmnpqrstuvwxyz23456789";
			StringBuilder raw = new StringBuilder();
			for (int i = 0; i < 8; i++)
			{
				raw.Append(chars[random.Next(chars.Length)]);
			}
			u.Password = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(raw.ToString()))).ToLowerInvariant();
			u.Secret = null;
			Outbox.Add(new Mail(to, "Your new password is " + raw));
			Reply(call, new Dictionary<string, object>());
		}

		void AddFriend(Call call, User u)
		{
			User f = UserByUuid(call.Str("FriendUuid"));
			Need(f != u, 400, "Cannot add yourself as a friend");
			u.Friends.Add(f.Uuid);
			f.Friends.Add(u.Uuid);
			Reply(call, PublicJson(f));
		}

		void ListFriends(Call call, User u)
		{
			List<User> list = users.FindAll(x => x != u && (u.Friends.Contains(x.Uuid)
				|| (x.UserId != null && u.FacebookFriends.Contains(x.UserId.Value))
				|| (u.UserId != null && x.FacebookFriends.Contains(u.UserId.Value))));
			Reply(call, list.ConvertAll(x => (object)PublicJson(x)));
		}

		void DeleteFriend(Call call, User u, string friendUuid)
		{
			User f = UserByUuid(friendUuid);
			Need(u.Friends.Contains(f.Uuid), 400, "User is not a friend");
			u.Friends.Remove(f.Uuid);
			f.Friends.Remove(u.Uuid);
			Reply(call, new Dictionary<string, object>());
		}

		void SubmitFriendIds(Call call, User u)
		{
			HashSet<ulong> ids = new HashSet<ulong>();
			foreach (string s in (call.Str("ids") ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
			{
				ulong id;
				Need(ulong.TryParse(s, out id), 400, "Invalid id " + s);
				ids.Add(id);
			}
			u.FacebookFriends = ids;
			Reply(call, new Dictionary<string, object> { { "Count", ids.Count } });
		}
	}
}
