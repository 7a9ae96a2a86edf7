/*
 * Extension methods that read a BSGame from the signed-in user's point of view. They sort a game
 * into a turn bucket and map its Status onto a player. They also read the numeric ShortData value
 * with a per-player sign and turn LastTurnAt into elapsed seconds or a relative-time label. Most
 * of them compare BSUserManager's current user Uuid with UuidTurn or UuidOne, and IsMyTurn is the
 * one that returns false when no user is signed in.
 */
using System;
using System.Globalization;

public static class BSGameExtensions {

	/// <summary>
	/// Buckets a game list can be split into; GetSublist picks one per game.
	/// </summary>
	public enum Sublist {
		YourTurn,
		TheirTurn,
		GameOver
	}

	public static bool IsMyTurn(this BSGame game) {
		if (BSUserManager.Instance.CurrentUser == null) {
			return false;
		}
		string myUuid = BSUserManager.Instance.CurrentUser.Uuid;
		return game.UuidTurn == myUuid;
	}
	
	public static bool IsGameOver(this BSGame game) {
		// Any non-null Status counts as over, even an empty string, although GetWinner treats an
		// empty Status like a missing one.
		return game.Status != null;
	}
	
	/// <summary>
	/// Game-over is checked first, so a finished game lands in GameOver even if UuidTurn still
	/// names the current user.
	/// </summary>
	public static Sublist GetSublist(this BSGame game) {
		if (game.IsGameOver()) {
			return Sublist.GameOver;
		}
		return (game.IsMyTurn()) ? Sublist.YourTurn : Sublist.TheirTurn;
	}
	
	public static Player GetMyPlayer(this BSGame game) {
		string myUuid = BSUserManager.Instance.CurrentUser.Uuid;
		// Any user who is not UuidOne is reported as Player.Two, including one who is not in this
		// game at all.
		return (game.UuidOne == myUuid) ? Player.One : Player.Two;
	}
	
	/// <summary>
	/// Only the exact strings "Win" and "Lose" map to a player; any other non-empty status gives
	/// null, the same as no status.
	/// </summary>
	public static Player? GetWinner(this BSGame game) {
		if (string.IsNullOrEmpty(game.Status)) {
			return null;
		}
		if (game.Status == "Win") {
			return Player.One;
		} else if (game.Status == "Lose") {
			return Player.Two;
		}
		return null;
	}
	
	/// <summary>
	/// Comparison for List.Sort with the arguments swapped, so the most recent LastTurnAt comes
	/// first; a game updated today sorts ahead of one from yesterday.
	/// </summary>
	public static int SortByLastUpdatedDesc(BSGame x, BSGame y) {
		return DateTime.Compare(y.LastTurnAt, x.LastTurnAt);
	}
	
	/// <summary>
	/// ShortData is parsed with the invariant culture and is read from UuidOne's side, so it is
	/// negated for any other user before formatting. Empty or unparsable data gives null.
	/// </summary>
	public static string GetTimeDifferenceString(this BSGame game) {
		if (string.IsNullOrEmpty(game.ShortData)) {
			return null;
		}
		float timeDifference = 0;
		if (float.TryParse(game.ShortData, NumberStyles.Float, CultureInfo.InvariantCulture, out timeDifference)) {
			string myUuid = BSUserManager.Instance.CurrentUser.Uuid;
			if (myUuid == game.UuidOne) {
				return FloatFormatter.FormatTime(timeDifference);
			} else {
				return FloatFormatter.FormatTime(-1f*timeDifference);
			}
		}
		return null;
	}
	
	public static int GetSecondsSinceLastPlay(this BSGame game)
	{
		// Prefers the NTP-based clock; DateTime.MinValue means it has no time yet, so the device
		// UTC clock is used instead.
		DateTime now = FetchTime.GetInstance().GetNtpUtcTime();
		if(now == DateTime.MinValue)
		{
			now = DateTime.UtcNow;
		}
		DateTime last = game.LastTurnAt;
		// Only Local values are converted; Utc and Unspecified values are taken as already being
		// UTC.
		if (last.Kind == DateTimeKind.Local) {
			last = last.ToUniversalTime();
		}
		// The cast truncates toward zero, and a LastTurnAt in the future gives a negative count.
		return (int)now.Subtract(last).TotalSeconds;
	}

	/// <summary>
	/// Raw value without the per-player sign flip; empty or unparsable data gives 0, which looks
	/// the same as a stored zero.
	/// </summary>
	public static float GetTimeDifference(this BSGame game) {
		if (string.IsNullOrEmpty(game.ShortData)) {
			return 0f;
		}
		float timeDifference = 0;

		if (float.TryParse(game.ShortData, NumberStyles.Float, CultureInfo.InvariantCulture, out timeDifference)) {
			return timeDifference;
		}
		return 0f;

	}

	/// <summary>
	/// Same sign rule as GetTimeDifferenceString: a stored 2.5 reads 2.5 for UuidOne and -2.5 for
	/// anyone else.
	/// </summary>
	public static float GetTimeDifferenceForLocalPlayer(this BSGame game) {
		if (string.IsNullOrEmpty(game.ShortData)) {
			return 0f;
		}
		float timeDifference = 0;
		
		if (float.TryParse(game.ShortData, NumberStyles.Float, CultureInfo.InvariantCulture, out timeDifference)) {
			string myUuid = BSUserManager.Instance.CurrentUser.Uuid;
			if (myUuid == game.UuidOne) {
				return timeDifference;
			} else {
				return -1f*timeDifference;
			}
		}
		return 0f;
	}
	
	public static string GetUIStatusString(this BSGame game) {
		string myUuid = BSUserManager.Instance.CurrentUser.Uuid;
		string status = string.Empty;
		if (!string.IsNullOrEmpty(game.Status)) {
			// Game has ended
			status = "Tap for results";
		} else {
			if (game.UuidTurn == myUuid) {
				// Checked before ShortData, so a game without OtherUuid shows the waiting text
				// even when ShortData is set.
				if (game.OtherUuid == null) {
					status = "waiting for you...";
				} else if (string.IsNullOrEmpty(game.ShortData)) {
					status = "has challenged you to a game!";
				} else {
					status = "Your turn to play";
				}
			} else {
				// A null OtherName falls back to the generic wording; an empty name still goes
				// through the named format.
				if (game.OtherName != null) {
					status = string.Format("It's {0}'s turn to play", game.OtherName);
				}
				else {
					status = string.Format("It's your opponent's turn to play", game.OtherName);
				}
			}
		}
		
		return status;
	}
	
	public static string GetLastUpdatedString(this BSGame game) {
		DateTime now = DateTime.UtcNow;
		DateTime last = game.LastTurnAt;
		if (last.Kind == DateTimeKind.Local) {
			last = last.ToUniversalTime();
		}
		TimeSpan elapsed = now.Subtract(last);
		// A timestamp more than five minutes ahead gives an empty label; smaller clock skew falls
		// through to "a moment ago".
		if (elapsed < new TimeSpan(0, -5, 0)) {
			// Ignoring updates that seem too futuristic
			return string.Empty;
		}
		// Only the largest nonzero unit is shown: 1 day 5 hours gives "1 day ago", and 59 seconds
		// gives "a moment ago".
		if (elapsed.Days > 0) {
			return (elapsed.Days == 1) ? "1 day ago" : string.Format("{0} days ago", elapsed.Days);
		}
		if (elapsed.Hours > 0) {
			return (elapsed.Hours == 1) ? "1 hour ago" : string.Format("{0} hours ago", elapsed.Hours);
		}
		if (elapsed.Minutes > 0) {
			return (elapsed.Minutes == 1) ? "1 minute ago" : string.Format("{0} minutes ago", elapsed.Minutes);
		}
		return "a moment ago";
	}
}
