/*
 * Keeps one persistent instance, which in Awake loads every StoreItem from the Products and
 * ProductBundles resource folders into a static sorted list. A static flag makes this load happen
 * once per run, even if the object is recreated. GetStoreItems returns null while isLoading is
 * set, and the shared list otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class StoreItemLoader : MonoBehaviour {

	public static StoreItemLoader instance;
		
	static bool isDefaultBundleLoaded = false;
	static bool isLoading = false;
	static List<StoreItem> storeItems = new List<StoreItem>();
	
	private void Awake()
	{
		if(instance != null)
		{
			GameObject.Destroy(gameObject);
			return;
		}
		GameObject.DontDestroyOnLoad(this);
		instance = this;
		LoadFromResources();
	}
	
	public List<StoreItem> GetStoreItems()
	{
		if(isLoading)
		{
			return null;
		}
	
		return storeItems;
	}
	
	void LoadFromResources()
	{
		isLoading = true;
		if(!isDefaultBundleLoaded)
		{
			// product bundle
			UnityEngine.Object[] storeBundles = Resources.LoadAll("Products", typeof(StoreItem));
			
			foreach(UnityEngine.Object item in storeBundles)
				storeItems.Add((StoreItem)item);
			
			UnityEngine.Object[] productBundles = Resources.LoadAll("ProductBundles", typeof(StoreItem));
			
			foreach(UnityEngine.Object item in productBundles)
				storeItems.Add((StoreItem)item);
			
			storeItems.Sort();
			isDefaultBundleLoaded = true;
		}
		isLoading = false;
	}
	
	void OnDisable()
	{
		isLoading = false;
	}
}
