using UnityEngine;
using Xunit;

public class LeaderboardTests : System.IDisposable
{
	public void Dispose()
	{
		CollectionTests.Clean();
	}

	[Fact]
	public void TheMainMenuReadsTheSeasonAndAnUnrankedGuestsRank()
	{
		AccountTests.NewPhone();
		AccountTests.Until(() => LeaderboardPanel.instance.myRank == -1);
		// A guest without arena wins is not on the board; the season's end comes from the server.
		Assert.Equal(-1, LeaderboardPanel.instance.myRank);
		Assert.InRange(LeaderboardPanel.instance.secondsLeft, 1001, 7 * 24 * 3600);
		LeaderboardPanel.instance.ShowFromMain();
		EngineHost.Frames(60);
		Assert.True(LeaderboardPanel.instance.isShowing);
	}

	[Fact]
	public void TheThirdArenaWinPostsTheMedalsThatTheRanksThenShow()
	{
		// Another player's arena record makes an opponent.
		AccountTests.NewPhone();
		NewArenaPanel.instance.FindOpponents();
		AccountTests.Until(() => ArenaOpponentsManager.instance.lastValidationKey != null);
		// A new phone that has played its first match.
		CollectionTests.Clean();
		KeychainPrefs.SetInt("FrstPlayed", 1);
		KeychainPrefs.Save();
		AccountTests.Start(true);
		// Two arena wins so far, worth 7 medals, kept on the phone until the third.
		KeychainPrefs.SetInt("ArnWns4Rnk", 2);
		KeychainPrefs.SetInt("PreArnWins", 7);
		NewArenaPanel.instance.FindOpponents();
		AccountTests.Until(() =>
		{
			NewArenaPanel.instance.BattleOpponent(0);
			return KeychainPrefs.GetInt(DataKeys.CURRENT_OPPONENT_REWARD) > 0;
		});
		int reward = KeychainPrefs.GetInt(DataKeys.CURRENT_OPPONENT_REWARD);
		AccountTests.Until(() => GameMain.instance.IsArena() && CardHandler.instance.playerHandCards[0] != null);
		EngineHost.Frames(120);
		// The opponent's castle falls with the next card.
		GameMain.instance.currentGameMode.rightPlayer.tower = 0;
		GameObject.Find("1").SendMessage("OnPress", true);
		GameObject.Find("1").SendMessage("OnPress", false);
		GameObject.Find("1").SendMessage("OnClick");
		CardPopupMenu.instance.SendMessage("OnDiscardClicked");
		AccountTests.Until(() => KeychainPrefs.GetInt(DataKeys.ARENA_MEDALS_KEY) == 7 + reward);
		Assert.Equal(7 + reward, KeychainPrefs.GetInt(DataKeys.ARENA_MEDALS_KEY));

		// The leaderboard, opened from the main menu, lists the player with the posted medals.
		LeaderboardPanel.instance.ShowFromMain();
		AccountTests.Until(() => LeaderboardPanel.instance.leaderboardGrid.GetComponentInChildren<LeaderboardButton>() != null);
		LeaderboardButton mine = System.Array.Find(LeaderboardPanel.instance.leaderboardGrid.GetComponentsInChildren<LeaderboardButton>(), b => b.nameLabel.color == Color.yellow);
		Assert.Equal((7 + reward).ToString(), mine.pointsLabel.text);
		Assert.Equal(LeaderboardPanel.instance.myRank.ToString(), mine.rankLabel.text);
	}
}
