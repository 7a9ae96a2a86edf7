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
}
