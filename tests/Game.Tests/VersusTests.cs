using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class VersusTests
{
	static BSUser NewPhone()
	{
		AccountTests.NewPhone();
		return BSUserManager.Instance.CurrentUser;
	}

	// Frames until the condition holds; some of the game's waits are in real seconds.
	static void Until(System.Func<bool> done)
	{
		for (int i = 0; i < 400 && !done(); i++)
		{
			EngineHost.Frame();
			System.Threading.Thread.Sleep(10);
		}
	}

	static List<BSGame> Games()
	{
		List<BSGame> list = null;
		BSGamesManager.OnGetGamesSuccess += games => list = games;
		BSGamesManager.Instance.GetGames(true);
		Until(() => list != null);
		return list;
	}

	[Fact]
	public void InviteByEmailSubmitOpenPlayNotifyAndDelete()
	{
		string email = "eve" + System.Guid.NewGuid().ToString("N").Substring(0, 6) + "@example.com";
		BSUser bob = NewPhone();
		NewEmailInvitePanel.instance.StartGame(email);
		EngineHost.Frames(30);
		Assert.Equal(email, GameState.multiplayerSession.Opponent.UserUniq);
		// The first turn is played; its packed state goes with the invite.
		GameState.instance.SaveByteData(new byte[] { 7, 8, 9 });
		GameState.instance.SetCurrentRound(1);
		VersusGameOver.instance.OnRoundOver(false, false);
		Until(() => GameState.multiplayerSession.Game != null);
		BSGame sent = GameState.multiplayerSession.Game;
		Assert.NotNull(sent);
		Assert.Equal(BSGameExtensions.Sublist.TheirTurn, sent.GetSublist());

		// Eve installs the game and registers with the invited email: the game waits for her.
		NewPhone();
		NewLoginPanel.instance.Show();
		AccountTests.Type("emailInput", email);
		NewLoginPanel.instance.OnLoginClicked();
		EngineHost.Frames(90);
		BSGame game = Games().Single();
		Assert.Equal(sent.Uuid, game.Uuid);
		Assert.Equal(bob.Uuid, game.OtherUuid);
		Assert.Equal(BSGameExtensions.Sublist.YourTurn, game.GetSublist());
		NewAsyncGameMenu.instance.GameSelected(game);
		EngineHost.Frames(30);
		Assert.Equal(new byte[] { 7, 8, 9 }, GameState.instance.GetByteData());
		Assert.Equal(1, GameState.instance.GetCurrentRound());
		Assert.Equal(game.Uuid, GameState.multiplayerSession.Game.Uuid);

		GameState.instance.SaveByteData(new byte[] { 7, 8, 9, 10 });
		GameState.instance.SetCurrentRound(2);
		VersusGameOver.instance.OnRoundOver(false, false);
		EngineHost.Frames(60);
		game = Games().Single();
		Assert.Equal(BSGameExtensions.Sublist.TheirTurn, game.GetSublist());
		Assert.True(game.Notify);
		NewAsyncGameMenu.instance.OnGameNotifyClicked(game);
		EngineHost.Frames(30);
		Assert.False(Games().Single().Notify);
		NewAsyncGameMenu.instance.RemoveGame(game);
		EngineHost.Frames(30);
		Assert.Empty(Games());
	}
}
