using UnityEngine;

/// <summary>
/// Behavior for buttons in the main menu/pause menu
/// </summary>
public class ProdButUnlockBehavior : ProductButtonBehavior {
	public GameObject lockedSprite;
	public UITexture productIconSprite;
	public UIButton buyButton;
	public UILabel unlockLabel;	
		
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
		if(productButton.product.unlockWithAchievement != null && !productButton.product.unlockWithAchievement.IsCompleted()) {
			if(productButton.product.buttonIconLocked != null && productIconSprite) {
				productIconSprite.mainTexture = productButton.product.buttonIconLocked;
			}
			if(lockedSprite) lockedSprite.gameObject.SetActiveRecursively(true);
			if(buyButton) ((GameObject)buyButton.gameObject).SetActiveRecursively(false); else Debug.LogWarning("Hmm, this script really wants a buy button");
		} else {
			if(lockedSprite) lockedSprite.gameObject.SetActiveRecursively(false);
		}
		
		if(productButton.product.unlockWithAchievement != null) {
			string progressCount = AchievementsManager.GetInstance.GetProgressCount(productButton.product.unlockWithAchievement) + "/" + productButton.product.unlockWithAchievement.targetEventCount;
				unlockLabel.text = productButton.product.unlockWithAchievement.unlockButtonText + "\n" + progressCount;
		}
		
		if(productButton.product.isOwned() && lockedSprite) lockedSprite.gameObject.SetActiveRecursively(false);
	}
	
	public void HandleLockClicked() {
	}
}
