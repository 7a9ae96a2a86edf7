using System;
using UnityEngine;
using Xunit;

public class AnalyticsTests : IDisposable
{
	public void Dispose()
	{
		AdsTests.Clean();
	}

	static AnalyticsTests()
	{
		Servers.Start();
	}

	static void Boot()
	{
		AdsTests.Boot();
		// The network time comes from a thread: wait for it as a player would.
		for (int i = 0; i < 300 && !FetchTime.GetInstance().NtpAvailable(); i++)
		{
			EngineHost.Frame();
			System.Threading.Thread.Sleep(10);
		}
	}

	static string Tap(string target, string message, object arg = null)
	{
		return AdsTests.Log(() =>
		{
			GameObject.Find(target).SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			EngineHost.Frame();
		});
	}

	[Fact]
	public void MenusAndSessionsLogTheirEventsToFlurryAndYerdy()
	{
		Boot();
		string log = Tap("NewMainMenu", "OnOptionsClicked");
		Assert.Contains("Flurry: event optionsScreenOpened", log);
		Assert.Contains("Yerdy: feature use Options", log);
		log = AdsTests.Log(() => EngineHost.Pause(true));
		Assert.Contains("Flurry: event Session Ended {Games Played=0,", log);
		Assert.Contains("Flurry: session ended", log);
		// Player level progression: level 1 starts it, a bucket level logs a step, others nothing.
		KeychainPrefs.SetInt(DataKeys.LEVEL_KEY, 1);
		Assert.Contains("progression Player Level started at 1", AdsTests.Log(GameEvents.PlayerLeveledUp));
		KeychainPrefs.SetInt(DataKeys.LEVEL_KEY, 5);
		Assert.Contains("progression Player Level reached 5", AdsTests.Log(GameEvents.PlayerLeveledUp));
		KeychainPrefs.SetInt(DataKeys.LEVEL_KEY, 6);
		Assert.DoesNotContain("progression", AdsTests.Log(GameEvents.PlayerLeveledUp));
	}

	// A match that ends on the AI's move logs the human's result, as the adventure's own event does.
	[Fact]
	public void AMatchLostOnTheAisMoveLogsTheHumansLoss()
	{
		ProgressionTests.Boot();
		TestSetup.NoExceptions();
		BattleTests.StartFirstLevel();
		NewAbstractGameHandler game = GameMain.instance.currentGameMode;
		// The human's move: a discard, which hands the turn to the AI.
		BattleTests.Discard(1);
		// The AI has chosen its card: the human's castle falls before its turn ends.
		AccountTests.Until(() => game.rightPlayer.playerDeck.lastPlayed.Count > 0);
		Assert.NotEmpty(game.rightPlayer.playerDeck.lastPlayed);
		game.leftPlayer.tower = 0;
		string log = AdsTests.Log(() => EngineHost.Frames(500));
		Assert.Contains("AdventureGameCompleted {Result=Loss", log);
		Assert.Contains("Flurry: event singlePlayerGameCompleted {result=loss", log);
		Assert.Contains("Flurry: event singlePlayerGameLoss", log);
		Assert.DoesNotContain("Exception: ", log);
		TestSetup.NoExceptions();
	}

	[Fact]
	public void StatsBuckets()
	{
		Assert.Equal("0-1", StatsTracking.ToRange(0, new[] { 2, 5 }));
		Assert.Equal("2-4", StatsTracking.ToRange(4, new[] { 2, 5 }));
		Assert.Equal("5+", StatsTracking.ToRange(9, new[] { 2, 5 }));
		Assert.Equal("5", StatsTracking.ToRange(5, StatsTracking.gamesPlayedBuckets));
		Assert.Equal(0, StatsTracking.ToNumericRangeBottom(10, StatsTracking.coinLevelBuckets));
		Assert.Equal(7500, StatsTracking.ToNumericRangeBottom(9000, StatsTracking.coinLevelBuckets));
		Assert.Equal(10000, StatsTracking.ToNumericRangeBottom(20000, StatsTracking.coinLevelBuckets));
	}

	[Fact]
	public void PausingSchedulesTheEnergyNotificationUnlessThePlayerTurnedThemOff()
	{
		Boot();
		SinglePlayerEnergyManager.Instance.ConsumeEnergy(3);
		string log = AdsTests.Log(() => EngineHost.Pause(true));
		int purge = log.IndexOf("purge with id 0");
		int add = log.IndexOf("add notification: Mines & Magic");
		int commit = log.IndexOf("call notifications over YerdyUnity");
		Assert.True(purge >= 0 && purge < add && add < commit, log);
		// The options switch turns them off: the old ones are purged and none are added.
		Tap("NewOptionsPanel", "OnNotificationClicked", false);
		log = AdsTests.Log(() => EngineHost.Pause(true));
		Assert.Contains("purge with id 0", log);
		Assert.DoesNotContain("add notification", log);
		Tap("NewOptionsPanel", "OnNotificationClicked", true);
		LocalNotificationManagerNew.instance.SetLocalNotificationsEnabled(false);
		Assert.DoesNotContain("add notification", AdsTests.Log(() => EngineHost.Pause(true)));
		log = AdsTests.Log(() => LocalNotificationManagerNew.instance.SetLocalNotificationsEnabled(true));
		Assert.Contains("add notification: Mines & Magic", log);
	}
}
