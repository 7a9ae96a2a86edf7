using System.Collections.Generic;
using System.Text;
using MiniJSON;

public class BSMatchmakingService : BSPostService {
	public BSMatchmakingService() {
	}
	
	public delegate void MatchmakingSuccess(BSGame game, bool hasOpponent);
	
	public MatchmakingSuccess OnMatchmakingSuccess = 
		(BSGame game, bool hasOpponent) => { BSGamesManager.GameChanged(game.Uuid, game); };

	public delegate void MatchmakingFailure(BSError error);

	public MatchmakingFailure OnMatchmakingFailure = 
		(BSError error) => { };
	
	protected override void Configure() {
		addSecret = true;
		reauthenticateOnSecretError = true;

		expectingJSON = true;
	}

	/// <summary>
	/// Sends the players into the matchmaking queue. If another player sends in their request
	/// the two will be paired into a game.
	/// </summary>
	/// <param name="playerOne">The current ("home") player the app is acting on.</param>
	public void StartMatchmaking(BSUser playerOne) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		
		// No data in the initial request since no opponent is known yet and every
		// game talks to a specific user uuid
		parameters["Data"] = string.Empty;
		
		string subpath = "/user/" + EscapeURIPathComponent(playerOne.Uuid) + "/game";

		ExecuteServiceCall(subpath, parameters);
	}
	
	protected override void OnData(byte[] data) {
		string text = Encoding.UTF8.GetString(data);
		
		BSGame game = new BSGame(text); 

		// Hasn't been claimed yet so no opponent, move forward with turn 0
		OnMatchmakingSuccess(game, (game.Turn == 0));
		
		base.OnData(data);
	}
	
	protected override void OnFailed(BSError error) {
		OnMatchmakingFailure(error);
	}
}
