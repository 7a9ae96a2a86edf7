// Stand-in for the game server's shared boards: community events, the seasonal arena leaderboard, elo ratings, arena records with their opponents, and flagged cheaters.
using System;
using System.Collections.Generic;

namespace StubServers
{
	public partial class GameServer
	{
		public TimeSpan SeasonLength = TimeSpan.FromDays(7);
		DateTime seasonEnd;

		public string AddEvent(string eventKey, int target, DateTime startUtc, DateTime endUtc)
		{
			lock (sync)
			{
				Event e = new Event();
				e.Uuid = NewId();
				e.Key = eventKey;
				e.Target = target;
				e.Start = startUtc;
				e.End = endUtc;
				events.Add(e);
				Save();
				return e.Uuid;
			}
		}

		public void EndEvent(string uuid)
		{
			lock (sync)
			{
				events.Find(x => x.Uuid == uuid).End = DateTime.UtcNow;
				Save();
			}
		}

		public void EndSeason()
		{
			lock (sync)
			{
				CloseSeason();
				Save();
			}
		}

		void CloseSeason()
		{
			seasonEnd = DateTime.UtcNow + SeasonLength;
			List<User> ranked = Ranked();
			for (int i = 0; i < ranked.Count; i++)
			{
				ranked[i].AwardRank = i + 1;
				ranked[i].Points = 0;
			}
		}

		List<User> Ranked()
		{
			while (DateTime.UtcNow >= seasonEnd)
			{
				CloseSeason();
			}
			List<User> list = users.FindAll(x => x.Points > 0);
			list.Sort((a, b) => a.Points != b.Points ? b.Points.CompareTo(a.Points) : a.PointsAt.CompareTo(b.PointsAt));
			return list;
		}

		static int Seconds(TimeSpan t)
		{
			return (int)Math.Ceiling(Math.Max(0, t.TotalSeconds));
		}

		void ListEvents(Call call)
		{
			string uuid;
			DateTime now = DateTime.UtcNow;
			bool one = call.Query.TryGetValue("uuid", out uuid);
			List<object> list = new List<object>();
			foreach (Event e in events)
			{
				if (one ? e.Uuid == uuid : now < e.End)
				{
					Dictionary<string, object> d = new Dictionary<string, object>();
					d["Uuid"] = e.Uuid;
					d["EventKey"] = e.Key;
					d["Count"] = e.Count;
					d["Target"] = e.Target;
					d["EndDate"] = Time(e.End);
					if (now < e.Start)
					{
						d["SecondsBeforeStart"] = Seconds(e.Start - now);
					}
					else if (now < e.End)
					{
						d["SecondsRemaining"] = Seconds(e.End - now);
					}
					list.Add(d);
				}
			}
			Reply(call, list);
		}

		void PostEvent(Call call, User u)
		{
			Need(call.Str("Action") == "Update", 400, "Unknown action");
			string key = call.Str("EventKey");
			long inc = call.Long("Increment") ?? 1;
			Need(key != null, 400, "EventKey required");
			Need(inc > 0, 400, "Invalid increment");
			DateTime now = DateTime.UtcNow;
			foreach (Event e in events)
			{
				if (e.Key == key && e.Start <= now && now < e.End)
				{
					int mine;
					e.ByUser.TryGetValue(u.Uuid, out mine);
					e.ByUser[u.Uuid] = mine + (int)inc;
					e.Count += (int)inc;
				}
			}
			call.Query.Remove("uuid");
			ListEvents(call);
		}

		static Dictionary<string, object> RankJson(User u, int rank, int points, User viewer)
		{
			Dictionary<string, object> d = new Dictionary<string, object>();
			d["Rank"] = rank;
			d["Name"] = u.Name ?? string.Empty;
			d["Points"] = points;
			d["IsPlayer"] = u == viewer;
			return d;
		}

		void GetLeaderboard(Call call, User u, bool aroundMe)
		{
			List<User> ranked = Ranked();
			int my = u == null ? -1 : ranked.IndexOf(u);
			Dictionary<string, object> d = new Dictionary<string, object>();
			d["SecondsRemaining"] = Seconds(seasonEnd - DateTime.UtcNow);
			if (my >= 0)
			{
				d["MyRank"] = my + 1;
			}
			if (u != null && u.AwardRank != null)
			{
				d["ArenaAwardRank"] = u.AwardRank.Value;
				u.AwardRank = null;
			}
			int from = aroundMe && my >= 0 ? Math.Max(0, my - 5) : 0;
			int to = aroundMe && my >= 0 ? Math.Min(ranked.Count, my + 6) : Math.Min(ranked.Count, 25);
			List<object> list = new List<object>();
			for (int i = from; i < to; i++)
			{
				list.Add(RankJson(ranked[i], i + 1, ranked[i].Points, u));
			}
			d["List"] = list;
			Reply(call, d);
		}

		void UpdateLeaderboard(Call call, User u)
		{
			string key = call.Str("ValidationKey");
			long inc = call.Long("Increment") ?? 0;
			Need(key != null && key == u.ValidationKey, 400, "Invalid validation key");
			Need(inc > 0, 400, "Invalid increment");
			Ranked();
			u.Points += (int)inc;
			u.PointsAt = DateTime.UtcNow;
			Dictionary<string, object> d = RankJson(u, Ranked().IndexOf(u) + 1, u.Points, u);
			d["NewScore"] = u.Points;
			Reply(call, d);
		}

		void GetElo(Call call, User u)
		{
			List<User> list = users.FindAll(x => x.EloGames > 0 || x == u);
			list.Sort((a, b) => b.Elo.CompareTo(a.Elo));
			int my = list.IndexOf(u);
			int from = my >= 0 ? Math.Max(0, my - 5) : 0;
			int to = my >= 0 ? Math.Min(list.Count, my + 6) : Math.Min(list.Count, 25);
			List<object> result = new List<object>();
			for (int i = from; i < to; i++)
			{
				result.Add(RankJson(list[i], list[i].Elo, list[i].EloGames, u));
			}
			Reply(call, result);
		}

		void UpdateElo(Call call, User u)
		{
			User o = UserByUuid(call.Str("OpponentUUID"));
			Need(o != u, 400, "Cannot play against yourself");
			double score;
			switch ((call.Str("Result") ?? string.Empty).ToLowerInvariant())
			{
				case "win":
				case "won":
				case "victory":
					score = 1;
					break;
				case "lose":
				case "loss":
				case "lost":
				case "defeat":
					score = 0;
					break;
				case "tie":
				case "draw":
					score = 0.5;
					break;
				default:
					throw new Fail(400, "Invalid result");
			}
			double expected = 1 / (1 + Math.Pow(10, (o.Elo - u.Elo) / 400.0));
			int diff = (int)Math.Round(32 * (score - expected));
			u.Elo += diff;
			o.Elo -= diff;
			u.EloGames++;
			o.EloGames++;
			Dictionary<string, object> d = new Dictionary<string, object>();
			d["User"] = new Dictionary<string, object> { { "Name", u.Name ?? string.Empty }, { "EloRaing", u.Elo.ToString() }, { "EloRatingDiff", diff.ToString() } };
			d["Opponent"] = new Dictionary<string, object> { { "Name", o.Name ?? string.Empty }, { "EloRaing", o.Elo.ToString() }, { "EloRatingDiff", (-diff).ToString() } };
			Reply(call, d);
		}

		void PostArena(Call call, User u)
		{
			Dictionary<string, object> rec = new Dictionary<string, object>();
			rec["Uuid"] = u.Uuid;
			rec["Name"] = call.Str("Name") ?? u.Name ?? string.Empty;
			rec["Data"] = call.Str("Data") ?? string.Empty;
			rec["DeckVersion"] = call.Long("DeckVersion") ?? 0;
			rec["Rank"] = call.Long("Rank") ?? 0;
			rec["Strength"] = call.Long("Strength") ?? 0;
			rec["Completed"] = call.Long("Completed") ?? 0;
			if (u.UserId != null)
			{
				rec["UserId"] = u.UserId.Value;
			}
			u.Arena = rec;
			u.Cheater = (call.Long("Cheater") ?? 0) != 0;
			List<User> found;
			string cUuid = call.Str("ChallengerUuid");
			ulong? cId = ULong(call, "ChallengerId");
			string cUniq = call.Str("ChallengerUniq");
			if (cUuid != null || cId != null || cUniq != null)
			{
				User c = cUuid != null ? UserByUuid(cUuid) : cId != null ? ById(cId) : ByUniq(cUniq);
				Need(c != null, 400, "User does not exist");
				Need(c.Arena != null, 400, "Opponent has no arena data");
				found = new List<User> { c };
			}
			else
			{
				long mine = (long)rec["Strength"];
				found = users.FindAll(x => x != u && x.Arena != null && !x.Cheater && !cheaters.Contains(x.Uuid));
				found.Sort((a, b) => Math.Abs((long)a.Arena["Strength"] - mine).CompareTo(Math.Abs((long)b.Arena["Strength"] - mine)));
				if (found.Count > 3)
				{
					found.RemoveRange(3, found.Count - 3);
				}
			}
			u.ValidationKey = NewToken();
			Dictionary<string, object> d = new Dictionary<string, object>();
			d["ValidationKey"] = u.ValidationKey;
			d["Opponents"] = found.ConvertAll(x => (object)x.Arena);
			Reply(call, d);
		}

		void PostCheaters(Call call)
		{
			object v;
			if (call.Body.TryGetValue("List", out v) && v is List<object>)
			{
				foreach (object o in (List<object>)v)
				{
					if (o is string)
					{
						cheaters.Add((string)o);
					}
				}
			}
			List<string> all = new List<string>(cheaters);
			all.Sort(StringComparer.Ordinal);
			Reply(call, new Dictionary<string, object> { { "Cheaters", all } });
		}
	}
}
