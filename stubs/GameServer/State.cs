// Stand-in for the game server's database: when a state file is given, the in-memory records are read from it at start and written back after each call, so accounts outlive a restart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace StubServers
{
	public partial class GameServer
	{
		class Snapshot
		{
			public List<User> Users = new List<User>();
			public List<Game> Games = new List<Game>();
			public List<Event> Events = new List<Event>();
			public List<string> Cheaters = new List<string>();
			public List<FeedbackEntry> Feedback = new List<FeedbackEntry>();
			public List<Mail> Outbox = new List<Mail>();
			public DateTime SeasonEnd;
		}

		static readonly JsonSerializerOptions stateOptions = new JsonSerializerOptions { IncludeFields = true };
		readonly string stateFile;

		void Load()
		{
			if (stateFile == null || !File.Exists(stateFile))
			{
				return;
			}
			Snapshot s = JsonSerializer.Deserialize<Snapshot>(File.ReadAllText(stateFile), stateOptions);
			foreach (User u in s.Users)
			{
				if (u.Arena != null)
				{
					u.Arena = (Dictionary<string, object>)MiniJSON.Json.Deserialize(JsonSerializer.Serialize(u.Arena));
				}
				users.Add(u);
				usersByUuid[u.Uuid] = u;
			}
			foreach (Game g in s.Games)
			{
				games[g.Uuid] = g;
			}
			events.AddRange(s.Events);
			cheaters.UnionWith(s.Cheaters);
			Feedback.AddRange(s.Feedback);
			Outbox.AddRange(s.Outbox);
			seasonEnd = s.SeasonEnd;
		}

		void Save()
		{
			if (stateFile == null)
			{
				return;
			}
			Snapshot s = new Snapshot();
			s.Users = users;
			s.Games.AddRange(games.Values);
			s.Events = events;
			s.Cheaters.AddRange(cheaters);
			s.Feedback = Feedback;
			s.Outbox = Outbox;
			s.SeasonEnd = seasonEnd;
			string dir = Path.GetDirectoryName(Path.GetFullPath(stateFile));
			Directory.CreateDirectory(dir);
			string tmp = stateFile + ".tmp";
			File.WriteAllText(tmp, JsonSerializer.Serialize(s, stateOptions));
			File.Move(tmp, stateFile, true);
		}
	}
}
