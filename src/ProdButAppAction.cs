using UnityEngine;

public class ProdButAppAction : ProductButtonBehavior {
	void Start() {
        overridesBuyAction = true;
    }
		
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

	}
		
	public override void OverrideBuyClick() {
        ProductButton productButton = this.gameObject.GetComponent<ProductButton>();
		AppActionItem appAction = ((AppActionItem)productButton.product);
		#if UNITY_EDITOR
		Debug.LogWarning("Can't launch URL outside of iPhone build (URL is " + appAction.appActionURL + ")");
		#else
		Application.OpenURL(appAction.appActionURL);
		#endif
	}
}
