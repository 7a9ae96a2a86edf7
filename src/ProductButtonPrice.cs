using UnityEngine;

/// <summary>
/// Behavior for buttons in the main menu/pause menu
/// </summary>
public class ProductButtonPrice : ProductButtonBehavior {
	public bool priceTextExternallyControlled;
	public UILabel priceText;
	public GameObject saleOverlay;
	
	/// <summary>
	/// Public function to update button state.
	/// Subclasses should implement this function
	/// </summary>
	public override void InitButtonBehavior() {
		InAppPriceDisplay priceDisplay = GetComponent<InAppPriceDisplay>();
		if(priceDisplay != null && !string.IsNullOrEmpty(productButton.product.appleProductId)) {
			priceDisplay.ProductIdentifier = productButton.product.appleProductId;
			priceTextExternallyControlled = true;
		}
	}
	/// <summary>
	/// Public function to update button state.
	/// Subclasses should implement this function
	/// </summary>
	public override void UpdateButtonBehavior() {
		// Check to see if we should set the cost of this button
		if(!priceTextExternallyControlled && priceText) {
			// leave it blank if it cost's nothing OR we've already unlocked it OR we can't unlock it through coins
			if(productButton.product.GetCurrentPrice() <= 0 || productButton.product.isOwned() || productButton.product.unlockWithAchievement != null) {
				priceText.gameObject.SetActiveRecursively(false);
				if(saleOverlay) saleOverlay.active = false;
			} else {			
				priceText.gameObject.SetActiveRecursively(true);
				priceText.text = productButton.product.GetPriceString();
				if(saleOverlay) saleOverlay.active = productButton.product.isOnSale;
				
				// Set the cost to be green or red depending on whether the player can afford it, if the product is set to handle this
				// behavior
				if(productButton.product.allowPriceColoring && !productButton.product.isFeatured) {
					if(productButton.product.GetCurrentPrice() <= InventoryManager.instance.GetItemCount(productButton.product.GetCurrencyUsed())) {
						priceText.color = productButton.product.affordablePriceColor;
					} else {
						priceText.color = productButton.product.unaffordablePriceColor;
					}
				}
			}
		}
	}
}
