/*
 * Holds the inspector-set data for one store product and answers the store's questions about it:
 * which price and currency apply, whether it can be bought, owned or equipped, and how it sorts.
 * Ownership, equip state and item counts come from the StoreManager and InventoryManager
 * singletons. Price reads first call StoreManager.UpdateCloudPrices. Subclasses override the
 * virtual getters to supply per-level or per-kind values.
 */
using UnityEngine;
using System;

public class StoreItem : MonoBehaviour, IComparable {
	public bool isVisible = true;

	public string productKey;
	public string productName;
	public string productDesc;
	public string lockedDesc;
	public string alreadyBoughtDesc;
	
	public GameObject buttonPrefab;
	
	public StoreManager.CategoryType myCategory;
	public string subCategory;
	public float  displayOrder;
	
	public int regularPrice;
	[HideInInspector]public int salePrice;
	public bool  isOnSale;
	public string saleDesc;

 	public string priceString;
	
	public bool isInventoried;
	public bool isDefault;
	public bool isFeatured;
	public bool isHiddenIfOwned;
	public bool isNoAds;
	public bool isSimpleOffOn;
	
	public enum ActionType 
	{
		None,
		Offers,
		FacebookConnect
	}
	
	public ActionType actionType;
	
	public InventoryManager.ComsumableType currencyUsed;
	
	public string appleProductIdFull;
	public string appleProductIdFree;
	public string googleProductId;
	
	public Texture2D buttonIcon;
    public Texture2D buttonIconLocked;

    public bool allowPriceColoring = true;
    public Color uncolouredPriceColor = Color.yellow;
    public Color affordablePriceColor = Color.green;
    public Color unaffordablePriceColor = Color.red;
    public Color featuredPriceColor = Color.blue;

	public bool usesInGameCurrency = true;

	public bool isConsumable;
	
	public float unlockedAtLevel;
	public Achievement unlockWithAchievement;
	
	/// <summary>
	/// Returns the full Apple identifier only when the platform string equals "iOS-Payed"; any
	/// other platform value yields the free identifier.
	/// </summary>
	public string appleProductId
	{
		get
		{
			if (GameConstants.app_platform == "iOS-Payed")
			{
				return appleProductIdFull;
			}
			else
			{
				return appleProductIdFree;
			}
		}
	}
			
	void Start() 
	{
		
	}
	
	public virtual string GetDescription()
	{
		return productDesc;
	}
	
	public virtual string GetLockedDescription()
	{
		return lockedDesc;
	}
	
	public virtual int GetCurrentPrice()
	{
		return GetCurrentPrice(StoreManager.instance);
	}
	
	public virtual int GetCurrentPrice(StoreManager storeManager)
	{
	    // Called before the sale flag and prices are read, so any change it makes to this item
	    // shows up in the returned price.
	    storeManager.UpdateCloudPrices(this);

        if (isOnSale)
			return salePrice;
		else
			return regularPrice;
	}
	
	public virtual InventoryManager.ComsumableType GetCurrencyUsed()
	{
		return currencyUsed;
	}
	
	/// <summary>
	/// Sorts ascending by displayOrder, and equal orders compare as 0. The cast throws for objects
	/// that are not StoreItems.
	/// </summary>
	public int CompareTo(System.Object otherObj)
	{
        StoreItem otherStoreItem = (StoreItem) otherObj;
		if (displayOrder > otherStoreItem.displayOrder)
				return 1;
		if (displayOrder < otherStoreItem.displayOrder)
				return -1;
		else
				return 0;
	}

    /// <summary>
    /// Checks run in order and the first failing one returns false; the default currency of -1
    /// skips both money checks.
    /// </summary>
    public bool IsBuyable(int currency = -1)
    {
        // A fetched price entry marked invisible blocks purchase whatever the other settings are;
        // items without an entry skip this check.
        if (FetchPrices.GetProdNameToPrice != null && FetchPrices.GetProdNameToPrice.ContainsKey(productKey))
        {
            if (FetchPrices.GetProdNameToPrice[productKey].isVisible == false)
            {
                return false;
            }
        }


		// If defined, also make sure we have enough money.
		if (currency > -1)
		{
			// Fails only when no applicable price fits: with sale 50, regular 100 and currency 60
			// the sale price passes; with currency 40 it fails.
			if ((isOnSale == false || salePrice > currency) && regularPrice > currency)
			{
				return false;
			}
		}

        if (isDefault || isVisible == false || unlockWithAchievement != null)
        {
            return false;
        }
        if (this is UpgradeItem)
        {
            UpgradeItem upgradeItem = (UpgradeItem)this;

            // The owned count is the current upgrade level: with three levelBoosts, levels 0 to 2
            // are buyable and level 3 is not.
            int level = InventoryManager.instance.GetItemCount(upgradeItem.upgradableType);

			if (currency > -1)
			{
				// Also requires the current level's price to be affordable, not just the base
				// prices checked above.
				return (level < upgradeItem.levelBoosts.Length && upgradeItem.GetCurrentPrice(StoreManager.instance) <= currency);
			}

			return (level < upgradeItem.levelBoosts.Length);
        }
        else if (this is EquipableItem)
        {
            // Equipable items are buyable only while not owned; other kinds reach true.
            return (!StoreManager.instance.isOwned(this) && !isDefault);
        }
        return true;
    }

    public virtual bool isEquippable()
    {
		// Locking by an unfinished achievement comes first, so even default items are then not
		// equippable.
		if (unlockWithAchievement && !unlockWithAchievement.IsCompleted())
			return false;

        if (isDefault || StoreManager.instance.isOwned(this))
        {
            if (this is EquipableItem)
            {
                return true;
            }
        }
        return false;
    }

    public bool isEquipped()
    {
        return StoreManager.instance.isEquipped(this);
    }

    public bool isOwned()
    {
	    // Boards decide ownership themselves, and No Ads items count as owned on the paid iOS
	    // platform without asking the store.
	    if (this is BoardItem)
        {
            return ((BoardItem)this).isBoardOwned();
        }
		else if (isNoAds && GamePlatform.app_platform == "iOS-Payed")
		{
            return true;
		}
        else
        {
            return StoreManager.instance.isOwned(this);
        }
    }

	public virtual string GetInventoryText()
	{
		if (isInventoried)
			return "You have: " + InventoryManager.instance.GetItemCount(productKey);
	
		return string.Empty;
	}
    public virtual string GetPriceString()
    {
        return GetCurrentPrice().ToString();
    }
}
