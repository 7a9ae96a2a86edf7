using UnityEngine;

// the main preview class.  seperated to implement a "Preview" for both 2d and 3d store
public abstract class Preview : MonoBehaviour {
	
	public StoreManager storeManager;
	
	// show the item in the 3d mode
	public abstract void ItemSelected(StoreItem item);
		
	public abstract void Clear();

	public abstract void DestroyPreview();
}
