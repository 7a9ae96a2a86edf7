// Stand-in for the game server's versus games: challenges, random matchmaking, turns with their packed data, results, nudges and removal.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace StubServers
{
	public partial class GameServer
	{
		static DateTime Now()
		{
			long t = DateTime.UtcNow.Ticks;
			return new DateTime(t - t % 10, DateTimeKind.Utc);
		}

		Game GameOf(User u, string uuid)
		{
			Game g;
			Need(uuid != null && games.TryGetValue(uuid, out g) && (g.UuidOne == u.Uuid || g.UuidTwo == u.Uuid) && !g.RemovedBy.Contains(u.Uuid), 400, "Game does not exist");
			return games[uuid];
		}

		static bool Running(Game g)
		{
			return g.Status == null && !g.Abandoned;
		}

		Dictionary<string, object> GameJson(Call call, Game g, User viewer)
		{
			Dictionary<string, object> d = new Dictionary<string, object>();
			string other = g.Other(viewer.Uuid);
			d["Uuid"] = g.Uuid;
			d["UuidOne"] = g.UuidOne;
			if (g.UuidTwo != null)
			{
				d["UuidTwo"] = g.UuidTwo;
			}
			if (g.UuidTurn != null)
			{
				d["UuidTurn"] = g.UuidTurn;
			}
			if (g.UuidChallenge != null)
			{
				d["UuidChallenge"] = g.UuidChallenge;
			}
			if (g.Status != null)
			{
				d["Status"] = g.Status;
			}
			if (g.ShortData != null)
			{
				d["ShortData"] = g.ShortData;
			}
			d["Turn"] = g.Abandoned ? -1 : 0;
			d["Random"] = g.Random;
			d["Notify"] = Running(g) && other != null && g.UuidTurn == other && g.NudgedAt != g.Moves;
			d["Url"] = "http://" + call.Host + "/" + Uri.EscapeDataString(call.Path[0]) + "/user/" + Uri.EscapeDataString(viewer.Uuid) + "/game/" + g.Uuid + "/data";
			d["FirstTurnAt"] = Time(g.FirstTurnAt);
			d["LastTurnAt"] = Time(g.LastTurnAt);
			User o;
			if (other != null && usersByUuid.TryGetValue(other, out o))
			{
				d["OtherUuid"] = o.Uuid;
				if (o.Name != null)
				{
					d["OtherName"] = o.Name;
				}
				if (o.UserUniq != null)
				{
					d["OtherUserUniq"] = o.UserUniq;
				}
				if (o.UserId != null)
				{
					d["OtherUserId"] = o.UserId.Value;
				}
			}
			return d;
		}

		static string GameData(Call call, bool required)
		{
			string data = call.Str("Data");
			Need(data != null || !required, 400, "Data required");
			if (!string.IsNullOrEmpty(data))
			{
				try
				{
					Convert.FromBase64String(data);
				}
				catch (FormatException)
				{
					throw new Fail(400, "Invalid game data");
				}
			}
			return data ?? string.Empty;
		}

		Game NewGame(User one)
		{
			Game g = new Game();
			g.Uuid = NewId();
			g.UuidOne = one.Uuid;
			g.FirstTurnAt = g.LastTurnAt = Now();
			games[g.Uuid] = g;
			return g;
		}

		void CreateGame(Call call, User u)
		{
			string oppUuid = call.Str("Uuid");
			ulong? oppId = ULong(call, "UserId");
			string oppUniq = call.Str("UserUniq");
			string data = GameData(call, false);
			if (oppUuid == null && oppId == null && oppUniq == null)
			{
				Matchmake(call, u);
				return;
			}
			User o = oppUuid != null ? UserByUuid(oppUuid) : oppId != null ? ById(oppId) : ByUniq(oppUniq);
			Need(o != null, 400, "User does not exist");
			Need(o != u, 400, "Cannot play against yourself");
			string challenge = call.Str("UuidChallenge");
			if (challenge != null)
			{
				GameOf(u, challenge);
			}
			Game g = NewGame(u);
			g.UuidTwo = o.Uuid;
			g.UuidChallenge = challenge;
			g.Data = data;
			g.ShortData = call.Str("ShortData");
			g.Moves = data.Length > 0 ? 1 : 0;
			g.UuidTurn = data.Length > 0 ? o.Uuid : u.Uuid;
			call.Status = 201;
			Reply(call, GameJson(call, g, u));
		}

		void Matchmake(Call call, User u)
		{
			Game found = null;
			foreach (Game g in games.Values)
			{
				if (g.Random && Running(g) && g.UuidTwo == null && !g.RemovedBy.Contains(g.UuidOne))
				{
					if (g.UuidOne == u.Uuid && g.Moves == 0)
					{
						Reply(call, GameJson(call, g, u));
						return;
					}
					if (g.UuidOne != u.Uuid && g.Moves > 0 && !PlaysWith(u.Uuid, g.UuidOne) && (found == null || g.LastTurnAt < found.LastTurnAt))
					{
						found = g;
					}
				}
			}
			if (found != null)
			{
				found.UuidTwo = u.Uuid;
				found.UuidTurn = u.Uuid;
				found.LastTurnAt = Now();
				Reply(call, GameJson(call, found, u));
				return;
			}
			Game n = NewGame(u);
			n.Random = true;
			n.Data = string.Empty;
			n.UuidTurn = u.Uuid;
			call.Status = 201;
			Reply(call, GameJson(call, n, u));
		}

		bool PlaysWith(string a, string b)
		{
			foreach (Game g in games.Values)
			{
				if (Running(g) && ((g.UuidOne == a && g.UuidTwo == b) || (g.UuidOne == b && g.UuidTwo == a)))
				{
					return true;
				}
			}
			return false;
		}

		void ListGames(Call call, User u)
		{
			DateTime since = DateTime.MinValue;
			string s;
			if (call.Query.TryGetValue("DateTime", out s))
			{
				Need(DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out since), 400, "Invalid DateTime");
			}
			List<Game> list = new List<Game>();
			foreach (Game g in games.Values)
			{
				if ((g.UuidOne == u.Uuid || g.UuidTwo == u.Uuid) && !g.RemovedBy.Contains(u.Uuid) && g.LastTurnAt > since)
				{
					list.Add(g);
				}
			}
			list.Sort((a, b) => b.LastTurnAt.CompareTo(a.LastTurnAt));
			Reply(call, list.ConvertAll(g => (object)GameJson(call, g, u)));
		}

		void UpdateGame(Call call, User u, Game g)
		{
			Need(Running(g), 400, "Game is over");
			Need(g.UuidTurn == u.Uuid, 400, "Not your turn");
			g.Data = GameData(call, true);
			g.ShortData = call.Str("ShortData") ?? g.ShortData;
			g.Moves++;
			g.LastTurnAt = Now();
			string status = call.Str("Status");
			if (string.IsNullOrEmpty(status))
			{
				g.UuidTurn = g.Other(u.Uuid);
			}
			else
			{
				g.Status = status;
				g.UuidTurn = null;
				User one = UserByUuid(g.UuidOne);
				User two;
				usersByUuid.TryGetValue(g.UuidTwo ?? string.Empty, out two);
				if (two != null && (status == "Win" || status == "Lose"))
				{
					User winner = status == "Win" ? one : two;
					User loser = status == "Win" ? two : one;
					winner.Wins++;
					loser.Losses++;
				}
			}
			Reply(call, GameJson(call, g, u));
		}

		void DeleteGame(Call call, User u, Game g)
		{
			g.RemovedBy.Add(u.Uuid);
			string other = g.Other(u.Uuid);
			if (other == null || g.RemovedBy.Contains(other) || !usersByUuid.ContainsKey(other))
			{
				games.Remove(g.Uuid);
			}
			else if (Running(g))
			{
				g.Abandoned = true;
				g.UuidTurn = null;
				g.LastTurnAt = Now();
			}
			Reply(call, new Dictionary<string, object>());
		}

		void NotifyGame(Call call, User u, Game g)
		{
			string other = g.Other(u.Uuid);
			Need(Running(g) && other != null && g.UuidTurn == other, 400, "Cannot notify this game");
			Need(g.NudgedAt != g.Moves, 400, "Already notified");
			g.NudgedAt = g.Moves;
			Reply(call, GameJson(call, g, u));
		}
	}
}
