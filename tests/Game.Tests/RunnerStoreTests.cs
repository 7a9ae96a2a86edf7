using System.Linq;
using UnityEngine;
using Xunit;

// The runner's store: StoreManager over the Products and ProductBundles assets, its panel and buttons.
public class RunnerStoreTests : System.IDisposable
{
	public void Dispose() { CollectionTests.Clean(); }

	static int Count(InventoryManager.ComsumableType t) { return InventoryManager.instance.GetItemCount(t); }

	// The store's item list is static: a new start in this process begins without the last one's.
	static void NewUser()
	{
		((System.Collections.Generic.List<StoreItem>)typeof(StoreManager).GetField("storeItemList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
		CollectionTests.NewUser(1);
	}

	[Fact]
	public void AProductBoughtWithCoinsFromThePanelIsCountedAndPaid()
	{
		NewUser();
		Assert.IsType<RunnerStoreManager>(StoreManager.instance);
		MenuManager.Instance.OpenStorePanel();
		EngineHost.Frames(5);
		ProductButton[] buttons = MenuManager.Instance.storeMenu.GetComponentsInChildren<ProductButton>();
		Assert.Equal(new[] { "Coins1000", "Spins5", "Resurrects3", "Bucks20", "BeginnerBundle" }, buttons.Select(b => b.product.productKey).ToArray());
		InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Coins, 1600, InventoryManager.TransactionType.Earned);
		buttons[2].SendMessage("HandleBuyClick");
		Assert.Equal(100, Count(InventoryManager.ComsumableType.Coins));
		Assert.Equal(3, Count(InventoryManager.ComsumableType.Resurrects));
		// Too few coins for another: the in-app panel opens instead and nothing is paid.
		buttons[2].SendMessage("HandleBuyClick");
		Assert.Equal(100, Count(InventoryManager.ComsumableType.Coins));
		Assert.Same(MenuManager.Instance.offerwallPanel, MenuManager.Instance.currentMenu);
	}

	[Fact]
	public void PricesOwnershipEquipmentAndTheBundle()
	{
		NewUser();
		StoreManager store = StoreManager.instance;
		// The price list (downloaded or bundled) gives the price, on sale or not, and its currency.
		StoreItem coins = store.GetProduct("Coins1000");
		FetchPrices.CloudProduct listed = FetchPrices.GetProdNameToPrice["Coins1000"];
		int price = listed.isSaleActive ? listed.salePrice : listed.regPrice;
		Assert.Equal(price, coins.GetCurrentPrice());
		Assert.Equal(InventoryManager.ComsumableType.Bucks, coins.GetCurrencyUsed());
		Assert.False(store.canPurchase(coins));
		InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Bucks, price, InventoryManager.TransactionType.IAP);
		Assert.True(store.canPurchase(coins));
		store.purchaseAndEquipItem(coins, InventoryManager.PurchaseType.InGameCurrency);
		Assert.Equal(0, Count(InventoryManager.ComsumableType.Bucks));
		Assert.Equal(1000, Count(InventoryManager.ComsumableType.Coins));
		Assert.False(coins.isOwned());
		// The default board is owned and equipped from the start; it can't be bought.
		StoreItem board = store.GetProduct("DefaultBoard");
		Assert.True(board.isEquippable());
		Assert.False(board.IsBuyable());
		Assert.True(board.isEquipped());
		// The bundle takes its contents from the price list and gives them once bought.
		ProductBundle bundle = store.GetBundleForKey("BeginnerBundle");
		Assert.Equal(2000, bundle.softCurrencyAmount);
		Assert.Same(store.GetProduct("Spins5"), bundle.productAwards[0]);
		store.purchaseAndEquipItem(bundle, InventoryManager.PurchaseType.RealCash);
		Assert.Equal(3000, Count(InventoryManager.ComsumableType.Coins));
		Assert.Equal(10, Count(InventoryManager.ComsumableType.Bucks));
		Assert.Equal(5, Count(InventoryManager.ComsumableType.Spins));
		Assert.True(bundle.isOwned());
	}

	[Fact]
	public void AProductIsPaidAndPricedInItsOwnCurrency()
	{
		NewUser();
		MenuManager.Instance.OpenStorePanel();
		EngineHost.Frames(5);
		ProductButton spins = MenuManager.Instance.storeMenu.GetComponentsInChildren<ProductButton>()[1];
		// Spins5 costs bucks: coins don't pay for it, and its price shows unaffordable.
		InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Coins, 1600, InventoryManager.TransactionType.Earned);
		spins.SendMessage("HandleBuyClick");
		Assert.Equal(0, Count(InventoryManager.ComsumableType.Bucks));
		Assert.Equal(1600, Count(InventoryManager.ComsumableType.Coins));
		Assert.Same(MenuManager.Instance.offerwallPanel, MenuManager.Instance.currentMenu);
		Assert.Equal(spins.product.unaffordablePriceColor, spins.GetComponent<ProductButtonPrice>().priceText.color);
		TestSetup.NoExceptions();
	}

	[Fact]
	public void ANewStartListsEachProductOnce()
	{
		NewUser();
		int products = StoreManager.instance.GetStoreItems().Count;
		// The next start (same process, the list not cleared by hand) loads the products again: the panel shows each once.
		CollectionTests.NewUser(1);
		Assert.Equal(products, StoreManager.instance.GetStoreItems().Count);
		MenuManager.Instance.OpenStorePanel();
		EngineHost.Frames(5);
		Assert.Equal(new[] { "Coins1000", "Spins5", "Resurrects3", "Bucks20", "BeginnerBundle" }, MenuManager.Instance.storeMenu.GetComponentsInChildren<ProductButton>().Select(b => b.product.productKey).ToArray());
		TestSetup.NoExceptions();
	}
}
