using UnityEngine;

/// <summary>
/// Base class for all product button behaviors
/// </summary>
public abstract class ProductButtonBehavior : MonoBehaviour {
	/// <summary>
	/// A reference to the product button that contains this behavior.
	/// </summary>
	[HideInInspector]public ProductButton productButton;
	
	/// <summary>
	/// Whether this behavior overrides the buying action, in which case e.g. the product button won't charge the users money on purchase.
	/// It still does the buying in terms of equipping things for the user, it just doesn't deal with the money.
	/// </summary>
	[HideInInspector]public bool overridesBuyAction;
	
	/// <summary>
	/// Public function to update button state.
	/// Subclasses should implement this function
	/// </summary>
	public abstract void InitButtonBehavior();
	/// <summary>
	/// Public function to update button state.
	/// Subclasses should implement this function
	/// </summary>
	public abstract void UpdateButtonBehavior();
	
	/// <summary>
	/// Public function to bootstrap this behavior.
	/// </summary>
	public void InitButton(ProductButton prodButton) {
		productButton = prodButton;
		InitButtonBehavior();
		UpdateButtonBehavior();
	}
	
	/// <summary>
	/// One behavior can override the defaults of the buying process to do something different when a button's "buy" is
	/// pressed.  e.g., the app action items need to launch applications outside of the game instead of unlocking things
	/// inside the game.
	/// </summary>
	public virtual void OverrideBuyClick() {}
}
