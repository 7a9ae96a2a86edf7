using UnityEngine;

/// <summary>
/// Behavior for buttons in the main menu/pause menu
/// </summary>
public class ProdButEquipBehavior : ProductButtonBehavior {
	public GameObject equipMarkerSprite;
	public UISprite equipedBGSprite;
	public UISprite unequippedBGSprite;
	public UIButton equipButton;		
		
	/// <summary>
	/// Public function to update button state.
	/// Subclasses should implement this function
	/// </summary>
	public override void InitButtonBehavior() {
	}
	/// <summary>
	/// Public function to update button state.
	/// Subclasses should implement this function
	/// </summary>
	public override void UpdateButtonBehavior() {
		string key = productButton.product.productName;

		if(productButton.product.isEquippable()) {
			if(StoreManager.instance.isEquipped(productButton.product)) {
				if(equipedBGSprite) ((UISprite)equipedBGSprite).gameObject.SetActiveRecursively(true);
				if(unequippedBGSprite) ((UISprite)unequippedBGSprite).gameObject.SetActiveRecursively(false);
				if(equipButton) ((GameObject)equipButton.gameObject).SetActiveRecursively(false); else Debug.LogWarning("Hmm, this script really wants an equip button");
				equipMarkerSprite.gameObject.SetActiveRecursively(true);
			} else {
				if(equipedBGSprite) ((UISprite)equipedBGSprite).gameObject.SetActiveRecursively(false);
				if(unequippedBGSprite) ((UISprite)unequippedBGSprite).gameObject.SetActiveRecursively(true);
				if(productButton.product.isOwned() || productButton.product.isDefault) {
					if(equipButton) equipButton.gameObject.SetActiveRecursively(true); else Debug.LogWarning("Hmm, this script really wants an equip button");
				}
				
				equipMarkerSprite.gameObject.SetActiveRecursively(false);
			}
		} else {
			if(equipedBGSprite) ((UISprite)equipedBGSprite).gameObject.SetActiveRecursively(false);
			if(unequippedBGSprite) ((UISprite)unequippedBGSprite).gameObject.SetActiveRecursively(true);
			if(equipButton) {
				equipButton.gameObject.SetActiveRecursively(false);
				equipMarkerSprite.gameObject.SetActiveRecursively(false);
			} else Debug.LogWarning("Hmm, this script really wants an equip button");
		}
	}
		
	public void HandleEquipClicked() {
		GameHud.GetInstance.PlayButtonSound();
		if(!productButton || !productButton.product) {
			GameObject dialog = GameObject.Find("Dialog");
			if(dialog) {
				dialog.GetComponent<GenericDialog>().ShowOk("Bad stuff happened", "No product attached to this store button!", "Doh!", null);
			} else {
				Debug.LogError("No dialog found");
			}
			return;
		}
		
		if(productButton.product.isEquippable()) {
			StoreManager.instance.EquipAndSaveItem(productButton.product);
		}
		
		// Update all buttons. This is used if an equipping action effects more than one button's text or state
		productButton.productPanel.UpdateButtons();
	}
	
	
}
