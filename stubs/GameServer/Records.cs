// Stand-in for the game server's storage: the in-memory records of users, games, events, feedback and sent mail.
using System;
using System.Collections.Generic;

namespace StubServers
{
	public class FeedbackEntry
	{
		public readonly string Uuid;
		public readonly string Message;
		public readonly DateTime At;

		public FeedbackEntry(string uuid, string message, DateTime at)
		{
			Uuid = uuid;
			Message = message;
			At = at;
		}
	}

	public class Mail
	{
		public readonly string To;
		public readonly string Text;

		public Mail(string to, string text)
		{
			To = to;
			Text = text;
		}
	}

	public partial class GameServer
	{
		class User
		{
			public string Uuid;
			public string Name;
			public string UserUniq;
			public string Email;
			public ulong? UserId;
			public string Password;
			public string Secret;
			public string PushToken;
			public string Referrer;
			public bool Invited;
			public double? Rating;
			public DateTime? FirstLoginAt;
			public DateTime? LastLoginAt;
			public int Wins;
			public int Losses;
			public HashSet<string> Friends = new HashSet<string>();
			public HashSet<ulong> FacebookFriends = new HashSet<ulong>();
			public int Elo = 1200;
			public int EloGames;
			public int Points;
			public DateTime PointsAt;
			public int? AwardRank;
			public string ValidationKey;
			public Dictionary<string, object> Arena;
			public bool Cheater;
		}

		class Game
		{
			public string Uuid;
			public string UuidOne;
			public string UuidTwo;
			public string UuidTurn;
			public string UuidChallenge;
			public string Status;
			public string Data;
			public string ShortData;
			public bool Random;
			public bool Abandoned;
			public int Moves;
			public int NudgedAt = -1;
			public DateTime FirstTurnAt;
			public DateTime LastTurnAt;
			public HashSet<string> RemovedBy = new HashSet<string>();

			public string Other(string uuid)
			{
				return uuid == UuidOne ? UuidTwo : UuidOne;
			}
		}

		class Event
		{
			public string Uuid;
			public string Key;
			public int Target;
			public int Count;
			public DateTime Start;
			public DateTime End;
			public Dictionary<string, int> ByUser = new Dictionary<string, int>();
		}

		readonly List<User> users = new List<User>();
		readonly Dictionary<string, User> usersByUuid = new Dictionary<string, User>();
		readonly Dictionary<string, Game> games = new Dictionary<string, Game>();
		readonly List<Event> events = new List<Event>();
		readonly HashSet<string> cheaters = new HashSet<string>();

		public readonly List<FeedbackEntry> Feedback = new List<FeedbackEntry>();
		public readonly List<Mail> Outbox = new List<Mail>();
	}
}
