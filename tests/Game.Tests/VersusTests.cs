/*
 * Plays asynchronous versus games between several players in one process. Each NewPhone call
 * begins a fresh signed-in player, while the game server keeps their shared games between those
 * calls. Games waits out any fetch that is running, asks for the list again, and returns it once
 * loaded, so each check sees the server's current state. Static events keep the earlier phones'
 * subscribers, so tests clear them before another phone acts in ways those subscribers would react
 * to.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class VersusTests
{
	/// <summary>
	/// Returns the new player so that its uuid can later be compared with the opponent recorded in
	/// games.
	/// </summary>
	static BSUser NewPhone()
	{
		AccountTests.NewPhone();
		return BSUserManager.Instance.CurrentUser;
	}

	internal static List<BSGame> Games()
	{
		// The first wait lets a fetch already under way finish before a new one is requested. The
		// second wait makes CurrentGames the answer to this request.
		AccountTests.Until(() => !BSGamesManager.Instance.IsLoading);
		BSGamesManager.Instance.GetGames(true);
		AccountTests.Until(() => !BSGamesManager.Instance.IsLoading);
		return BSGamesManager.Instance.CurrentGames;
	}

	[Fact]
	public void InviteByEmailSubmitOpenPlayNotifyAndDelete()
	{
		// The six hex characters from a new Guid give each run an address the server has not seen
		// before.
		string email = "eve" + System.Guid.NewGuid().ToString("N").Substring(0, 6) + "@example.com";
		BSUser bob = NewPhone();
		// The first turn is played; its packed state goes with the invite.
		FirstTurn(email);
		Assert.Equal(email, GameState.multiplayerSession.Opponent.UserUniq);
		AccountTests.Until(() => GameState.multiplayerSession.Game != null);
		// The packed state is kept so that Eve's loaded game can be compared with it byte for
		// byte.
		byte[] bytes = GameState.instance.GetByteData();
		BSGame sent = GameState.multiplayerSession.Game;
		Assert.NotNull(sent);
		Assert.Equal(BSGameExtensions.Sublist.TheirTurn, sent.GetSublist());

		// Eve installs the game and registers with the invited email: the game waits for her.
		NewPhone();
		NewLoginPanel.instance.Show();
		AccountTests.Type("emailInput", email);
		NewLoginPanel.instance.OnLoginClicked();
		AccountTests.Until(() => BSUserManager.Instance.LoggedIn && BSUserManager.Instance.CurrentUser.Email == email);
		// Single also checks that Eve has exactly one game, the invite.
		BSGame game = Games().Single();
		Assert.Equal(sent.Uuid, game.Uuid);
		Assert.Equal(bob.Uuid, game.OtherUuid);
		Assert.Equal(BSGameExtensions.Sublist.YourTurn, game.GetSublist());
		NewAsyncGameMenu.instance.GameSelected(game);
		AccountTests.Until(() => GameState.multiplayerSession.SessionState == MultiplayerSession.State.Invited);
		Assert.Equal(bytes, GameState.instance.GetByteData());
		Assert.Equal(1, GameState.instance.GetCurrentRound());
		Assert.Equal(game.Uuid, GameState.multiplayerSession.Game.Uuid);

		EngineHost.Frames(60);
		// Eve's turn is simulated by writing any bytes as the state, moving to round 2 and ending
		// the round, which submits it.
		GameState.instance.SaveByteData(new byte[] { 7, 8, 9, 10 });
		GameState.instance.SetCurrentRound(2);
		VersusGameOver.instance.OnRoundOver(false, false);
		AccountTests.Until(() => Games().Single().GetSublist() == BSGameExtensions.Sublist.TheirTurn);
		game = Games().Single();
		Assert.Equal(BSGameExtensions.Sublist.TheirTurn, game.GetSublist());
		// The submitted turn marks the game for notifying. A click on notify must clear the flag
		// on the server.
		Assert.True(game.Notify);
		NewAsyncGameMenu.instance.OnGameNotifyClicked(game);
		AccountTests.Until(() => !Games().Single().Notify);
		Assert.False(Games().Single().Notify);
		NewAsyncGameMenu.instance.RemoveGame(game);
		AccountTests.Until(() => Games().Count == 0);
		Assert.Empty(Games());
		TestSetup.NoExceptions();
	}

	[Fact]
	public void RandomOpponentTakesTheWaitingMatchmadeGame()
	{
		BSUser bob = NewPhone();
		TestSetup.Tap("NewAsyncGameMenu", "OnRandomClicked");
		AccountTests.Until(() => GameState.multiplayerSession != null && GameState.multiplayerSession.IsMatchmaking);
		BSGame waiting = GameState.multiplayerSession.Game;
		// The matchmade game has no opponent while it waits.
		Assert.Null(waiting.OtherUuid);
		EngineHost.Frames(120);
		// Bob's first turn is a discard. Its submission moves the game to TheirTurn.
		BattleTests.Discard(1);
		AccountTests.Until(() => Games().Single().GetSublist() == BSGameExtensions.Sublist.TheirTurn);
		byte[] bytes = GameState.instance.GetByteData();
		Assert.Equal(BSGameExtensions.Sublist.TheirTurn, Games().Single().GetSublist());

		NewPhone();
		NewAsyncGameMenu.instance.OnRandomClicked();
		AccountTests.Until(() => GameState.multiplayerSession.SessionState == MultiplayerSession.State.Invited);
		// The second player's random request is matched to Bob's waiting game, with Bob as the
		// other player and Bob's packed state loaded.
		Assert.Equal(waiting.Uuid, GameState.multiplayerSession.Game.Uuid);
		Assert.Equal(bob.Uuid, GameState.multiplayerSession.Game.OtherUuid);
		Assert.Equal(bytes, GameState.instance.GetByteData());
		TestSetup.NoExceptions();
	}

	[Fact]
	public void BotAnswersTheSubmittedTurnOfARandomGame()
	{
		NewPhone();
		NewAsyncGameMenu.instance.OnRandomClicked();
		AccountTests.Until(() => GameState.multiplayerSession != null && GameState.multiplayerSession.IsMatchmaking);
		GameStateManager first = new GameStateManager();
		first.loadDefaults();
		// Submits a default round-1 state as the first player's turn, so the game waits with their
		// turn done.
		GameState.instance.SaveByteData(first.bytesNew);
		GameState.instance.SetCurrentRound(1);
		VersusGameOver.instance.OnRoundOver(false, false);
		AccountTests.Until(() => Games().Single().GetSublist() == BSGameExtensions.Sublist.TheirTurn);
		// The other phone's game mode stays subscribed to the static event in this one process.
		VersusGameOver.OnGameSubmitted = delegate { };

		NewPhone();
		new GameObject("AIBot").AddComponent<AIBot>();
		// Two frames pass so the new bot component has started before it is activated.
		EngineHost.Frames(2);
		AIBot.Activate();
		NewAsyncGameMenu.instance.OnRandomClicked();
		AccountTests.Until(() => GameState.multiplayerSession.SessionState == MultiplayerSession.State.Invited);
		EngineHost.Frames(30);
		GameStateManager state = VersusGameMode.instance.gameState;
		int round = state.round;
		VersusGameOver.instance.OnRoundOver(false, false);
		// Ending this player's round submits it. The bot then answers, which moves the round on by
		// exactly one.
		AccountTests.Until(() => VersusGameMode.instance.gameState.round == round + 1);
		Assert.Equal(round + 1, VersusGameMode.instance.gameState.round);
	}

	// Bob invites this player and submits the first turn: a card tap.
	internal static void FirstTurn(string email)
	{
		// StartGame receives the email as its argument. The 120 frames let the match load before
		// the card is discarded.
		TestSetup.Tap("NewEmailInvitePanel", "StartGame", email);
		EngineHost.Frames(120);
		BattleTests.Discard(1);
	}

	[Fact]
	public void AFinishedGameOffersARematchWithTheSameOpponent()
	{
		string email = "eve" + System.Guid.NewGuid().ToString("N").Substring(0, 6) + "@example.com";
		BSUser bob = NewPhone();
		FirstTurn(email);
		AccountTests.Until(() => GameState.multiplayerSession.Game != null);
		string old = GameState.multiplayerSession.Game.Uuid;
		VersusGameOver.OnGameSubmitted = delegate { };

		// Eve wins the game with her turn, then opens the finished game from her list after a restart.
		NewPhone();
		NewLoginPanel.instance.Show();
		AccountTests.Type("emailInput", email);
		NewLoginPanel.instance.OnLoginClicked();
		AccountTests.Until(() => BSUserManager.Instance.LoggedIn && BSUserManager.Instance.CurrentUser.Email == email);
		NewAsyncGameMenu.instance.GameSelected(Games().Single());
		AccountTests.Until(() => GameState.multiplayerSession != null && GameState.multiplayerSession.SessionState == MultiplayerSession.State.Invited);
		EngineHost.Frames(60);
		GameState.instance.SetCurrentRound(2);
		// Round 2 ends with both flags set, which the list must then show as a finished game.
		VersusGameOver.instance.OnRoundOver(true, true);
		AccountTests.Until(() => Games().Single().IsGameOver());
		Assert.True(Games().Single().IsGameOver());
		// Her stats list Bob, player one, as the friend played, not herself.
		Assert.Equal(new[] { bob.Uuid }, KeychainPrefs.GetString(GuiMenuStats.FRIENDS_LIST, string.Empty).Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries));
		Assert.Equal(1, KeychainPrefs.GetInt(GuiMenuStats.LIFE_FRIENDS_PLAYED_KEY));
		// A restart starts a new process: the earlier phones' game lists no longer listen.
		VersusGameOver.OnGameSubmitted = delegate { };
		BSGamesManager.OnGetGamesSuccess = delegate { };
		// Bob's list callbacks were cleared just above, so only Eve's new start answers the fetch.
		AccountTests.Start(true);
		// Her game list: a tap on the finished game's row opens it.
		NewAsyncGameMenu.instance.Show();
		AccountTests.Until(() => NewAsyncGameMenu.instance.ScrollListPanel.GetComponentInChildren<GUIGameDescription>() != null);
		NewAsyncGameMenu.instance.ScrollListPanel.GetComponentInChildren<GUIGameDescription>().SendMessage("OnClick");
		AccountTests.Until(() => VictoryDefeat.instance.rematchBtn.activeSelf);
		Assert.True(VictoryDefeat.instance.rematchBtn.activeSelf);

		VictoryDefeat.instance.Rematch();
		// A rematch first has no game on the server but already has its opponent, who must be Bob.
		AccountTests.Until(() => GameState.multiplayerSession.Game == null && GameState.multiplayerSession.Opponent != null);
		Assert.Equal(bob.Uuid, GameState.multiplayerSession.Opponent.Uuid);
		EngineHost.Frames(60);
		BattleTests.Discard(1);
		AccountTests.Until(() => Games().Count == 2);
		// The list now holds the finished game and the new one. Leaving out the old uuid picks the
		// rematch, which is Bob's turn after Eve's discard.
		BSGame rematch = Games().Single(g => g.Uuid != old);
		Assert.Equal(bob.Uuid, rematch.OtherUuid);
		Assert.Equal(BSGameExtensions.Sublist.TheirTurn, rematch.GetSublist());
		TestSetup.NoExceptions();
	}
}
