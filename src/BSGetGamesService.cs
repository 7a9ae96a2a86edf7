/*
 * Fetches a user's games, optionally only those since a given time, and links each challenge game
 * to the game it challenges. OnData parses a JSON array into BSGame objects, attaches children to
 * parents, finds the latest LastTurnAt, and passes all three results to the success delegate.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MiniJSON;

public class BSGetGamesService : BSGetService {
	public BSGetGamesService() {
	}
	
	public delegate void GetGamesSuccess(List<BSGame> games, bool isIncrementalUpdate, DateTime? latestUpdated);

	public GetGamesSuccess OnGetGamesSuccess = 
		(List<BSGame> games, bool isIncrementalUpdate, DateTime? latestUpdated) => { };

	public delegate void GetGamesFailure(BSError error);

	public GetGamesFailure OnGetGamesFailure = 
		(BSError error) => { };
	
	private bool incrementalUpdate;

	protected override void Configure() {
		addSecret = true;
		reauthenticateOnSecretError = true;

		expectingJSON = true;
	}
	
	public void GetGames(BSUser user, DateTime? gamesSinceTime = null) {
		// Recorded before the request so OnData can tell the caller whether the list is a partial
		// update.
		incrementalUpdate = (gamesSinceTime != null);
		
		string parameters = String.Empty;
		if (gamesSinceTime != null) {
			parameters = "?DateTime=" + EscapeURIPathComponent(FormatTime((DateTime)gamesSinceTime));
		}
		
		string subpath = "/user/" + EscapeURIPathComponent(user.Uuid) + "/games" + parameters;
		ExecuteServiceCall(subpath);
	}
	
	private string FormatTime(DateTime dateTime)
	{
		// Four-digit year, month, day, a literal T, 24-hour time and six fractional-second digits,
		// with no time zone.
		return dateTime.ToString("yyyy-MM-ddTHH:mm:ss.ffffff");
	}
	
	protected override void OnData(byte[] data) {
		string text = Encoding.UTF8.GetString(data);
		
		// The body must be a JSON array at top level; entries that are not objects are skipped
		// below.
		List<object> dictionaryList = (List<object>)Json.Deserialize(text);
		
		List<BSGame> games = new List<BSGame>(dictionaryList.Count);
		
		foreach (object obj in dictionaryList)
		{
			Dictionary<string, object> dictionary = obj as Dictionary<string, object>;
			if (dictionary != null)
			{
				games.Add(new BSGame(dictionary));
			}
		}
		
		for (int i = 0; i < games.Count; i++)
		{
			BSGame game = games[i];
			if (string.IsNullOrEmpty(game.UuidChallenge))
			{
				continue;
			}
			
			// For B with UuidChallenge equal to A's Uuid, A.ChallengeGame becomes B; if several
			// games challenge A, the last one in list order wins.
			BSGame parentGame = games.Find(delegate(BSGame obj) {
                return obj.Uuid == game.UuidChallenge;
            });
			
			if (parentGame != null)
			{
				parentGame.ChallengeGame = game;
			}
		}
		
		// Find the latest DateTime in the games list, use the Nullable DateTime type
		// rather than using MinValue since if the servers and device clocks don't
		// match exactly these results can be problematic.
		DateTime? latestDateTime = null;
		
		foreach (BSGame game in games) {
			if (latestDateTime == null) {
				latestDateTime = game.LastTurnAt;
			} else if (DateTime.Compare((DateTime)latestDateTime, game.LastTurnAt) < 0) {
				latestDateTime = game.LastTurnAt;
			}
		}
		
		OnGetGamesSuccess(games, incrementalUpdate, latestDateTime);
		base.OnData(data);
	}
	
	protected override void OnFailed(BSError error) {
		OnGetGamesFailure(error);
	}
}
