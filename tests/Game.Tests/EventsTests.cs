using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Community events: the game reads them from the server stand-in, counts the player's part and pays
// the personal milestones and the global prize.
public class EventsTests : IDisposable
{
	readonly List<string> events = new List<string>();

	public void Dispose()
	{
		foreach (string uuid in events) TestSetup.Server.EndEvent(uuid);
		CollectionTests.Clean();
	}

	// An event running on the server from an hour ago to an hour from now; the player starts at level 6, where events open.
	string Boot(string key, int target)
	{
		string uuid = TestSetup.Server.AddEvent(key, target, DateTime.UtcNow.AddHours(-1), DateTime.UtcNow.AddHours(1));
		events.Add(uuid);
		CollectionTests.NewUser(6);
		AccountTests.Until(() => EventsManager.instance.eventDict.ContainsKey(uuid));
		return uuid;
	}

	static void Tap(string target, string message)
	{
		GameObject.Find(target).SendMessage(message);
		EngineHost.Frames(30);
	}

	static int Coins { get { return InventoryManager.Instance.GetCurrencyCount(CurrencyType.Coins); } }
	static int Gems { get { return InventoryManager.Instance.GetCurrencyCount(CurrencyType.Gems); } }

	[Fact]
	public void SalvagedDustCountsForTheDustEventAndPaysTheMilestoneAndTheGlobalPrize()
	{
		string uuid = Boot("dust", 5);
		NewMainMenu.instance.SendMessage("CatalogueViewerPressed");
		EngineHost.Frames(90);
		NewCatalogueViewer.Instance.deckAddControl.transform.Find("Pickpocket").gameObject.SendMessage("CardHit");
		EngineHost.Frames(30);
		CardEnchantPanel.Instance.SendMessage("SellCard");
		CardEnchantPanel.Instance.SendMessage("DoneWithCard");
		AccountTests.Until(() => EventsManager.instance.eventDict[uuid].count == 5);
		Assert.Equal(5, EventsManager.instance.GetPlayerCount(EventsManager.instance.eventDict[uuid]));
		Assert.Equal("Milestone 1 Reached!", EventPrizeDialog.instance.milestoneLabel.text);
		int coins = Coins, gems = Gems;
		Tap("DialogEventPrize", "OnCancelClicked");
		Assert.Equal(coins + 100, Coins);
		// The server's count reached the target while the event runs: the goal is reached, its prize waits in the global view.
		Tap("Events/dust", "OpenFullScreen");
		Tap("Events/dustFull", "ShowGlobal");
		Assert.Equal("Global Reward Unlocked!", NewGenericDialog.instance.titleLabel.text);
		NewGenericDialog.instance.SendMessage("OnYesClicked");
		EngineHost.Frames(30);
		Assert.Equal(gems + 15, Gems);
		Assert.Equal(3, KeychainPrefs.GetInt(uuid + "dOne"));
	}

	[Fact]
	public void EachMilestoneIsReportedOnceAndInTurn()
	{
		// Adventure wins count for the battle event even when its panel was never shown.
		string uuid = Boot("battle", 1000);
		int[] steps = { 3, 3, 24, 1, 1, 19 };
		int[] levels = { 0, 1, 2, 3, 0, 4 };
		for (int i = 0; i < steps.Length; i++)
		{
			EventsManager.instance.MarkPersonalPrizeAwarded();
			EventsManager.instance.IncrementEvent(DataKeys.EVENT_BATTLE_ID, steps[i]);
			int level;
			Assert.Equal(levels[i] == 0 ? null : "battle", EventsManager.instance.GetPlayerPrize(out level));
			Assert.Equal(levels[i], level);
		}
		AccountTests.Until(() => EventsManager.instance.eventDict[uuid].count == 51);
		// The fourth milestone pays 5 gems.
		int gems = Gems;
		EventPanel.CheckForPrizes(false, null);
		Tap("DialogEventPrize", "OnCancelClicked");
		Assert.Equal(gems + 5, Gems);
		Assert.Null(EventsManager.instance.GetPlayerPrize(out _));
	}

	[Fact]
	public void AnEventThatEndsShortOfItsTargetTellsOfTheFailureAfterARestart()
	{
		string uuid = Boot("dust", 100);
		EventsManager.instance.IncrementEvent(DataKeys.EVENT_DUST_ID, 30);
		AccountTests.Until(() => EventsManager.instance.eventDict[uuid].count == 30);
		TestSetup.Server.EndEvent(uuid);
		// The next start finds no running event and asks the server how the one the player took part in ended.
		TestSetup.FreshEngine();
		EngineHost.LoadScene("LoadGame");
		EngineHost.Frames(120);
		AccountTests.Until(() => KeychainPrefs.HasKey(uuid + "dOne"));
		Assert.Equal(EventStatus.EndedFailed, EventsManager.instance.eventDict[uuid].status);
		int gems = Gems;
		EventPanel.CheckForPrizes(true, null);
		Tap("DialogEventPrize", "OnCancelClicked");
		Assert.Equal("Global Event Failed", NewGenericDialog.instance.titleLabel.text);
		Assert.Equal(gems, Gems);
		Assert.Equal(2, KeychainPrefs.GetInt(uuid + "dOne"));
		// The ended event is shown for a week after its end, and not once that week is over.
		Assert.Equal(uuid, EventsManager.instance.GetRelevantEvent("dust").eventUuid);
		EventsManager.instance.eventDict[uuid].endDate = DateTime.Now.AddDays(-9);
		Assert.Null(EventsManager.instance.GetRelevantEvent("dust"));
	}
}
