/*
 * Prices and describes a tiered upgrade, using the inventory count of its upgradable type as the
 * level index into parallel per-level arrays. Once that level reaches the length of levelCosts,
 * the item gives price 0, the max-upgrade text and Coins as currency, and IsMaxed returns true.
 */
using UnityEngine;

public class UpgradeItem : StoreItem
{
	public InventoryManager.UpgradeableType upgradableType;

	public float[] levelBoosts;
	public float   defaultBoost;
		
	/// <summary>
	/// levelDescriptions and levelCurrency are indexed by the same level, so they need at least as
	/// many entries as levelCosts. With costs {100, 250}, level 0 costs 100, level 1 costs 250, and
	/// level 2 is maxed.
	/// </summary>
	public int[] levelCosts;
	public InventoryManager.ComsumableType[] levelCurrency;
	
	public string[] levelDescriptions;
	public string   maxUpgradeString;

	public StoreItem relatedStoreItem;
	
	void Awake()
	{
		// Set on Awake, so any inspector value is replaced.
		isConsumable = false;
	}
	
	public int GetCurrentUpdateLevel()
	{
		return InventoryManager.instance.GetItemCount(upgradableType);
	}
	
	public override string GetDescription()
	{
		int level = GetCurrentUpdateLevel();
		
		if (level < levelCosts.Length) 
			return levelDescriptions[level];
		else
			return maxUpgradeString;
	}

	public override int GetCurrentPrice(StoreManager storeManager)
	{
	    storeManager.UpdateCloudPrices(this);

        int level = GetCurrentUpdateLevel();
		
		if (level < levelCosts.Length) 
			return levelCosts[level];
		else
			return 0;
	}

	public override InventoryManager.ComsumableType GetCurrencyUsed()
	{
		int level = GetCurrentUpdateLevel();
		
		if (level < levelCosts.Length) 
			return levelCurrency[level];
		else
			return InventoryManager.ComsumableType.Coins;
	}
	
	public bool IsMaxed()
	{
		int level = GetCurrentUpdateLevel();
		
		if (level >= levelCosts.Length) 
			return true;
		else
			return false;
	}
}
