using System.Collections.Generic;
using P31RestKit;
using UnityEngine;

public abstract class AbstractItemsList : MonoBehaviour
{
	//The delegate that will be called when the loading finishes
	public delegate void OnFinishedLoading();
	public OnFinishedLoading onFinishedLoading;
	
	//Selection information...	
	public Dictionary<StoreManager.EquipType,ItemButton> typeToEquipped = new Dictionary<StoreManager.EquipType, ItemButton>();

	
	
	public List<ItemButton> storeItemButtons;

	///Main public API to load a list.
	public abstract void LoadListItems ( List<int> predefinedList = null );
	
	//Main public API to load a list. Can be overridden by scripts that inherit this
	public abstract void LoadListItemsByCategory ( params StoreManager.CategoryType[] categories );
	
	//Main public API to load a list by team. Leave this overridable by subclasses.
	public virtual void LoadListItemsBySubCategory ( string[] subCategory )
	{
	}

	//Main public API to unload a list
	public abstract void UnloadListItems ();
	
	//Called when the list has been resized (RepositionLists)
	public virtual void ListItemResized()
	{
	}
	
	//Called to cancel any async loads in progress because the panel was popped quickly. Because we
	//use a coroutine for the profile pics.
	public virtual void CancelLoad()
	{
	}
	
	public virtual void ResetIsLoading()
	{
	}

	public void UpdateAffordability()
	{
		if ( storeItemButtons != null )
		{
			foreach ( ItemButton item in storeItemButtons)
			{	
			}	
		}
	}
}
