using System;
using UnityEngine;
using Xunit;

public class ProgressionTests
{
	static void Boot()
	{
		TestSetup.FreshEngine();
		KeychainPrefs.DeleteAll();
		EngineHost.LoadScene("LoadGame");
		EngineHost.Frames(120);
	}

	static void Tap(string target, string message, object arg = null)
	{
		GameObject.Find(target).SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		EngineHost.Frame();
	}

	[Fact]
	public void EnergyRunsOutRefillsForGemsThroughTheDialogAndRegainsOverTime()
	{
		Boot();
		SinglePlayerEnergyManager energy = SinglePlayerEnergyManager.Instance;
		Assert.Equal(energy.MaxEnergy, energy.CurrentEnergy);
		energy.ConsumeEnergy(energy.MaxEnergy);
		Assert.Equal(0f, energy.CurrentEnergy);
		// With no energy the level's play button shows the refill dialog and starts no match.
		Tap("NewLevelSelectPanel", "ShowWorld", 0);
		Tap("NewLevelSelectPanel", "FocusLevel", 0);
		Tap("NewLevelSelectPanel", "StartInspectedLevelAtDifficulty", 0);
		Assert.Equal(-1, KeychainPrefs.GetInt(DataKeys.LAST_WORLD_FOUGHT, -1));
		// Too few gems: no refill.
		InventoryManager.Instance.SpendCurrency("test", CurrencyType.Gems, -InventoryManager.Instance.GetCurrencyCount(CurrencyType.Gems));
		Tap("NewGenericDialog", "BuyGems");
		Tap("NewGenericDialog", "OnYesClicked");
		Assert.Equal(0f, energy.CurrentEnergy);
		InventoryManager.Instance.AwardCurrency(CurrencyType.Gems, InventoryManager.CurrencyAwardType.Free, GameConstants.energyRefillCost + 3);
		Tap("NewGenericDialog", "BuyGems");
		Tap("NewGenericDialog", "OnYesClicked");
		Assert.Equal(energy.MaxEnergy, energy.CurrentEnergy);
		Assert.Equal(3, InventoryManager.Instance.GetCurrencyCount(CurrencyType.Gems));
		// One point comes back per refill period, up to the cap.
		energy.ConsumeEnergy(energy.MaxEnergy - 1);
		energy.LastFillTime = DateTime.Now.AddSeconds(-2.5 * SinglePlayerConstants.energyRefillRate - 1);
		EngineHost.Frames(2);
		Assert.Equal(3, (int)energy.CurrentEnergy);
		energy.LastFillTime = DateTime.Now.AddDays(-1).AddSeconds(-1);
		EngineHost.Frames(2);
		Assert.Equal(energy.MaxEnergy, energy.CurrentEnergy);
	}
}
