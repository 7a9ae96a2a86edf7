/*
 * Collects every ProductButton under this panel at Start, binds each one to its own product with
 * this panel as parent, and refreshes their states in UpdateButtons.
 */
using UnityEngine;

public class ProductInAppPanel : ProductPanelParent {

	// Use this for initialization
	void Start () {
		ProductButton[]products = GetComponentsInChildren<ProductButton>();

		foreach(ProductButton product in products)
		{
			productButtons.Add(product);
			
			product.InitButton(product.product, this);
		}
	}
	
	public override void UpdateButtons()
	{
		if(productButtons != null)
		{
			foreach(ProductButton product in productButtons)
			{
				product.UpdateButtonState();
			}
		}
	}
}
