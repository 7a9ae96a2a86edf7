/*
 * The runner's store as its scene holds it: StoreManager loads the products and bundles from
 * Resources; this keeps the player's side in InventoryManager. The balance is the player's coins,
 * a product is owned once InventoryManager counts it, an in-game purchase takes its price in the
 * product's own currency, and equipping saves the item as InventoryManager's equipped one.
 */
using UnityEngine;

public class RunnerStoreManager : StoreManager
{
	public override string STORE_ROOT_PATH() { return "Products"; }
	public override string DLC_CLOUD_BUCKET() { return string.Empty; }
	public override bool DLC_ENABLED() { return false; }
	public override string CURRENCY_NAME() { return InventoryManager.ComsumableType.Coins.ToString(); }

	void Start()
	{
		InitStoreManager();
	}

	protected override void InitializePreview()
	{
		Preview preview = GetComponent<Preview>();
		if (preview != null)
		{
			preview.storeManager = this;
		}
	}

	// The consumables' amounts and prices as the cloud price list gives them.
	public override void UpdateConsumableValues()
	{
		foreach (StoreItem item in GetProductList().Values)
		{
			if (item is ConsumableItem)
			{
				UpdateCloudPrices(item);
			}
		}
	}

	public override int GetCurrentBalance()
	{
		return InventoryManager.instance.GetItemCount(InventoryManager.ComsumableType.Coins);
	}

	public override bool isOwned(StoreItem storeItem)
	{
		return InventoryManager.instance.OwnsItem(storeItem.productKey);
	}

	public override bool canPurchase(StoreItem storeItem)
	{
		return storeItem.IsBuyable() && storeItem.GetCurrentPrice(this) <= InventoryManager.instance.GetItemCount(storeItem.GetCurrencyUsed());
	}

	public override bool isEquipped(StoreItem storeItem)
	{
		return InventoryManager.instance.IsEquipped(storeItem);
	}

	public override void purchaseItem(StoreItem storeItem, InventoryManager.PurchaseType purchaseType)
	{
		if (purchaseType == InventoryManager.PurchaseType.InGameCurrency)
		{
			InventoryManager.instance.AddItemCount(storeItem.GetCurrencyUsed(), -storeItem.GetCurrentPrice(this), InventoryManager.TransactionType.Spent);
		}
		if (storeItem is ProductBundle)
		{
			((ProductBundle)storeItem).CompletePurchase();
		}
		else
		{
			InventoryManager.instance.PurchaseItem(storeItem, purchaseType);
		}
	}

	public override void SaveEquippedItem(StoreItem storeItem)
	{
		InventoryManager.instance.EquipItem(storeItem);
	}
}
