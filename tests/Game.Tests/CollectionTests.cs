using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Deck editing and the forge, from the program's start with taps sent as the buttons send them.
public class CollectionTests : System.IDisposable
{
	// No saved game, decks or cloud save stay behind (a newer cloud save holds the next start at a prompt).
	internal static void Clean()
	{
		KeychainPrefs.DeleteAll();
		foreach (string f in Directory.GetFiles(TestSetup.DataDir)) File.Delete(f);
		string saves = Path.Combine(TestSetup.DataDir, "SavedGames");
		if (Directory.Exists(saves)) Directory.Delete(saves, true);
	}

	public void Dispose() { Clean(); }

	// A first start of the game for a player at this level, with no saved decks or cloud save.
	internal static void NewUser(int level)
	{
		TestSetup.FreshEngine();
		Clean();
		((Dictionary<string, RawDeck>)typeof(DeckEditor).GetField("_persistantDeckCache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		DeckEditor.userDeckEncrypted = DeckEditor.userCollectionEncrypted = false;
		KeychainPrefs.SetInt(DataKeys.LEVEL_KEY, level);
		EngineHost.LoadScene("LoadGame");
		EngineHost.Frames(120);
		// The old menus' own first-play practice match (three real seconds after the start) is no test's job here.
		GameObject.Find("MenuManager").GetComponent<MenuManager>().StopAllCoroutines();
	}

	internal static int Count(string deck, string card)
	{
		DeckEditor.LoadDeck(deck);
		return card == null ? DeckEditor.GetCurrentlyLoadedDeckSize() : DeckEditor.GetCountOfCardInCurrentDeck(card);
	}

	static void Tap(CardAddControl row, string card)
	{
		row.transform.Find(card).gameObject.SendMessage("CardHit");
		EngineHost.Frames(40);
	}

	static void OpenDeckViewer()
	{
		NewMainMenu.instance.SendMessage("DeckViewerPressed");
		EngineHost.Frames(90);
	}

	[Fact]
	public void ACardMovedFromTheCollectionIsInTheNextMatchsDeck()
	{
		NewUser(3);
		OpenDeckViewer();
		Assert.Equal(30, Count("default", null));
		NewDeckViewer.Instance.SendMessage("SwitchViewCollection");
		EngineHost.Frames(40);
		Tap(NewDeckViewer.Instance.collectionAddControl, "Catapult");
		Assert.Equal(31, Count("default", null));
		Assert.Equal(1, Count("default", "Catapult"));
		Assert.Equal(0, Count("collection", "Catapult"));
		Assert.NotNull(NewDeckViewer.Instance.deckAddControl.transform.Find("Catapult"));
		// The match takes the edited deck, and so does the next start (from the saved, encrypted file).
		Assert.Equal(31, new Deck(GameConstants.MainUserDeckName, false).cardsInDeck.Count);
		((Dictionary<string, RawDeck>)typeof(DeckEditor).GetField("_persistantDeckCache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		Assert.Equal(1, DeckEditor.FetchPersistantDeck(GameConstants.MainUserDeckName).cardsInDeck.Single(c => c.cardName == "Catapult").countInDeck);
	}

	[Fact]
	public void TheDeckKeepsThirtyCardsAndThreeCopiesAtMost()
	{
		NewUser(3);
		DeckEditor.LoadDeck("default");
		DeckEditor.AddCardToDeck("Pickpocket", 3);
		DeckEditor.SaveDeckChanges();
		OpenDeckViewer();
		// 33 cards: three may go back to the collection, the fourth may not.
		for (int i = 0; i < 3; i++) Tap(NewDeckViewer.Instance.deckAddControl, "Stone Block");
		Tap(NewDeckViewer.Instance.deckAddControl, "Mortar Mix");
		Assert.Equal(30, Count("default", null));
		Assert.Equal(0, Count("default", "Stone Block"));
		Assert.Equal(3, Count("default", "Mortar Mix"));
		Assert.Equal(3, Count("collection", "Stone Block"));
		Assert.Equal("Deck Size", NewGenericDialog.instance.titleLabel.text);
		NewDeckViewer.Instance.SendMessage("SwitchViewCollection");
		EngineHost.Frames(40);
		Tap(NewDeckViewer.Instance.collectionAddControl, "Pickpocket");
		Assert.Equal("Limit Reached!", NewGenericDialog.instance.titleLabel.text);
		Assert.Equal(3, Count("default", "Pickpocket"));
		Assert.Equal(2, Count("collection", "Pickpocket"));
	}

	// Closed in the collection view, the editor opens on the deck again: a card tapped there is still held to thirty.
	[Fact]
	public void ClosedInTheCollectionViewAndOpenedAgainTheDeckStillKeepsThirty()
	{
		NewUser(3);
		OpenDeckViewer();
		NewDeckViewer.Instance.SendMessage("SwitchViewCollection");
		EngineHost.Frames(40);
		NewDeckViewer.Instance.SendMessage("OnCloseClicked");
		EngineHost.Frames(40);
		OpenDeckViewer();
		Tap(NewDeckViewer.Instance.deckAddControl, "Stone Block");
		Assert.Equal("Deck Size", NewGenericDialog.instance.titleLabel.text);
		Assert.Equal(30, Count("default", null));
		Assert.Equal(3, Count("default", "Stone Block"));
	}

	static int Dust { get { return InventoryManager.Instance.GetCurrencyCount(CurrencyType.EnchantDust); } }

	static void OpenForgeOn(string card)
	{
		NewMainMenu.instance.SendMessage("CatalogueViewerPressed");
		EngineHost.Frames(90);
		NewCatalogueViewer.Instance.deckAddControl.transform.Find(card).gameObject.SendMessage("CardHit");
		EngineHost.Frames(30);
	}

	[Fact]
	public void TheForgeSellsACardForDustAndCraftsOneIntoTheCollection()
	{
		NewUser(4);
		OpenForgeOn("Pickpocket");
		CardEnchantPanel.Instance.SendMessage("SellCard");
		Assert.Equal(5, Dust);
		Assert.Equal(1, Count("collection", "Pickpocket"));
		CardEnchantPanel.Instance.SendMessage("BuyCard");
		Assert.Equal(5, Dust);
		Assert.Equal(1, Count("collection", "Pickpocket"));
		InventoryManager.Instance.AwardCurrency(CurrencyType.EnchantDust, InventoryManager.CurrencyAwardType.Free, 20);
		CardEnchantPanel.Instance.SendMessage("BuyCard");
		Assert.Equal(0, Dust);
		Assert.Equal(2, Count("collection", "Pickpocket"));
		Assert.Equal(30, Count("default", null));
	}

	[Fact]
	public void TheForgeAsksBeforeTheLastCopyKeepsTheDeckAndCraftsBesideAFullDeck()
	{
		NewUser(4);
		OpenForgeOn("Catapult");
		// The last copy: only once the player says yes.
		CardEnchantPanel.Instance.SendMessage("SellCard");
		Assert.Equal("Careful!", NewGenericDialog.instance.titleLabel.text);
		Assert.Equal(1, Count("collection", "Catapult"));
		NewGenericDialog.instance.SendMessage("OnYesClicked");
		Assert.Equal(0, Count("collection", "Catapult"));
		int dust = CardUtil.GetDustSellValue("Catapult");
		Assert.Equal(dust, Dust);
		// Three in a deck of thirty: none may go, and a crafted fourth goes to the collection.
		CardEnchantPanel.Instance.SendMessage("DoneWithCard");
		EngineHost.Frames(30);
		OpenForgeOn("Stone Block");
		CardEnchantPanel.Instance.SendMessage("SellCard");
		Assert.Equal("Your Deck is too small!", NewGenericDialog.instance.titleLabel.text);
		Assert.Equal(dust, Dust);
		InventoryManager.Instance.AwardCurrency(CurrencyType.EnchantDust, InventoryManager.CurrencyAwardType.Free, 25 - dust);
		CardEnchantPanel.Instance.SendMessage("BuyCard");
		Assert.Equal(0, Dust);
		Assert.Equal(3, Count("default", "Stone Block"));
		Assert.Equal(1, Count("collection", "Stone Block"));
	}

	[Fact]
	public void SalvagingExtrasTakesCopiesAboveThreeFromTheCollection()
	{
		NewUser(4);
		DeckEditor.LoadDeck("collection");
		DeckEditor.AddCardToDeck("Stone Block", 2, false);
		DeckEditor.AddCardToDeck("Citadel", 4, false);
		DeckEditor.SaveDeckChanges();
		OpenForgeOn("Pickpocket");
		CardEnchantPanel.Instance.SendMessage("DoneWithCard");
		EngineHost.Frames(30);
		NewCatalogueViewer.Instance.SendMessage("SalvageExtra");
		NewGenericDialog.instance.SendMessage("OnYesClicked");
		EngineHost.Frames(30);
		Assert.Equal(2 * CardUtil.GetDustSellValue("Stone Block") + CardUtil.GetDustSellValue("Citadel"), Dust);
		Assert.Equal(3, Count("default", "Stone Block"));
		Assert.Equal(30, Count("default", null));
		Assert.Equal(0, Count("collection", "Stone Block"));
		Assert.Equal(3, Count("collection", "Citadel"));
	}

	// Sells or crafts the open card twice, closes it, then salvages the extras with a yes.
	static void TwiceThenSalvageExtras(string action)
	{
		CardEnchantPanel.Instance.SendMessage(action);
		CardEnchantPanel.Instance.SendMessage(action);
		CardEnchantPanel.Instance.SendMessage("DoneWithCard");
		EngineHost.Frames(30);
		NewCatalogueViewer.Instance.SendMessage("SalvageExtra");
		NewGenericDialog.instance.SendMessage("OnYesClicked");
		EngineHost.Frames(30);
	}

	[Fact]
	public void SalvagingExtrasCountsTheCopiesHeldAtTheTap()
	{
		NewUser(4);
		DeckEditor.LoadDeck("collection");
		DeckEditor.AddCardToDeck("Pickpocket", 3, false);
		DeckEditor.SaveDeckChanges();
		// Five at the opening, two sold: none is extra.
		OpenForgeOn("Pickpocket");
		TwiceThenSalvageExtras("SellCard");
		Assert.Equal(3, Count("collection", "Pickpocket"));
		Assert.Equal(10, Dust);
		// Two crafted in the same visit: both are.
		InventoryManager.Instance.AwardCurrency(CurrencyType.EnchantDust, InventoryManager.CurrencyAwardType.Free, 40);
		NewCatalogueViewer.Instance.deckAddControl.transform.Find("Pickpocket").gameObject.SendMessage("CardHit");
		TwiceThenSalvageExtras("BuyCard");
		Assert.Equal(3, Count("collection", "Pickpocket"));
		Assert.Equal(10, Dust);
		TestSetup.NoExceptions();
	}
}
