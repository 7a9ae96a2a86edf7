using System;
using UnityEngine;
using Xunit;
using static TestSetup;

// The arena from the program's start: opponents that other phones' players leave on the game server,
// runes, medals, the rank and the weekly reward.
public class ArenaTests : IDisposable
{
	static bool someoneVisited;

	public void Dispose()
	{
		CollectionTests.Clean();
	}

	static int Count(CurrencyType type)
	{
		return InventoryManager.Instance.GetCurrencyCount(type);
	}

	// A fresh install at the arena's level opens the arena: the visit leaves the player's record on
	// the server and lists the opponents it answers (another phone's player has been there first).
	static ArenaOpponentDisplay OpenArena(string name)
	{
		if (!someoneVisited)
		{
			someoneVisited = true;
			OpenArena("Bob");
		}
		ProgressionTests.Boot();
		AccountTests.Until(() => BSUserManager.Instance.LoggedIn);
		KeychainPrefs.SetInt(DataKeys.LEVEL_KEY, 5);
		KeychainPrefs.SetString(DataKeys.USER_NAME_KEY, name);
		Tap("NewMainMenu", "ArenaPressed");
		AccountTests.Until(() => ArenaOpponentsManager.instance.lastValidationKey != string.Empty);
		EngineHost.Frames(2);
		return NewArenaPanel.instance.opponentDisplays[0];
	}

	// Through the end screen (and the day's reward, if it shows) back to the arena's new opponents.
	static void EndScreen()
	{
		EngineHost.Frames(300);
		if (DailyRewardPanel.Instance.showing) Tap("DailyRewardPanel", "DoneViewingReward");
		EngineHost.Frames(300);
		Tap("VictoryDefeat", "CloseVictoryDefeat");
		AccountTests.Until(() => !GameMain.instance.isPlaying && NewArenaPanel.instance.opponentDisplays[0].gameObject.activeSelf);
	}

	// A match against the first opponent that ends on the player's first move (a discard): their castle or ours is down.
	static void Fight(bool win)
	{
		Tap("NewArenaPanel/Opponent0", "BattleOpponent");
		EngineHost.Frames(240);
		NewAbstractGameHandler game = GameMain.instance.currentGameMode;
		(win ? game.rightPlayer : game.leftPlayer).tower = 0;
		GameMain.instance.DiscardCard(1);
		EngineHost.Frames(250);
		Assert.True(GameMain.instance.gameFinished);
		EndScreen();
	}

	[Fact]
	public void ArenaMatchAgainstAnotherPlayerSpendsARuneAndPaysMedalsAndTheDaysReward()
	{
		ArenaOpponentDisplay first = OpenArena("Ada");
		Assert.True(first.gameObject.activeSelf);
		string opponent = first.opponentNameDisplay.text;
		int reward = int.Parse(first.opponentRewardDisplay.text);
		Assert.Equal(5f, ArenaEnergyManager.instance.CurrentEnergy);
		int coins = Count(CurrencyType.Coins), xp = PlayerLevelManager.Instance.GetCurrentXP();

		Tap("NewArenaPanel/Opponent0", "BattleOpponent");
		EngineHost.Frames(240);
		Assert.True(GameMain.instance.IsArena());
		Assert.Equal(opponent, KeychainPrefs.GetString(DataKeys.CURRENT_OPPONENT_NAME));
		Assert.Equal(4f, ArenaEnergyManager.instance.CurrentEnergy, 2);
		PlayerEntity human = GameMain.instance.currentGameMode.leftPlayer, ai = GameMain.instance.currentGameMode.rightPlayer;
		Assert.Equal(new[] { 20, 10, 20, 10 }, new[] { human.tower, human.wall, ai.tower, ai.wall });
		// A weakened opponent and an attack in the first hand, so that the match ends on the first move (both
		// players may build for ever: only a fallen castle ends a match).
		ai.tower = 2;
		ai.wall = 0;
		BattleTests.Deal(human, 1, "Fire Arrows");
		BattleTests.PlayToTheEnd(human);
		bool won = ai.tower <= 0;
		// The first arena match of the day pays the day's 20 coins; it waits on its panel.
		EngineHost.Frames(300);
		Assert.True(DailyRewardPanel.Instance.showing);
		EndScreen();
		// A win pays the opponent's medals towards the rank and as many coins, a loss 5 coins; no XP.
		Assert.Equal(won ? 1 : 0, KeychainPrefs.GetInt(SinglePlayerConstants.CURRENT_ARENA_WINS));
		Assert.Equal(won ? 1 : 0, LeaderboardPanel.instance.NumberWinsForRank());
		Assert.Equal(won ? reward : 0, KeychainPrefs.GetInt("PreArnWins"));
		Assert.Equal(coins + (won ? reward : 5) + 20, Count(CurrencyType.Coins));
		Assert.Equal(xp, PlayerLevelManager.Instance.GetCurrentXP());
		Assert.True(NewArenaPanel.instance.isShowing);
	}

	[Fact]
	public void WithoutRunesTheArenaOffersARefillForGemsAndRunesComeBackOnTheNetworkClock()
	{
		Environment.SetEnvironmentVariable("GAME_NTP_SERVER", "127.0.0.1:" + NTP.NtpServer.Start(0));
		OpenArena("Cy");
		ArenaEnergyManager runes = ArenaEnergyManager.instance;
		runes.ConsumeEnergy(runes.MaxEnergy);
		Tap("NewArenaPanel/Opponent0", "BattleOpponent");
		EngineHost.Frames(30);
		Assert.False(GameMain.instance.isPlaying);
		Assert.True(NewGenericDialog.instance.arenaGroup.activeSelf);
		// Too few gems: no refill; then runeRefillCost gems fill the runes.
		InventoryManager.Instance.SpendCurrency("test", CurrencyType.Gems, -Count(CurrencyType.Gems));
		Tap("NewGenericDialog", "BuyRunes");
		Tap("NewGenericDialog", "OnYesClicked");
		Assert.True(runes.CurrentEnergy < 1);
		InventoryManager.Instance.AwardCurrency(CurrencyType.Gems, InventoryManager.CurrencyAwardType.Free, GameConstants.runeRefillCost + 3);
		Tap("NewGenericDialog", "BuyRunes");
		Tap("NewGenericDialog", "OnYesClicked");
		Assert.Equal(runes.MaxEnergy, runes.CurrentEnergy);
		Assert.Equal(3, Count(CurrencyType.Gems));
		// The meter fills in an hour of network time, up to the cap.
		AccountTests.Until(() => FetchTime.GetInstance().NtpAvailable());
		runes.ConsumeEnergy(runes.MaxEnergy);
		runes.LastFillTime = FetchTime.GetInstance().GetNtpTime().AddMinutes(-24).AddSeconds(-1);
		EngineHost.Frames(2);
		Assert.Equal(2, (int)runes.CurrentEnergy);
		// The out-of-runes dialog's timer tells the time to the next rune (12 minutes each).
		Assert.StartsWith("11 mins and 5", runes.GetTimeRemainingWordString());
		runes.LastFillTime = FetchTime.GetInstance().GetNtpTime().AddHours(-2).AddSeconds(-1);
		EngineHost.Frames(2);
		Assert.Equal(runes.MaxEnergy, runes.CurrentEnergy);
	}

	[Fact]
	public void ThreeWinsRankThePlayerWithTheirMedalsAndTheWeeksEndPaysTheRanksPrize()
	{
		OpenArena("Dee");
		// A loss counts no win and pays no medals.
		Fight(false);
		Assert.Equal(0, LeaderboardPanel.instance.NumberWinsForRank());
		Assert.Equal(0, KeychainPrefs.GetInt("PreArnWins"));
		// A win pays the opponent's reward in coins; the first two wins' medals wait on the phone, the third
		// sends them all to the leaderboard.
		int medals = 0;
		for (int win = 1; win <= 3; win++)
		{
			int coins = Count(CurrencyType.Coins);
			Fight(true);
			medals += KeychainPrefs.GetInt(DataKeys.CURRENT_OPPONENT_REWARD);
			Assert.Equal(coins + KeychainPrefs.GetInt(DataKeys.CURRENT_OPPONENT_REWARD), Count(CurrencyType.Coins));
			Assert.Equal(win, LeaderboardPanel.instance.NumberWinsForRank());
			if (win < 3) Assert.Equal(medals, KeychainPrefs.GetInt("PreArnWins"));
		}
		AccountTests.Until(() => KeychainPrefs.GetInt(DataKeys.ARENA_MEDALS_KEY) == medals);
		Assert.Equal(medals, KeychainPrefs.GetInt(DataKeys.ARENA_MEDALS_KEY));
		// The leaderboard, opened by the main menu's button (its answer comes while the panel fades in),
		// lists the player with the posted medals.
		Tap("NewMainMenu", "LeaderboardPressed");
		AccountTests.Until(() => LeaderboardPanel.instance.leaderboardGrid.GetComponentInChildren<LeaderboardButton>() != null);
		Assert.Equal(1, LeaderboardPanel.instance.myRank);
		LeaderboardButton mine = Array.Find(LeaderboardPanel.instance.leaderboardGrid.GetComponentsInChildren<LeaderboardButton>(), b => b.nameLabel.color == Color.yellow);
		Assert.Equal(medals.ToString(), mine.pointsLabel.text);
		Assert.Equal("1", mine.rankLabel.text);

		// The week ends on the server: the main menu tells of it and the leaderboard pays rank 1's gems.
		Tap("NewArenaPanel", "OnCloseClicked");
		EngineHost.Frames(60);
		TestSetup.Server.EndSeason();
		int gems = Count(CurrencyType.Gems);
		LeaderboardPanel.instance.FetchLeaderboardAndRank();
		AccountTests.Until(() => WeeklyRewardPanel.instance.IsWeeklyAwardWaiting());
		Assert.Equal(1, KeychainPrefs.GetInt(DataKeys.ARENA_LAST_RANK_KEY));
		Assert.Equal(0, LeaderboardPanel.instance.NumberWinsForRank());
		EngineHost.Frames(5);
		Tap("NewGenericDialog", "OnYesClicked");
		Assert.Equal(gems + 30, Count(CurrencyType.Gems));
		LeaderboardPanel.instance.ShowFromMain();
		Assert.Equal(gems + 30, Count(CurrencyType.Gems));
	}
}
