// Stand-in for Google Play Games' PlayGamesPlatform: a local player signs in, achievements are logged, saved games are files (LocalSavedGameClient).
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;

namespace GooglePlayGames
{
	public class PlayGamesLocalUser
	{
		public bool authenticated { get; internal set; }
	}

	public class PlayGamesPlatform
	{
		static PlayGamesPlatform shared;
		readonly Dictionary<string, double> achievements = new Dictionary<string, double>();
		readonly LocalSavedGameClient savedGames = new LocalSavedGameClient();

		public static bool DebugLogEnabled { get; set; }

		public PlayGamesLocalUser localUser { get; private set; }

		PlayGamesPlatform(PlayGamesClientConfiguration configuration)
		{
			localUser = new PlayGamesLocalUser();
			savedGames.enabled = configuration.savedGamesEnabled;
			savedGames.user = localUser;
		}

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (shared == null)
				{
					shared = new PlayGamesPlatform(new PlayGamesClientConfiguration(false));
				}
				return shared;
			}
		}

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			shared = new PlayGamesPlatform(configuration);
		}

		public static PlayGamesPlatform Activate()
		{
			// Only logs and returns Instance; the real Activate also sets Social.Active, which
			// this stub leaves alone.
			Log("activated as the social platform");
			return Instance;
		}

		public void Authenticate(Action<bool> callback, bool silent)
		{
			// Sign-in here always succeeds, after SdkDispatch.Later, with no account check; the
			// real platform can report failure.
			SdkDispatch.Later(() =>
			{
				localUser.authenticated = true;
				Log("local player signed in" + (silent ? " silently" : string.Empty));
				callback(true);
			});
		}

		public void SignOut()
		{
			localUser.authenticated = false;
			Log("signed out");
		}

		public ISavedGameClient SavedGame
		{
			get { return savedGames; }
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			bool ok = localUser.authenticated;
			if (ok)
			{
				achievements[achievementID] = Math.Max(progress, achievements.ContainsKey(achievementID) ? achievements[achievementID] : 0);
				Debug.Log("Play Games: achievement " + achievementID + " at " + achievements[achievementID] + "%");
			}
			if (callback != null)
			{
				SdkDispatch.Later(() => callback(ok));
			}
		}

		/// <summary>
		/// Logs the recorded progress instead of opening the native achievements screen that the
		/// real call shows.
		/// </summary>
		public void ShowAchievementsUI()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, double> entry in achievements)
			{
				lines.Add(entry.Key + " " + entry.Value + "%");
			}
			Debug.Log("Play Games: achievements [" + string.Join(", ", lines) + "]");
		}

		static void Log(string message)
		{
			if (DebugLogEnabled)
			{
				Debug.Log("Play Games: " + message);
			}
		}
	}
}

namespace GooglePlayGames.OurUtils
{
	public static class Logger
	{
		public static void d(string msg)
		{
			if (PlayGamesPlatform.DebugLogEnabled)
			{
				Debug.Log("[Play Games] " + msg);
			}
		}

		public static void e(string msg)
		{
			Debug.LogError("[Play Games] ERROR: " + msg);
		}
	}
}

namespace GooglePlayGames.BasicApi
{
	public enum DataSource
	{
		ReadCacheOrNetwork,
		ReadNetworkOnly
	}

	public struct PlayGamesClientConfiguration
	{
		internal readonly bool savedGamesEnabled;

		internal PlayGamesClientConfiguration(bool savedGames)
		{
			savedGamesEnabled = savedGames;
		}

		public class Builder
		{
			bool savedGames;

			public Builder EnableSavedGames()
			{
				savedGames = true;
				return this;
			}

			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration(savedGames);
			}
		}
	}
}
