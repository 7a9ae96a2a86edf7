using System.Collections.Generic;
using UnityEngine;

public class ProductPanel : ProductPanelParent
{
	public enum ProductPanelName
	{
		InGamePurchase,
		InAppPurchase
	};
	
	public GameObject buttonContainerPrefab;
	public GameObject addButtonTo;
	public ButtonScrolling buttonScroller;
	public ProductPanelName panelName;
	
	public List<StoreManager.CategoryType> categoriesToLoad = new List<StoreManager.CategoryType>();
	public List<string> subcategoriesToLoad = new List<string>();
	
	[HideInInspector]
	public Dictionary<StoreManager.EquipType,ProdButEquipBehavior> typeToEquippedNGUI = new Dictionary<StoreManager.EquipType, ProdButEquipBehavior>();

	// Use this for initialization
	void Start ()
	{
		LoadProductsIntoList(StoreManager.instance.GetStoreItems());
	}
	
	//This function populates the products list with products from the passed in array of Products.
	void LoadProductsIntoList (List<StoreItem> storeItems)
	{
		foreach (StoreItem item in storeItems)
		{
			StoreManager.instance.UpdateCloudPrices(item);
			//Skip creating the button for this product if it's not on this list
			if (ShouldSkipProduct(item))
			{
				continue;
			}
			
			GameObject itemPrefab = item.buttonPrefab;
			if (!itemPrefab)
			{
				itemPrefab = buttonContainerPrefab;
			}
			
			GameObject itemContainer = NGUITools.AddChild(addButtonTo, itemPrefab);
			ProductButton button = itemContainer.GetComponent<ProductButton>();
			button.InitButton( item, this );
			productButtons.Add ( button );

		}

		addButtonTo.GetComponent<UIGrid>().repositionNow = true;
		if ( buttonScroller )
		{
			buttonScroller.numberOfItems = productButtons.Count;
			buttonScroller.numberOfElements = productButtons.Count;
			buttonScroller.startOnElement = 0;
		}	
	}
	
	//Determine based on the platform and exclude category info if the product
	//should be skipped over in the list.
	public bool ShouldSkipProduct ( StoreItem product )
	{
		//Skip this product if we're building with Google and don't have a google product id
		if (GameConstants.app_platform == "Google" && string.IsNullOrEmpty(product.googleProductId))
		{
			return true;
		}
		
		//Skip this product if it's not in the list of categories to load
		if (categoriesToLoad.Count > 0 && !categoriesToLoad.Contains(product.myCategory))
		{
			return true;
		}
		
		//Skip this product if it's not in the list of sub categories to load
		if (subcategoriesToLoad.Count > 0 && !subcategoriesToLoad.Contains(product.subCategory))
		{
			return true;
		}
		
		//Skip this product if it will be hidden if owned and the player already owns it
		if (product.isHiddenIfOwned && product.isOwned())
		{
			return true;
		}
		
		//Skip this product if it's not supposed to be visible at all
		if (!product.isVisible)
		{
			return true;
		}
		
		return false;
	}
	
	public override void UpdateButtons ()
	{	
		if (productButtons != null)
		{
			foreach(ProductButton p in productButtons)
			{
				p.UpdateButtonState();
			}	
		}
	}
}
