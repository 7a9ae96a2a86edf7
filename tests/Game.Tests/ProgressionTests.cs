using System;
using UnityEngine;
using Xunit;
using static TestSetup;

public class ProgressionTests : IDisposable
{
	// What a test saved to the cloud stand-in would stop the next test's start at the restore question.
	public void Dispose()
	{
		string cloud = System.IO.Path.Combine(Application.persistentDataPath, "SavedGames");
		if (System.IO.Directory.Exists(cloud)) System.IO.Directory.Delete(cloud, true);
	}

	// A fresh install: no saved values, no cloud save; the program starts and GameNew is up.
	internal static void Boot()
	{
		TestSetup.FreshEngine();
		KeychainPrefs.DeleteAll();
		KeychainPrefs.SetInt("FrstPlayed", 1);
		new ProgressionTests().Dispose();
		EngineHost.LoadScene("LoadGame");
		for (int i = 0; i < 600 && GameObject.Find("GameMain") == null; i++) EngineHost.Frame();
		EngineHost.Frames(60);
	}

	[Fact]
	public void EnergyRunsOutRefillsForGemsThroughTheDialogAndRegainsOverTime()
	{
		Boot();
		SinglePlayerEnergyManager energy = SinglePlayerEnergyManager.Instance;
		Assert.Equal(energy.MaxEnergy, energy.CurrentEnergy);
		energy.ConsumeEnergy(energy.MaxEnergy);
		Assert.True(energy.CurrentEnergy < 1);
		// With no energy the level's play button shows the refill dialog and starts no match.
		Tap("NewLevelSelectPanel", "ShowWorld", 0);
		Tap("NewLevelSelectPanel", "FocusLevel", 0);
		Tap("NewLevelSelectPanel", "StartInspectedLevelAtDifficulty", 0);
		Assert.True(NewGenericDialog.instance.isShowing);
		Assert.False(KeychainPrefs.HasKey(DataKeys.CURRENT_SINGLEPLAYER_WORLD));
		// Too few gems: no refill.
		InventoryManager.Instance.SpendCurrency("test", CurrencyType.Gems, -InventoryManager.Instance.GetCurrencyCount(CurrencyType.Gems));
		Tap("NewGenericDialog", "BuyGems");
		Tap("NewGenericDialog", "OnYesClicked");
		Assert.True(energy.CurrentEnergy < 1);
		InventoryManager.Instance.AwardCurrency(CurrencyType.Gems, InventoryManager.CurrencyAwardType.Free, GameConstants.energyRefillCost + 3);
		Tap("NewGenericDialog", "BuyGems");
		Tap("NewGenericDialog", "OnYesClicked");
		Assert.Equal(energy.MaxEnergy, energy.CurrentEnergy);
		Assert.Equal(3, InventoryManager.Instance.GetCurrencyCount(CurrencyType.Gems));
		// One point comes back per refill period, up to the cap, also after a span of whole minutes.
		energy.ConsumeEnergy(energy.MaxEnergy - 1);
		energy.LastFillTime = DateTime.Now.AddSeconds(-2.5 * SinglePlayerConstants.energyRefillRate);
		EngineHost.Frames(2);
		Assert.Equal(3, (int)energy.CurrentEnergy);
		energy.LastFillTime = DateTime.Now.AddDays(-1);
		EngineHost.Frames(2);
		Assert.Equal(energy.MaxEnergy, energy.CurrentEnergy);
	}

	static int CollectionCount(string card)
	{
		DeckEditor.LoadDeck(GameConstants.MainUserCollectionName);
		return DeckEditor.GetCountOfCardInCurrentDeck(card);
	}

	[Fact]
	public void ExperienceCarriesOverLevelsUpAndPaysEachLevelsReward()
	{
		Boot();
		EngineHost.Frames(40);
		PlayerLevelManager p = PlayerLevelManager.Instance;
		Assert.Equal(1, p.GetCurrentLevel());
		p.GainExperience(80);
		Assert.Equal(80, p.GetCurrentXP());
		// Level 2 gives its named card to the collection; the overflow carries over, the bar grows by 30%.
		string card = p.GetLevelupRewardData(2).specificCardName;
		int had = CollectionCount(card);
		p.GainExperience(50);
		Assert.Equal(new[] { 2, 30, 130 }, new[] { p.GetCurrentLevel(), p.GetCurrentXP(), p.GetRequiredXPtoLevelUp() });
		Assert.Equal(card, p.GetLastCardRewardedName());
		Assert.Equal(had + 1, CollectionCount(card));
		// Level 4 pays gems, level 10 raises the energy cap; every reward refills energy.
		int gems = InventoryManager.Instance.GetCurrencyCount(CurrencyType.Gems);
		KeychainPrefs.SetInt(DataKeys.LEVEL_KEY, 3);
		p.GainExperience(p.GetRequiredXPtoLevelUp() - 30);
		Assert.Equal(gems + p.GetLevelupRewardData(4).rewardAmount, InventoryManager.Instance.GetCurrencyCount(CurrencyType.Gems));
		Assert.Null(p.GetLastCardRewardedName());
		float max = SinglePlayerEnergyManager.Instance.MaxEnergy;
		SinglePlayerEnergyManager.Instance.ConsumeEnergy(3);
		KeychainPrefs.SetInt(DataKeys.LEVEL_KEY, 9);
		p.GainExperience(1000);
		Assert.Equal(10, p.GetCurrentLevel());
		Assert.Equal(max + 2, SinglePlayerEnergyManager.Instance.MaxEnergy);
		Assert.Equal(max + 2, SinglePlayerEnergyManager.Instance.CurrentEnergy);
		// At the cap XP stops.
		KeychainPrefs.SetInt(DataKeys.LEVEL_KEY, 49);
		p.GainExperience(100000);
		p.GainExperience(100000);
		Assert.Equal(new[] { 50, 0, 0 }, new[] { p.GetCurrentLevel(), p.GetCurrentXP(), p.GetRequiredXPtoLevelUp() });
	}

	[Fact]
	public void ACardRewardOfSeveralCopiesPutsThatManyIntoTheCollection()
	{
		Boot();
		EngineHost.Frames(40);
		PlayerLevelManager p = PlayerLevelManager.Instance;
		LevelReward reward = p.GetLevelupRewardData(2);
		reward.rewardAmount = 2;
		int had = CollectionCount(reward.specificCardName);
		p.GainExperience(p.GetRequiredXPtoLevelUp());
		Assert.Equal(2, p.GetCurrentLevel());
		Assert.Equal(Math.Min(had + 2, DeckEditor.maxSingleCardInDeck), CollectionCount(reward.specificCardName));
	}

	// The panel reads the last collection time when it starts, as on the next launch.
	static int DailyAfter(double hours, int streak)
	{
		KeychainPrefs.SetString(DataKeys.DAILYREWARD_LASTTIMECOLLECTED_KEY, DateTime.Now.AddHours(-hours).ToString());
		KeychainPrefs.SetInt(DataKeys.DAILYREWARD_CURRENTREWARD_KEY, streak);
		Tap("DailyRewardPanel", "Start");
		int coins = DailyRewardPanel.Instance.CheckIfEarnedDailyReward();
		EngineHost.Frames(90);
		return coins;
	}

	[Fact]
	public void DailyRewardGrowsEachDayPaysAGemOnTheFifthAndResetsAfterTwoDays()
	{
		Boot();
		int coins = InventoryManager.Instance.GetCurrencyCount(CurrencyType.Coins);
		int gems = InventoryManager.Instance.GetCurrencyCount(CurrencyType.Gems);
		Assert.Equal(60, DailyAfter(25, 2));
		Assert.Equal(3, KeychainPrefs.GetInt(DataKeys.DAILYREWARD_CURRENTREWARD_KEY));
		Assert.Equal(coins + 60, InventoryManager.Instance.GetCurrencyCount(CurrencyType.Coins));
		// Too soon: nothing.
		Assert.Equal(0, DailyAfter(12, 3));
		Assert.Equal(3, KeychainPrefs.GetInt(DataKeys.DAILYREWARD_CURRENTREWARD_KEY));
		// The fifth day pays a gem; the day after that starts over at 20 coins.
		DailyAfter(30, 4);
		Assert.Equal(gems + 1, InventoryManager.Instance.GetCurrencyCount(CurrencyType.Gems));
		Assert.Equal(5, KeychainPrefs.GetInt(DataKeys.DAILYREWARD_CURRENTREWARD_KEY));
		Assert.Equal(20, DailyAfter(24.5, 5));
		Assert.Equal(1, KeychainPrefs.GetInt(DataKeys.DAILYREWARD_CURRENTREWARD_KEY));
		// More than 48 hours away breaks the streak.
		coins = InventoryManager.Instance.GetCurrencyCount(CurrencyType.Coins);
		Assert.Equal(20, DailyAfter(50, 3));
		Assert.Equal(1, KeychainPrefs.GetInt(DataKeys.DAILYREWARD_CURRENTREWARD_KEY));
		Assert.Equal(coins + 20, InventoryManager.Instance.GetCurrencyCount(CurrencyType.Coins));
	}
}
