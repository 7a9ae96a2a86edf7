/*
 * Abstract store base that, in Awake, builds lookup tables from the Products and ProductBundles
 * resource folders and answers product, bundle and in-app identifier queries against them.
 * Subclasses supply balance, ownership, purchase and save logic through the abstract members.
 * purchaseAndEquipItem chains the abstract purchase, the local equipped map and
 * UpdateConsumableValues. UpdateCloudPrices and GetBundleForKey read FetchPrices data on demand
 * and copy it onto item and bundle assets.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class StoreManager : MonoBehaviour {
	// each item has an unlockWithAchievement item as a a variable.  if the two names
	// are the same it's awarded to them
	
	public enum EquipType {Streaker, Mount, Upgradeable, Currency, Coins, GameMode, Fun, Censor, Board}
	
	
	public enum CategoryType {	InAppCurrency 
								, InGameCurrency
								, InAppSpins
								, None
								, InAppPremiumCurrency
								, SubCategories
								}
	
	public GenericDialog dialog;

	public abstract string STORE_ROOT_PATH();
	public abstract string DLC_CLOUD_BUCKET();
	public abstract bool DLC_ENABLED();
	public abstract string CURRENCY_NAME();
	
	
	/// <summary>
	/// InitStoreManager calls this after UpdateConsumableValues, and ResetPreviewItems calls it
	/// again.
	/// </summary>
	abstract protected void InitializePreview();
	
	public abstract void UpdateConsumableValues();
	
	public abstract int GetCurrentBalance();
	
	public abstract bool isOwned(StoreItem storeItem);
	public abstract bool canPurchase(StoreItem storeItem);
	public abstract bool isEquipped(StoreItem storeItem);
	public abstract void purchaseItem(StoreItem storeItem, InventoryManager.PurchaseType purchaseType);
	public abstract void SaveEquippedItem(StoreItem storeItem);
	
	
	/// <summary>
	/// In-memory equipped map kept by EquipAndSaveItem, separate from the map InventoryManager
	/// saves.
	/// </summary>
	private Dictionary<EquipType, EquipableItem> equippedItemByType = new Dictionary<EquipType, EquipableItem>();
	/// <summary>
	/// Maps every loaded item and bundle by productKey. Its enumeration order decides which match
	/// the linear searches below return first.
	/// </summary>
	private Dictionary<string, StoreItem> prodKeyToStoreItem = new Dictionary<string, StoreItem>();
	private Dictionary<EquipType, List<StoreItem>> equipToProds = new Dictionary<EquipType, List<StoreItem>>();	
	private Dictionary<string, ProductBundle> bundleKeyToBundle = new Dictionary<string, ProductBundle>();

	Dictionary<string, FetchPrices.CloudProduct> priceList;
	public static StoreManager instance;
	
	/// <summary>
	/// Keeps only the first instance; a later one destroys its GameObject before building any
	/// tables.
	/// </summary>
	void Awake()
	{
		if(instance != null)
		{
			GameObject.Destroy(gameObject);
			return;
		}
		
		instance = this;
		
		priceList = FetchPrices.GetProdNameToPrice;
		LoadStoreItems();
		LoadBundles();
	}

	/// <summary>
	/// This list is static, so it is cleared on each load, while the dictionaries belong to the
	/// instance.
	/// </summary>
	static List<StoreItem> storeItemList = new List<StoreItem>();
	
	void LoadStoreItems()
	{
		storeItemList.Clear();
		UnityEngine.Object[] storeItems = Resources.LoadAll("Products", typeof(StoreItem));
		UnityEngine.Object[] storeBundles = Resources.LoadAll("ProductBundles", typeof(StoreItem));

		List<UnityEngine.Object> allItems = new List<UnityEngine.Object>(storeItems);
		allItems.AddRange(storeBundles);
						
		foreach(UnityEngine.Object item in allItems)
		{
			StoreItem si = (StoreItem)item;
				
			// A missing name is only logged; the item is still registered.
			if(string.IsNullOrEmpty(si.productName))
			{
				UtilScript.LogError("Product is missing a Product Name: " + si.name);
			}
			
			storeItemList.Add(si);
			// Dictionary.Add throws on a repeated productKey, so every asset in both folders needs
			// a unique key.
			prodKeyToStoreItem.Add(si.productKey, si);
		
			if(si is EquipableItem)
			{
				EquipableItem equipableProd = (EquipableItem)si;
				
				if(!equipToProds.ContainsKey(equipableProd.equipType()))
				{
					equipToProds.Add(equipableProd.equipType(), new List<StoreItem>());
				}
				
				equipToProds[equipableProd.equipType()].Add(equipableProd);
			}
			
		}
		
		storeItemList.Sort();
	}
	
	public List<StoreItem> GetStoreItems()
	{
		return storeItemList;
	}
	
	/// <summary>
	/// Loads ProductBundle assets on their own; bundleKeyToBundle.Add also throws on a duplicate
	/// productKey.
	/// </summary>
	void LoadBundles()
	{
		foreach(UnityEngine.Object item in Resources.LoadAll("ProductBundles", typeof(ProductBundle)))
		{
			ProductBundle bundle = (ProductBundle) item;
			
			bundleKeyToBundle.Add(bundle.productKey, bundle);
			
		}
	}
	
	// we need to populate the price and award values in this 
	public ProductBundle GetBundleForKey(string bundleKey)
	{
		// An unknown key gives null. Otherwise the bundle asset is returned, filled from the price
		// list when the list and its entry exist and left as it is otherwise.
		if(!bundleKeyToBundle.ContainsKey(bundleKey))
			return null;
		
		ProductBundle bundle = bundleKeyToBundle[bundleKey];
		priceList = FetchPrices.GetProdNameToPrice;	
		
		if(priceList != null)
		{
			if(priceList.ContainsKey(bundle.productKey))
			{
				bundle.softCurrencyAmount = priceList[bundle.productKey].gems;
				bundle.premiumCurrencyAmount = priceList[bundle.productKey].bucks;
			
				int index = 0;
			
				// productAwards and productCounts are parallel arrays sized by awardKey, so
				// awardCount must be at least as long. A key with no product leaves null at its
				// index: awardKey [a, b] with b unknown gives [itemA, null].
				bundle.productAwards = new StoreItem[priceList[bundle.productKey].awardKey.Length];
				bundle.productCounts = new int[priceList[bundle.productKey].awardKey.Length];
				
				foreach(string product in priceList[bundle.productKey].awardKey)
				{
					StoreItem item = GetProduct(product);
					
					if(item == null)
					{
						Debug.LogError("Couldn't find bundle " + bundleKey +" product for product key: " + product);
					}
					
					bundle.productAwards[index] = item;
					bundle.productCounts[index] = priceList[bundle.productKey].awardCount[index];
					
					index++;
				}
			}
			else
			{				
				UtilScript.Log("GetBundleForKey(): price list doesn't contain bundle key: " + bundle.productKey);
			}
		}
		else
		{
			UtilScript.Log("GetBundleForKey(): price list is still null");
		}
		
		return bundle;
	}


	public StoreItem GetProduct(string prodKey)
	{
		if(prodKeyToStoreItem.ContainsKey(prodKey))
			return prodKeyToStoreItem[prodKey];
		
		return null;
	}
	
	/// <summary>
	/// UnityEngine.Random.Range with ints excludes the upper bound, so the index runs from 0 to
	/// Count-1. An equip type with no products throws on the lookup.
	/// </summary>
	public StoreItem GetRandomProduct(EquipType equipType)
	{
		return equipToProds[equipType][Random.Range(0, equipToProds[equipType].Count)];
	}
	
	/// <summary>
	/// Returns the first item whose appleProductId matches, or null.
	/// </summary>
	public StoreItem GetInAppProduct(string productIdentifier)
	{
		foreach(KeyValuePair<string, StoreItem> kv in prodKeyToStoreItem)
		{
			if(kv.Value.appleProductId == productIdentifier)
			{
				return kv.Value;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Skips items with an empty or null appleProductId; duplicate identifiers are not removed.
	/// </summary>
	public List<string> GetInAppProductIdentifiers()
	{
		List<string> productIdentifiers = new List<string>();
		foreach(KeyValuePair<string, StoreItem> kv in prodKeyToStoreItem)
		{
			if(!string.IsNullOrEmpty(kv.Value.appleProductId))
			{
				productIdentifiers.Add(kv.Value.appleProductId);
			}
		}
		return productIdentifiers;
	}
	
	public Dictionary<string, StoreItem> GetProductList()
	{
		return prodKeyToStoreItem;
	}
	
	protected void InitStoreManager()
	{
		UpdateConsumableValues();
		InitializePreview();
	}

	// this can be made quicker by finding all the level awards and putting them in a dictionary
	public void CheckForLevelRewards(int level)
	{
		string awardString = "Yay! Level " + level;
		
		// Only logs each product whose unlockedAtLevel equals level; nothing is granted here.
		foreach(KeyValuePair<string,StoreItem> kv in prodKeyToStoreItem)
		{
			StoreItem si = kv.Value;
			
			// level awards are not coins and start at level 1
			if(si.unlockedAtLevel > 0 && si.unlockedAtLevel == level)
			{
				awardString += "\nYou've received: " + si.productName;
				UtilScript.Log("Awarding product " + si.productName + " at level " + level);
			}
		}
	}
	
	/// <summary>
	/// Returns the first item whose unlockWithAchievement code matches, or null; items without an
	/// achievement are skipped.
	/// </summary>
	public StoreItem CheckForAchievementRewards(Achievement achievement)
	{
		foreach(KeyValuePair<string,StoreItem> kv in prodKeyToStoreItem)
		{
			StoreItem si = kv.Value;
			
			if(si.unlockWithAchievement != null && si.unlockWithAchievement.code == achievement.code)
			{
				UtilScript.Log("Awarding product " + si.productName + " for achievement " + achievement.code);
				return si;
			}
		}
		
		return null;
	}
	

	
	/// <summary>
	/// Non-equipable items skip the local map but are still passed to SaveEquippedItem.
	/// </summary>
	public void EquipAndSaveItem(StoreItem storeItem)
	{
		if(storeItem is EquipableItem)
		{
			// save the mount as the character's equipped mount
			EquipableItem equipableItem = (EquipableItem) storeItem;
			
			if(equippedItemByType.ContainsKey(equipableItem.equipType()))
			{
				equippedItemByType.Remove(equipableItem.equipType());					
			}

			equippedItemByType.Add(equipableItem.equipType(), equipableItem);
			
		}

		SaveEquippedItem(storeItem);
	}
	
	/// <summary>
	/// Purchases first, then equips equipable items, then refreshes consumable values last.
	/// </summary>
	public void purchaseAndEquipItem(StoreItem storeItem, InventoryManager.PurchaseType purchaseType)
	{
		purchaseItem(storeItem, purchaseType);
		
		if(storeItem is EquipableItem)
		{
			EquipableItem equipableItem = (EquipableItem) storeItem;
			
			EquipAndSaveItem(equipableItem);
		}

		UpdateConsumableValues();
	}
	
	/// <summary>
	/// Reads only the map that EquipAndSaveItem fills, so this is null until an item of that type
	/// has been equipped through it.
	/// </summary>
	public StoreItem GetEquippedItemOfType(EquipType type)
	{
		if(equippedItemByType.ContainsKey(type))
		{
			return equippedItemByType[type];
		}
		
		return null;
	}
	
	/// <summary>
	/// This and the other preview methods do nothing when this GameObject has no Preview component.
	/// </summary>
	public void PreviewItem(StoreItem storeItem)
	{
		Preview preview = GetComponent<Preview>() as Preview;
		
		if(preview != null)
			preview.ItemSelected(storeItem);
	}

	public void DestroyPreview()
	{
		Preview preview = GetComponent<Preview>() as Preview;
		
		if(preview != null)
			preview.DestroyPreview();
	}

	public void ResetPreviewItems()
	{
		InitializePreview();
	}

	public void ClearPreview()
	{
		Preview preview = GetComponent<Preview>() as Preview;
		
		if(preview != null)
			preview.Clear();
	}

	/// <summary>
	/// A null price list or an unknown key leaves the item untouched. isOnSale, saleDesc,
	/// priceString, isFeatured and isVisible are always overwritten. Text and array fields change
	/// only when the cloud value is non-null, and prices and totalAmount only when zero or above.
	/// </summary>
	public void UpdateCloudPrices(StoreItem item)
	{
		priceList = FetchPrices.GetProdNameToPrice;
		
		if(priceList != null)
		{
			if(priceList.ContainsKey(item.productKey))
			{
				item.isOnSale = priceList[item.productKey].isSaleActive;
				item.saleDesc = priceList[item.productKey].saleDesc;
				item.priceString = priceList[item.productKey].priceString;
				
				
				if(priceList[item.productKey].productName != null)
					item.productName = priceList[item.productKey].productName;
					
				item.isFeatured = priceList[item.productKey].isFeatured;
				item.isVisible = priceList[item.productKey].isVisible;
				
				if(item is UpgradeItem)
				{
					UpgradeItem uItem = (UpgradeItem)item;
	
					if(priceList[item.productKey].levelAmounts != null)
						uItem.levelBoosts = priceList[item.productKey].levelAmounts;
					
					uItem.defaultBoost = priceList[item.productKey].defaultAmount;
					
					if(priceList[item.productKey].levelDescriptions != null)
						uItem.levelDescriptions = priceList[item.productKey].levelDescriptions;
					
					if(priceList[item.productKey].maxDescription != null)
						uItem.maxUpgradeString = priceList[item.productKey].maxDescription;
				
					// isOnSale was just set above, so the sale list is used while a sale is active
					// and the regular list otherwise. If the list for the current case is null,
					// the old costs stay.
					if(item.isOnSale && priceList[item.productKey].levelSalePrices != null)
					{
						uItem.levelCosts = priceList[item.productKey].levelSalePrices;
					}
					else if(!item.isOnSale && priceList[item.productKey].levelPrices != null)
					{
						uItem.levelCosts = priceList[item.productKey].levelPrices;
					}
					
					if(priceList[item.productKey].levelCurrencies != null)
						uItem.levelCurrency = priceList[item.productKey].levelCurrencies;		
				}
				else
				{	
					if(priceList[item.productKey].regPrice >= 0)
						item.regularPrice = priceList[item.productKey].regPrice;
					
					if(priceList[item.productKey].salePrice >= 0)
						item.salePrice = priceList[item.productKey].salePrice;
					
					if(priceList[item.productKey].description != null)
						item.productDesc = priceList[item.productKey].description;
					
					if(priceList[item.productKey].lockedDescription != null)
						item.lockedDesc = priceList[item.productKey].lockedDescription;
					
					item.currencyUsed = priceList[item.productKey].currency;	
				}
				
				// Applies to consumables on top of the price branch above; a negative totalAmount
				// keeps the asset's count.
				if(item is ConsumableItem)
				{
					if(priceList[item.productKey].totalAmount >= 0)
						((ConsumableItem)item).numberOfConsumables = priceList[item.productKey].totalAmount;
				}
			}
		}
	}
	
	// is this item buyable?
	bool isBuyable(StoreItem item)
	{
		return false;
	}
	
	public int HowManyBuyable()
	{
		int currBalance = GetCurrentBalance();

		int buyableProds = 0;
		
		// count how many products the player can buy
		foreach(KeyValuePair<string, StoreItem> kv in prodKeyToStoreItem)
		{
			StoreItem item = kv.Value;
			
			if(isBuyable(item))
				buyableProds++;
		}
			
		return buyableProds;
	}
	
	// is this item still on sale but not owned / purchased?
	public int HowManyOnSaleNotOwned()
	{
		// Counts items that are on sale and for which StoreItem.IsBuyable returns true.
		int onSaleItems = 0;
		
		// count how many products the player can buy
		foreach(KeyValuePair<string, StoreItem> kv in prodKeyToStoreItem)
		{
			StoreItem item = kv.Value;
			
			if(item.isOnSale && item.IsBuyable())
			{
				onSaleItems++;
			}
		
		}
		
		return onSaleItems;
	}
	
	/// <summary>
	/// Skips default items, consumables when excludeConsumables is set, and Bucks-priced items when
	/// excludeBucks is set. Returns null if nothing is left.
	/// </summary>
	public StoreItem GetRandomBuyable(bool excludeConsumables = false, bool excludeBucks = false)
	{
		List<StoreItem> products = new List<StoreItem>();
		
		// collect the products the player can buy
		foreach(KeyValuePair<string, StoreItem> kv in prodKeyToStoreItem)
		{
			StoreItem item = kv.Value;
			
			if(isBuyable(item) && !item.isDefault ) 
			{
				if((item is ConsumableItem) && excludeConsumables)
					continue;
				
				if(item.GetCurrencyUsed() == InventoryManager.ComsumableType.Bucks && excludeBucks)
					continue;
				
				products.Add(item);
			}
		}

		if(products.Count == 0)
			return null;
		
		int index = Random.Range(0, products.Count);
		
		return products[index];
	}
}
