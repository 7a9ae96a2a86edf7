/*
 * Drives the card store the way a player would and checks what each purchase does to the player's
 * coins, gems, dust and card collection. The static constructor points the game at a time server
 * on this machine before any test runs, and Dispose cleans up after each test. OpenStore creates a
 * player of a given level and opens the store from the main menu. Tap then presses a button in the
 * store's button container, waits, and can also confirm the dialog that opens.
 */
using UnityEngine;
using Xunit;

// The card game's store, from the program's start with taps sent as the buttons send them.
public class StoreTests : System.IDisposable
{
	/// <summary>
	/// xUnit creates a new instance for each test and disposes it afterwards, so each test's player
	/// data is removed before the next test runs.
	/// </summary>
	public void Dispose() { CollectionTests.Clean(); }

	// The bundle's 48 hours run on network time: a time server of this machine answers.
	static StoreTests()
	{
		// The value returned by Start is used as the port after the loopback address.
		System.Environment.SetEnvironmentVariable("GAME_NTP_SERVER", "127.0.0.1:" + NTP.NtpServer.Start(0));
	}

	static int Coins { get { return InventoryManager.Instance.GetCurrencyCount(CurrencyType.Coins); } }
	static int Gems { get { return InventoryManager.Instance.GetCurrencyCount(CurrencyType.Gems); } }

	/// <summary>
	/// Pass yes as false when a tap only switches tabs, or when the test reads the dialog's title
	/// before deciding what to do. The 60 frames let the dialog appear, and the 30 frames after Yes
	/// let the purchase finish.
	/// </summary>
	static void Tap(string button, bool yes = true)
	{
		NewStoreScreenPanel.Instance.buttonAddControl.transform.Find(button).gameObject.SendMessage("ButtonHit");
		EngineHost.Frames(60);
		if (yes) NewGenericDialog.instance.SendMessage("OnYesClicked");
		EngineHost.Frames(30);
	}

	static void OpenStore(int level)
	{
		CollectionTests.NewUser(level);
		NewMainMenu.instance.SendMessage("StoreButtonPressed");
		EngineHost.Frames(90);
	}

	[Fact]
	public void ACardPackBoughtWithCoinsGoesToTheCollectionAndShowsItsCard()
	{
		OpenStore(2);
		// A new level-2 player starts with 100 coins.
		Assert.Equal(100, Coins);
		int before = CollectionTests.Count("collection", null);
		Tap("Cards", false);
		Tap("Single");
		// 100 coins minus the 50-coin price leaves 50, and the single pack adds exactly one card.
		Assert.Equal(50, Coins);
		Assert.Equal(before + 1, CollectionTests.Count("collection", null));
		// The first card view of the reward panel shows the card that was drawn. That card must be
		// in the collection and must be listed under the new-cards key.
		string card = NewPackRewardPanel.Instance.cardViews[0].cardsName;
		Assert.True(CollectionTests.Count("collection", card) > 0);
		Assert.True(NewPackRewardPanel.Instance.isShowing);
		Assert.Contains(card, KeychainPrefs.GetString(DataKeys.NEW_CARDS_KEY));
	}

	[Fact]
	public void VirtualPurchasesNeedTheirPriceAndGiveWhatTheySay()
	{
		OpenStore(2);
		Tap("Cards", false);
		Tap("Basic", false);
		Assert.Equal("Insufficient Coins", NewGenericDialog.instance.titleLabel.text);
		Assert.Equal(100, Coins);
		Tap("Dust", false);
		Assert.Equal("Insufficient Crystals", NewGenericDialog.instance.titleLabel.text);
		InventoryManager.Instance.AwardCurrency(CurrencyType.Gems, InventoryManager.CurrencyAwardType.Free, 20);
		// The player had 10 gems plus the 20 just given, which makes 30. The purchase brings gems
		// to 0, so the dust costs 30 gems and gives 600 dust.
		Tap("Dust");
		Assert.Equal(0, Gems);
		Assert.Equal(600, InventoryManager.Instance.GetCurrencyCount(CurrencyType.EnchantDust));
		InventoryManager.Instance.AwardCurrency(CurrencyType.Coins, InventoryManager.CurrencyAwardType.Free, 100);
		int before = CollectionTests.Count("collection", null);
		// 100 coins plus the 100 just given make 200. Basic takes all 200 and adds four cards.
		Tap("Basic");
		Assert.Equal(0, Coins);
		Assert.Equal(before + 4, CollectionTests.Count("collection", null));
	}

	[Fact]
	public void RealMoneyPurchasesGoToTheBillerWhichAnswersUnpaid()
	{
		// The bundle comes with adventure progress; the billing stand-in refuses every payment.
		CollectionTests.NewUser(2);
		BundleTracker.instance.StartBundleDate();
		NewMainMenu.instance.SendMessage("StoreButtonPressed");
		EngineHost.Frames(90);
		Tap("NoAds");
		Assert.Equal("Purchase Incomplete", NewGenericDialog.instance.titleLabel.text);
		Assert.False(InventoryManager.Instance.IsNoAdsPurchased());
		Tap("Bundle");
		Assert.Equal("Purchase Incomplete", NewGenericDialog.instance.titleLabel.text);
		Assert.False(BundleTracker.instance.BundlePurchased());
		// The refused payments leave the starting 100 coins and 10 gems untouched.
		Assert.Equal(100, Coins);
		Assert.Equal(10, Gems);
		// Had the store been paid (as the biller reports it), the bundle and no-ads are given once.
		UnibillHelper.instance.OnPurchaseSuccess("starterbundle");
		UnibillHelper.instance.OnPurchaseSuccess("noads");
		// Together the two reported successes add 1000 coins to the 100, plus 200 dust. After
		// that, a further Bundle tap is answered with Already Purchased.
		Assert.Equal(1100, Coins);
		Assert.Equal(200, InventoryManager.Instance.GetCurrencyCount(CurrencyType.EnchantDust));
		Assert.True(InventoryManager.Instance.IsNoAdsPurchased());
		Tap("Bundle", false);
		Assert.Equal("Already Purchased", NewGenericDialog.instance.titleLabel.text);
	}

	[Fact]
	public void TheUnlockedBundleStaysOfferedAtTheNextStart()
	{
		CollectionTests.NewUser(2);
		// Waits until network time has been reached, so that the bundle's start date is recorded.
		Assert.True(ContentStandIn.FramesUntil(() => FetchTime.GetInstance().NtpAvailable()));
		BundleTracker.instance.StartBundleDate();
		// The next start: the bundle's 48 hours count once the network time is known.
		TestSetup.FreshEngine();
		EngineHost.LoadScene("LoadGame");
		EngineHost.Frames(120);
		Assert.True(ContentStandIn.FramesUntil(() => FetchTime.GetInstance().NtpAvailable()));
		EngineHost.Frames(10);
		Assert.True(BundleTracker.instance.BundleAvailable());
		// The range accepts 172800 seconds (48 hours) down to 169200, which allows for time
		// passing during the restart.
		Assert.InRange(BundleTracker.instance.SecondsToFill(), 47 * 3600, 48 * 3600);
		TestSetup.NoExceptions();
	}

	[Fact]
	public void RealMoneyItemsShowTheBillersPrices()
	{
		OpenStore(2);
		Tap("Crystals", false);
		// Prices are stored under the product id gems100, and the Gems100 button's label shows the
		// same text.
		Assert.Equal("$9.99", NewStoreScreenPanel.Instance.prodIdToPriceString["gems100"]);
		Assert.Equal("$9.99", NewStoreScreenPanel.Instance.buttonAddControl.transform.Find("Gems100").GetComponent<SimpleStoreItemButton>().itemPrice.text);
		TestSetup.NoExceptions();
	}
}
