// Stand-in for Unibill's Unibiller: the store answers unpaid: it comes up ready with the game's in-app items and their
// localized prices (as the Play store lists them), every purchase fails and a restore finds nothing.
using System;
using UnityEngine;

public enum UnibillState
{
	SUCCESS,
	SUCCESS_WITH_ERRORS,
	CRITICAL_ERROR
}

public class PurchasableItem
{
	public string Id { get; private set; }
	public string localizedPriceString { get; private set; }

	internal PurchasableItem(string id, string price = null)
	{
		Id = id;
		localizedPriceString = price;
	}
}

public class PurchaseEvent
{
	public PurchasableItem PurchasedItem { get; private set; }
}

public static class Unibiller
{
	public static event Action<UnibillState> onBillerReady;
#pragma warning disable 0067
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
#pragma warning restore 0067
	public static event Action<PurchasableItem> onPurchaseFailed;
	public static event Action<bool> onTransactionsRestored;

	public static readonly PurchasableItem[] AllPurchasableItems =
	{
		new PurchasableItem("noads", "$1.99"), new PurchasableItem("starterbundle", "$4.99"),
		new PurchasableItem("gems45", "$4.99"), new PurchasableItem("gems100", "$9.99")
	};

	public static void Initialise()
	{
		SdkDispatch.Later(() =>
		{
			if (onBillerReady != null)
			{
				onBillerReady(UnibillState.SUCCESS);
			}
		});
	}

	public static void initiatePurchase(string purchasableId)
	{
		Debug.Log("Unibill: purchase of " + purchasableId + " failed, no payment was made");
		SdkDispatch.Later(() =>
		{
			if (onPurchaseFailed != null)
			{
				onPurchaseFailed(new PurchasableItem(purchasableId));
			}
		});
	}

	public static void restoreTransactions()
	{
		Debug.Log("Unibill: restore found no purchases");
		SdkDispatch.Later(() =>
		{
			if (onTransactionsRestored != null)
			{
				onTransactionsRestored(true);
			}
		});
	}
}
