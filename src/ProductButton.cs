using UnityEngine;

/// <summary>
/// Basic structure of a menu item. Holds reference to the product, the product icon, overlay text, and buy button.
/// ** This script should basically never be subclassed, and should remain stupid generic.
/// Subclass ProductButtonBehavior to add additional functionality.
/// </summary>
public class ProductButton : MonoBehaviour {
    public ProductPanelParent productPanel; // Reference to a parent of all product buttons
    public StoreItem product; // Reference to the associated StoreItem that represents this product
    public UITexture productIcon;
    public UILabel nameTextOverlay;
    public UILabel descTextOverlay;
    public UIButton buyButton;
    public UIButton debugBuyButton;
    public GameObject saleIcon; // Small picture that pops up next to button to draw attention to a sale item

    private StoreItem actualProductToBuy; // Useful for bundles. Equal to product if the product is not part of a bundle
	protected InventoryManager.PurchaseType currentPurchaseType;
	
	// An array of behaviors. Components in the game object that extend ProductButtonBehavior. 
	// These behaviors drive how the button functions, what state it should be in, what objects it should show, etc.
	ProductButtonBehavior[] allButtonBehaviors;
	
	/// <summary>
	/// Hacky way to allow subclasses to override buy click handling. e.g., to launch apps instead of unlocking something in game.
	/// </summary>
	ProductButtonBehavior overridingBuyHandler;
	
    public void InitButton(StoreItem prod, ProductPanelParent list) {
		// Set the "sale" icon to off by default, we can turn it on later if sale is appropriate
		if(saleIcon) saleIcon.SetActiveRecursively(false);
		
		productPanel = list;
		product = prod;
		
		// Find all the behaviors that add additional logic to the button
		allButtonBehaviors = this.gameObject.GetComponentsInChildren<ProductButtonBehavior>();
		
		if(product.buttonIcon && productIcon){
			productIcon.mainTexture = product.buttonIcon;
			productIcon.gameObject.layer = this.gameObject.layer;
		}
		nameTextOverlay.text = product.productName;
		descTextOverlay.text = product.productDesc;

		foreach(ProductButtonBehavior behavior in allButtonBehaviors) {
			behavior.InitButton(this);
		}
		
		if(product is AppActionItem) {
			overridingBuyHandler = this.gameObject.AddComponent<ProdButAppAction>();
		}
		
		UpdateButtonState();
    }
	
	/// <summary>
	/// Updates the state of this button based on data stored on disk, etc
	/// </summary>
    public void UpdateButtonState() {
		foreach(ProductButtonBehavior behavior in allButtonBehaviors) {
			behavior.UpdateButtonBehavior();
		}

		// Default products are already purchased/available for special features
		if(product.isOwned() || product.isDefault) {
			if(buyButton) buyButton.gameObject.SetActiveRecursively(false); else Debug.LogWarning("Script wants a buy button");
			if(debugBuyButton) debugBuyButton.gameObject.SetActiveRecursively(false);
		}
		
		// Check and turn on the featured item graphics if the product is on sale
		if(product.isOnSale && product.isOwned() == false) {
			if(saleIcon) saleIcon.SetActiveRecursively(true);
		} else {
			if(saleIcon) saleIcon.SetActiveRecursively(false);
		}
		
		// Change text if already bought, so that users can see which items they already own
		if(!product.isDefault && product.isOwned() && (descTextOverlay) && product.alreadyBoughtDesc != null && product.alreadyBoughtDesc.Length > 0) {
			descTextOverlay.text = product.alreadyBoughtDesc;
		}
		
		// Set all children to the proper layer
		UtilScript.SetLayerRecursively(gameObject, this.gameObject.layer);
	}
	
	public void HandleDebugBuyClick() {

		actualProductToBuy = product;
		
		// If this product is actually something inside a bundle, then the bundle will be the thing that gives the discount, so we need to set the "actualProductToBuy"
		// to the bundle
		if(product is BoardItem && ((BoardItem)product).belongsToBundle != null) {
			actualProductToBuy = ((BoardItem)product).belongsToBundle;
		}
		
		currentPurchaseType = InventoryManager.PurchaseType.SpinnerReward;
		PurchaseComplete();
	}
    
    /// <summary>
    /// Handles a demand from the user to buy an item
    /// </summary>
    public virtual void HandleBuyClick() {
		actualProductToBuy = product;
		// If this product is actually something inside a bundle, then the bundle will be the thing that gives the discount, so we need to set the "actualProductToBuy"
		// to the bundle
		if(product is BoardItem && ((BoardItem)product).belongsToBundle != null) {
			actualProductToBuy = ((BoardItem)product).belongsToBundle;
		}
		
		if(overridingBuyHandler != null) {
			overridingBuyHandler.OverrideBuyClick();
			return;
		}
		
		// Fail if there is no product attached (should never happen in the store)
        if (!product) {
			GameObject dialog = GameObject.Find("Dialog");
			if(dialog) {
				dialog.GetComponent<GenericDialog>().ShowOk("Bad stuff happened", "No product attached to this store button!", "Doh!", null);
			} else {
				Debug.LogError("No dialog found");
			}
            return;
		}
		
		// HANDLE BUY BUTTON PRESSED:
		if (actualProductToBuy.usesInGameCurrency) {
			CompleteInGamePurchase();
		} else {
			CompleteInAppPurchase();
		}
			
		// Update all buttons, because a purchase could affect multiple gui elements
        if(productPanel) productPanel.UpdateButtons();
    }
	
	void CompleteInGamePurchase() {
        UtilScript.Log("Buy item with in game currency: " + actualProductToBuy.productName + "? Current balance is " + StoreManager.instance.GetCurrentBalance());
		int price = actualProductToBuy.GetCurrentPrice();
		int balance = InventoryManager.instance.GetItemCount(actualProductToBuy.GetCurrencyUsed());
		if (price <= balance) {
			currentPurchaseType = InventoryManager.PurchaseType.InGameCurrency;
			PurchaseComplete();
		} else {
			// User doesn't have enough to pay for this item, so mark it as in app
			productPanel.mainMenuHandler.OnInAppClicked();
		}
	}
	
	void CompleteInAppPurchase() {
		// Begin the process of buying something with real, actual currency		
		UtilScript.Log("Buy item with real currency: " + actualProductToBuy.productName);
		UtilScript.LogError("InAppPurchaseManager needs to be added to scene!");
	}
    
    /// <summary>
    /// TITLE SAYS IT ALL
    /// </summary>
	public virtual void PurchaseComplete() {
		UtilScript.Log("Purchase was successful, update inventory of: " + actualProductToBuy.productKey);
		
		GameHud.GetInstance.PlayBuySound();
		StoreManager.instance.purchaseAndEquipItem(actualProductToBuy, currentPurchaseType);
		productPanel.UpdateButtons();
	}
    
	public void PurchaseCanceled() {
	}
}
