/*
 * Keeps one store connection alive across scene loads and passes the store panel's requests on to
 * Unibill. Start subscribes to the biller's events and initialises it; billingInitialized turns
 * true once the biller reports ready, and its items' prices (or its failure) go on to the store panel.
 * A purchase comes back through OnPurchaseSuccess or OnPurchaseFail with its product id, and a
 * restore through OnTransactionsRestored.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnibillHelper : MonoBehaviour
{
	public delegate void OnPurchaseSuccessDel(string productId);
	public delegate void OnPurchaseFailedDel(string productId);
	public delegate void OnTransactionsRestoredDel(bool success);

	public static UnibillHelper instance;

	public bool billingInitialized = false;

	public OnPurchaseSuccessDel OnPurchaseSuccess;
	public OnPurchaseFailedDel OnPurchaseFail;
	public OnTransactionsRestoredDel OnTransactionsRestored;

	void Awake()
	{
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		Unibiller.onBillerReady += BillerReady;
		Unibiller.onPurchaseCompleteEvent += PurchaseComplete;
		Unibiller.onPurchaseFailed += PurchaseFailed;
		Unibiller.onTransactionsRestored += TransactionsRestored;
		Unibiller.Initialise();
	}

	void OnDestroy()
	{
		if (instance != this)
		{
			return;
		}
		Unibiller.onBillerReady -= BillerReady;
		Unibiller.onPurchaseCompleteEvent -= PurchaseComplete;
		Unibiller.onPurchaseFailed -= PurchaseFailed;
		Unibiller.onTransactionsRestored -= TransactionsRestored;
		instance = null;
	}

	public void InitiatePurchase(string productId)
	{
		Debug.Log("UnibillHelper - initiate purchase of " + productId);
		Unibiller.initiatePurchase(productId);
	}

	public void RestorePurchases()
	{
		Debug.Log("UnibillHelper - restore purchases");
		Unibiller.restoreTransactions();
	}

	void BillerReady(UnibillState state)
	{
		billingInitialized = state != UnibillState.CRITICAL_ERROR;
		Debug.Log("UnibillHelper - biller ready: " + state);
		Dictionary<string, string> prices = new Dictionary<string, string>();
		foreach (PurchasableItem item in Unibiller.AllPurchasableItems)
		{
			prices[item.Id] = item.localizedPriceString;
		}
		NewStoreScreenPanel.Instance.UpdateUnibillPrices(prices, billingInitialized);
	}

	void PurchaseComplete(PurchaseEvent purchase)
	{
		if (OnPurchaseSuccess != null)
		{
			OnPurchaseSuccess(purchase.PurchasedItem.Id);
		}
	}

	void PurchaseFailed(PurchasableItem item)
	{
		Debug.Log("UnibillHelper - purchase failed: " + item.Id);
		if (OnPurchaseFail != null)
		{
			OnPurchaseFail(item.Id);
		}
	}

	void TransactionsRestored(bool success)
	{
		if (OnTransactionsRestored != null)
		{
			OnTransactionsRestored(success);
		}
	}
}
