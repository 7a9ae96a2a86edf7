/*
 * Store item that grants currency and other store items when a bundle purchase completes.
 * CompletePurchase credits coins and bucks as IAP transactions, records each award through
 * InventoryManager as a bundle purchase, then records the bundle itself and plays a store sound.
 */
using UnityEngine;

public class ProductBundle : StoreItem
{
    public int softCurrencyAmount;
    public int premiumCurrencyAmount;
    public StoreItem[] productAwards;
    public int[] productCounts;
    public bool canBuyMultiple;

    public void CompletePurchase()
    {
        Debug.Log("ProductBundle.CompletePurchase() Purchasing ProductBundle " + this.name + ", curr1: " + softCurrencyAmount + ", curr2: " + premiumCurrencyAmount);
        InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Coins, softCurrencyAmount,InventoryManager.TransactionType.IAP);
        InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Bucks, premiumCurrencyAmount, InventoryManager.TransactionType.IAP);
		// Null entries are logged and skipped, so one missing award does not stop the remaining
		// awards from being granted.
		foreach (StoreItem prod in productAwards)
        {
            if (prod == null){
                Debug.LogError("Why the fuck is a prod null?");
            } else {
		        Debug.Log("ProductBundle.CompletePurchase() Adding product: " + prod.productKey);
                InventoryManager.instance.PurchaseItem(prod, InventoryManager.PurchaseType.Bundle);
            }
		}
        // increment the purchases for the bundle
        InventoryManager.instance.PurchaseItem(this, InventoryManager.PurchaseType.Bundle);

        // The sound is attempted only when a SoundManager instance exists.
        if (SoundManager.GetInstance)
        {
            SoundManager.GetInstance.PlaySoundFromResources("Sounds/GUI/SndGUI_StoreBuy", SoundManager.SoundType.GUISounds);
        }
    }
}
