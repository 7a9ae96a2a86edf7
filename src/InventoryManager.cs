/*
 * Keeps the player's currencies, item counts, upgrade values and equipped items in KeychainPrefs,
 * and pushes changes out to UI labels, listeners and delegates. AwardCurrency and SpendCurrency
 * write a balance, report it through Yerdy, save it and refresh the registered labels.
 * PurchaseItem picks one branch by item type and ends with a single Save. Equipped items live in a
 * per-type map that InitializeEquipped fills lazily from StoreManager's product list and the saved
 * EQUIPPED keys; EquipItem updates the map and the saved key together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InventoryManager : MonoBehaviour {

	public delegate void OnEquipChanged(StoreItem item);
	
	public delegate void OnConsumableChanged();
	
	/// <summary>
	/// Members of this enum and of UpgradeableType become prefs keys through ToString, so renaming
	/// a member orphans its saved count.
	/// </summary>
	public enum ComsumableType {Coins, Spins, Resurrects, Bucks}
	public enum UpgradeableType {CoinBursts, CoinVacuum, ShadowMode, Invulnerability, TripleValueCoins, MowerUpgrade, PogoUpgrade, SkateboardUpgrade, TricycleUpgrade}
	public enum NonStoreInventoryItems {Quarter}
	public enum CurrencyAwardType {Earned, Purchased, Free}
	public enum TransactionType {Earned, Spent, IAP}
	
	/// <summary>
	/// PurchaseItem maps RealCash and RestoredPurchase to TransactionType.IAP and every other value
	/// to Earned.
	/// </summary>
	public enum PurchaseType {RealCash, RestoredPurchase, InGameCurrency, Achievement, Level, SpinnerReward, Bundle}

	public static InventoryManager Instance;
	
	/// <summary>
	/// Holds a single callback; SetEquipChangeDelegate replaces it, so only the last caller is
	/// notified.
	/// </summary>
	OnEquipChanged equipChangeDelegate;
	
	public List<StoreItem> products;
	
	bool initialized;
	
	Dictionary<CurrencyType, List<UILabel>> consumableDisplaysNGUI = new Dictionary<CurrencyType, List<UILabel>>();
	Dictionary<ComsumableType, List<InventoryListener>> inventoryListeners = new Dictionary<ComsumableType,List<InventoryListener>>();
	
	List<OnConsumableChanged> consumableChangeDelegates = new List<OnConsumableChanged>();
	
	static string NO_ADS_KEY = "NoAdsPurcashed" ;
	
	static string PREFS_INITIALIZED_PREFIX = "pRfInit";
	
	/// <summary>
	/// Holds one item per equip type; InitializeEquipped rebuilds it and EquipItem replaces
	/// entries.
	/// </summary>
	Dictionary<StoreManager.EquipType, StoreItem> equipTypeToEquipped = new Dictionary<StoreManager.EquipType, StoreItem>();
	public Dictionary<StoreManager.EquipType, EquipableItem> defaultEquipment = new Dictionary<StoreManager.EquipType, EquipableItem>();
    /// <summary>
    /// Holds the last non-trial item equipped per type, in memory only; EquipDefault prefers it
    /// over the default.
    /// </summary>
    public Dictionary<StoreManager.EquipType, EquipableItem> lastEquipped = new Dictionary<StoreManager.EquipType, EquipableItem>();
	
	public static InventoryManager instance
	{
		get
		{
			return Instance;
		}
	
	}
	
	void Awake()
	{
		Instance = this;
		// Grants the starting 100 coins and 10 gems only while the marker key is absent. The Free
		// award type keeps this grant out of the earned-currency report.
		if(!KeychainPrefs.HasKey("CASTLEWARS_FreeStartingCurrency"))
		{
			AwardCurrency(CurrencyType.Coins, CurrencyAwardType.Free, 100);
			AwardCurrency(CurrencyType.Gems, CurrencyAwardType.Free, 10);
			KeychainPrefs.SetInt("CASTLEWARS_FreeStartingCurrency", 1);
		}
	}
	

	
	/// <summary>
	/// Adds amnt to the stored balance, then reports, saves and refreshes the labels. For example,
	/// 250 coins plus 50 writes 300, and every registered coin label shows "300".
	/// </summary>
	public void AwardCurrency(CurrencyType currency, CurrencyAwardType awardType, int amnt)
	{
		int currAmnt = GetCurrencyCount(currency);
		int newAmnt = currAmnt + amnt;
		
		Debug.Log("Awarding " + currency.ToString());
		
		// save the currency
		KeychainPrefs.SetInt("CASTLEWARS_CurrencyVal_" + currency.ToString(), newAmnt);
		ReportCurrencyExchange(currency, awardType, amnt);
		KeychainPrefs.Save();
		
		// update the currency displays
		if(consumableDisplaysNGUI.ContainsKey(currency))
		{
			foreach(UILabel label in consumableDisplaysNGUI[currency])
			{
				label.text = newAmnt.ToString();
			}
		}
	}
	
	/// <summary>
	/// Also adds amnt unchanged, so the balance drops only when the caller passes a negative
	/// amount. The report uses the absolute value: -30 from 300 stores 270 and reports 30.
	/// </summary>
	public void SpendCurrency(string spentOn, CurrencyType currency, int amnt)
	{
		int currAmnt = GetCurrencyCount(currency);
		int newAmnt = currAmnt + amnt;
		
		// save the currency
		KeychainPrefs.SetInt("CASTLEWARS_CurrencyVal_" + currency.ToString(), newAmnt);
		ReportCurrencyExchange(spentOn, currency, amnt);
		KeychainPrefs.Save();
		
		// update the currency displays
		if(consumableDisplaysNGUI.ContainsKey(currency))
		{
			foreach(UILabel label in consumableDisplaysNGUI[currency])
			{
				label.text = newAmnt.ToString();
			}
		}
	}
	
	public int GetCurrencyCount(CurrencyType currency)
	{
		return KeychainPrefs.GetInt("CASTLEWARS_CurrencyVal_" + currency.ToString());
	}
	
	/// <summary>
	/// Sends a purchase event only when itemName is non-null; currencies other than coins, gems and
	/// dust are not reported.
	/// </summary>
	void ReportCurrencyExchange(string itemName, CurrencyType type, int amnt)
	{
		amnt = Math.Abs(amnt);
		if(itemName != null)
		{
			switch(type)
			{
				case(CurrencyType.Coins):
					Yerdy.PurchasedItem(itemName, "Coins", amnt, false);
					break;
				case(CurrencyType.Gems):
					Yerdy.PurchasedItem(itemName, "Gems", amnt, false);
					break;
				case(CurrencyType.EnchantDust):
					Yerdy.PurchasedItem(itemName, "Dust", amnt, false);
					break;
			}
		}
	}
	
	// track earned currency awards
	void ReportCurrencyExchange(CurrencyType type, CurrencyAwardType awardtype, int amnt)
	{
		amnt = Math.Abs(amnt);
		
		// we only want to track earned currency, not free or IAP
		if(awardtype == CurrencyAwardType.Earned)
		{
			switch(type)
			{
				case(CurrencyType.Coins):
					Yerdy.EarnedCurrency("Coins", amnt);
					break;
				case(CurrencyType.Gems):
					Yerdy.EarnedCurrency("Gems", amnt);
					break;
				case(CurrencyType.EnchantDust):
					Yerdy.EarnedCurrency("Dust", amnt);
					break;
			}
		}
	}
	
	void Start () {
		
	}
	
	/// <summary>
	/// The initialized flag is set only when StoreManager.instance exists. A call made before the
	/// store exists logs an error, and a later call can still succeed.
	/// </summary>
	public void InitializeEquipped()
	{
		if(StoreManager.instance)
		{
			// already initialized
			if(initialized)
				return;
				
			initialized = true;
			// Defaults are recorded first. A product matching the saved EQUIPPED key replaces
			// whatever its slot holds. A default fills its slot only when no key is saved and the
			// slot is still empty. If the saved key matches no product, the slot stays empty.
			foreach(KeyValuePair<string, StoreItem> kv in StoreManager.instance.GetProductList())
			{
				StoreItem item = kv.Value;
				if(item is EquipableItem)
				{
					EquipableItem equipItem = (EquipableItem)item;
					
					if(equipItem.isDefault)
					{
						defaultEquipment[equipItem.equipType()] = equipItem;
					}
					
					if(KeychainPrefs.HasKey(EquippedKey(equipItem.equipType())))
					{
						string equippedKey = KeychainPrefs.GetString(EquippedKey(equipItem.equipType()));
						
						// only equip the item if it's been saved.  could be different to happen if there are item key changes
						if(equippedKey == equipItem.productKey)
						{
							if(equipTypeToEquipped.ContainsKey(equipItem.equipType()))
								equipTypeToEquipped.Remove(equipItem.equipType());
							
							equipTypeToEquipped.Add(equipItem.equipType(), item);
						}
					}
					else if(equipItem.isDefault)
					{
						if(!equipTypeToEquipped.ContainsKey(equipItem.equipType()))
							equipTypeToEquipped.Add(equipItem.equipType(), item);
					}
				}

			}
		}
		else
		{
			UtilScript.LogError("Couldn't initialize equipped items as i couldn't find a StoreManager instance");
		}
	}
	
	public void AddConsumableChangeDelegate(OnConsumableChanged del)
	{
		if(!consumableChangeDelegates.Contains(del))
			consumableChangeDelegates.Add(del);
	}
	
	public void RemoveConsumableChangeDelegate(OnConsumableChanged del)
	{
		if(consumableChangeDelegates.Contains(del))
			consumableChangeDelegates.Remove(del);
	}
	
	public void SetEquipChangeDelegate(OnEquipChanged del)
	{
		equipChangeDelegate = del;
	}
	
	/// <summary>
	/// Calls InitializeEquipped when the type is missing, which only has effect before the first
	/// successful run. Returns null if the slot is still empty.
	/// </summary>
	public StoreItem GetCurrentlyEquipped(StoreManager.EquipType equipType)
	{
		if(!equipTypeToEquipped.ContainsKey(equipType))
			InitializeEquipped();
		
		if(equipTypeToEquipped.ContainsKey(equipType))
		{
			return equipTypeToEquipped[equipType];
		}
		
		UtilScript.Log("No equipped item of type " + equipType + " found!");
		
		return null;
	}
	
	/// <summary>
	/// Prefers the last non-trial item for the type, then the default. The type must have one or
	/// the other, or the dictionary lookup throws KeyNotFoundException.
	/// </summary>
	public void EquipDefault(StoreManager.EquipType equipType)
	{
		if(equipTypeToEquipped.Count == 0)
			InitializeEquipped();

        if (lastEquipped.ContainsKey(equipType))
        {
            EquipItem(lastEquipped[equipType], false);
        }
        else
        {
            EquipItem(defaultEquipment[equipType], false);
        }
	}
	
	/// <summary>
	/// Searches every slot by value, so this reports whether the item is equipped under any equip
	/// type.
	/// </summary>
	public bool IsEquipped(StoreItem storeItem)
	{
		if(equipTypeToEquipped.Count == 0)
			InitializeEquipped();
		
		if(equipTypeToEquipped.ContainsValue(storeItem))
			return true;
		
		return false;
	}
	
	/// <summary>
	/// Ignores anything that is not an EquipableItem. Replaces the slot, records the item as last
	/// equipped unless isTrial, and writes its productKey under the EQUIPPED key without calling
	/// Save. Then it notifies the equip delegate.
	/// </summary>
	public void EquipItem(StoreItem storeItem, bool isTrial = false )
	{
		if(storeItem is EquipableItem)
		{
			EquipableItem equipItem = (EquipableItem)storeItem;
			
			if(equipTypeToEquipped.ContainsKey( equipItem.equipType() ))
			{
				equipTypeToEquipped.Remove(equipItem.equipType());
			}
			
			equipTypeToEquipped.Add( equipItem.equipType(), storeItem );
			
            // don't save this one as last equipped because it's a trial
            if (!isTrial)
            {
                if (lastEquipped.ContainsKey(equipItem.equipType()))
                    lastEquipped.Remove(equipItem.equipType());
                lastEquipped.Add(equipItem.equipType(), equipItem);
            }
			
			KeychainPrefs.SetString(EquippedKey(equipItem.equipType()), storeItem.productKey);
			
			if(equipChangeDelegate != null)
				equipChangeDelegate(storeItem);

			
		}
	}
	
	string EquippedKey(StoreManager.EquipType equipType)
	{
		return string.Format("EQUIPPED.{0}", equipType);
	}
	
	public int GetItemCount(ComsumableType key)
	{
		return GetItemCount(key.ToString());
	}
	
	public int GetItemCount(UpgradeableType key)
	{
		return GetItemCount(key.ToString());
	}
	
	public int GetItemCount(string prodKey)
	{
		if(KeychainPrefs.HasKey(prodKey))
		{
			return KeychainPrefs.GetInt(prodKey);
		}
		return 0;
	}
	
	/// <summary>
	/// Owned means a stored count above zero; a missing key is not owned.
	/// </summary>
	public bool OwnsItem(string prodKey)
	{
		if(KeychainPrefs.HasKey(prodKey))
		{
			return (KeychainPrefs.GetInt(prodKey) > 0);
		}
		return false;
	}
	
	/// <summary>
	/// Fills a newly registered label with the current balance right away; registering the same
	/// label twice does nothing.
	/// </summary>
	public void RegisterCurrencyText(CurrencyType cType, UILabel spriteText)
	{
		
		if(!consumableDisplaysNGUI.ContainsKey(cType))
			consumableDisplaysNGUI.Add(cType, new List<UILabel>());
		
		if(!consumableDisplaysNGUI[cType].Contains(spriteText))
		{
			consumableDisplaysNGUI[cType].Add(spriteText);
			spriteText.text = GetCurrencyCount(cType).ToString();
		}
	}

	public void RegisterInventoryListener(ComsumableType cType, InventoryListener invListener)
	{
		if(!inventoryListeners.ContainsKey(cType))
			inventoryListeners.Add(cType, new List<InventoryListener>());
		
		if(!inventoryListeners[cType].Contains(invListener))
		{
			inventoryListeners[cType].Add(invListener);
		}
	}
	
	/// <summary>
	/// Runs the consumable change delegates through the string overload, then passes the new count
	/// to each listener registered for this type.
	/// </summary>
	public int AddItemCount(InventoryManager.ComsumableType key, int count, TransactionType transactionType)
	{
		int newItemCount = AddItemCount(key.ToString(), count, true);
		
		if(inventoryListeners.ContainsKey(key))
		{
			foreach(InventoryListener invListener in inventoryListeners[key])
			{
				invListener.UpdateInventory(newItemCount);
			}
		}
		
		return newItemCount;
		
	}
	
	/// <summary>
	/// Upgrades do not fire the consumable delegates; the equip delegate is called with null
	/// instead.
	/// </summary>
	public int AddItemCount(InventoryManager.UpgradeableType key, int count)
	{
		int newItemCount = AddItemCount(key.ToString(), count, false);

		if(equipChangeDelegate != null)
				equipChangeDelegate(null);
		
		return newItemCount;
			
	}
	
	/// <summary>
	/// Reads, adds and writes one prefs key without saving; a negative count lowers the value with
	/// no floor. For example, 3 stored plus 2 writes and returns 5.
	/// </summary>
	public int AddItemCount(string inventoryItemType, int count, bool isConsumable)
	{
		int itemCount = GetItemCount(inventoryItemType);
		KeychainPrefs.SetInt(inventoryItemType, itemCount + count);
				
		if(isConsumable && consumableChangeDelegates != null)
		{
			foreach(OnConsumableChanged del in consumableChangeDelegates)
				del();
		}
		
		return itemCount + count;

	}
	
	void SaveNewUpgradeValue(UpgradeableType key, float val)
	{
		KeychainPrefs.SetFloat(key.ToString() + "Value", val);
	}
	
	/// <summary>
	/// The presence check uses the count key that AddItemCount writes, not the Value key, so an
	/// upgrade never bought reads as 0.
	/// </summary>
	public float GetUpgradeValue(UpgradeableType key)
	{
		if(KeychainPrefs.HasKey(key.ToString()))
		{
			return KeychainPrefs.GetFloat(key.ToString() + "Value");
		}
		
		return 0;
	}
	
	/// <summary>
	/// Sets the no-ads and simple on/off flags first. Then exactly one branch runs by item type,
	/// and the stats transaction is committed before the single Save.
	/// </summary>
	public void PurchaseItem(StoreItem item, PurchaseType purchaseType)
	{

		if(item.isNoAds)
			KeychainPrefs.SetInt(NO_ADS_KEY, 1);
		else if(item.isSimpleOffOn)
			KeychainPrefs.SetInt(item.productKey, 1);
	
		if(item is EquipableItem)
		{
			KeychainPrefs.SetInt(item.productKey, 1);
		}
		// add to the consumable count stored locally
		else if(item is ConsumableItem)
		{
			ConsumableItem cItem = (ConsumableItem) item;

			TransactionType transactionType = TransactionType.Earned;
			if(purchaseType == PurchaseType.RealCash || purchaseType == PurchaseType.RestoredPurchase)
			{
				transactionType = TransactionType.IAP;
			}
			
			AddItemCount(cItem.consumableType, cItem.numberOfConsumables, transactionType);
			
		}
		// add to the upgrade level value
		else if(item is UpgradeItem)
		{
			UpgradeItem uItem = (UpgradeItem) item;
			// The upgrade count is the new level, and its boost is read at index count minus one.
			// The first purchase gives count 1 and reads index 0, so levelBoosts needs an entry
			// for every level that can be bought.
			int newItemCount = AddItemCount(uItem.upgradableType, 1);
			
			SaveNewUpgradeValue(uItem.upgradableType, uItem.levelBoosts[newItemCount - 1]);
		}
		else
		{
			KeychainPrefs.SetInt(item.productKey, 1);
		}
		
		StatsTracking.CommitLogTransaction();

		KeychainPrefs.Save();
	}
	
	/// <summary>
	/// Any non-zero stored value counts as purchased.
	/// </summary>
	public bool IsPurchased(string key)
	{
		if(KeychainPrefs.HasKey(key))
		{
			return (KeychainPrefs.GetInt(key) != 0);
		}
		return false;
	}
	
	public bool IsNoAdsPurchased()
	{
		if(KeychainPrefs.HasKey(NO_ADS_KEY))
		{
			return (KeychainPrefs.GetInt(NO_ADS_KEY) == 1);
		}
		return false;
	}
	
	// reward for completeing things, gifts etc. 
	// will purchase items not consumables though.
	public void AchievementComplete(StoreItem item)
	{
		
		// Consumables are granted every time; other items only when not already owned, so a
		// repeated reward doesn't re-run the purchase path.
		if(item.isConsumable || !OwnsItem(item.productKey))
		{
			PurchaseItem(item, PurchaseType.Achievement);
		}
		
		// Forces a garbage collection after the reward, but only for one specific platform value.
		if("Amazon" == GameConstants.app_platform)
		{
			System.GC.Collect();
		}
	}
	

	
}
