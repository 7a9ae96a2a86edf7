/*
 * Builds and handles the store-link buttons: a "rate us" action opens the platform's store URL,
 * and a "more games" row is filled from remote settings. prepareMoreGamesContainer reads a list of
 * link dictionaries for the current platform, shuffles it, adds at most maxButtons prefab
 * children, and then calls arrangeContainer to centre them horizontally. A single instance is kept
 * in the static field, and each button click reads its URL from the clicked button's
 * MoreGamesButton component.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using P31RestKit;
using PlayerPrefs = KeychainPrefs;

public class AppStoreLinkManager : MonoBehaviour 
{
	public static AppStoreLinkManager instance;	
	public GameObject MoreGamesButtonPrefab;
	
	/// <summary>
	/// Vertical local position given to every arranged button.
	/// </summary>
	public float buttonYOffset = -28.0f;
	/// <summary>
	/// Gap in local units between the collider edges of neighbouring buttons.
	/// </summary>
	public float horizontalSpacing = 24.0f;
	/// <summary>
	/// Upper limit on buttons created per call; entries that are not dictionaries do not count
	/// towards it.
	/// </summary>
	public int maxButtons = 4;
	
	public static AppStoreLinkManager GetInstance
	{
		get
		{
			return instance;
		}
	}
	
	/// <summary>
	/// The first instance to wake becomes the shared one, and any later copy destroys its whole
	/// GameObject.
	/// </summary>
	void Awake()
	{
		if (instance != null)
		{
			UnityEngine.Object.Destroy(this.gameObject);
		}
		else
		{
			instance = this;
		}
	}
	
	public void OnRateUsNowClicked()
	{
		// Looks up the "StoreURLs" setting for the current platform, with an empty string as the
		// default, so a missing entry leaves the click with no effect.
		string appStoreUrl = FetchSettings.GetInstance.GetSetting<string>(string.Empty, "StoreURLs", GameConstants.app_platform);
		
		if (appStoreUrl == null || appStoreUrl.Length == 0)
		{
			return;
		}
		
		Application.OpenURL(appStoreUrl);
	}
	
	public void OnMoreGamesButtonClicked( GameObject go )
	{
		MoreGamesButton moreGamesButton = go.GetComponent<MoreGamesButton>();
		
		if (moreGamesButton == null)
		{
			return;
		}
		
		string appStoreUrl = moreGamesButton.storeURL;
	
		if (appStoreUrl == null || appStoreUrl.Length == 0)
		{
			return;
		}
		
		Application.OpenURL(appStoreUrl);
	}
	
	public void prepareMoreGamesContainer(GameObject container)
	{
		string appStore = null;
		
		appStore = GameConstants.app_platform;

		
		if (appStore == null ) return;
		if (FetchSettings.GetInstance == null) return;
		
		
		// Each entry is expected to be a Dictionary<string,object> that may hold "iconURL",
		// "storeURL", "appSchema" and "appIntent" string values.
		List< object > linksList = FetchSettings.GetInstance.GetListSetting<object>(new List<object>(), "MoreGamesDictionaries", GameConstants.app_platform);

		if (linksList == null) return;;
		
		//Randomize order of buttons
		var n = linksList.Count;
		while (n > 1)
        {
			n--;
			// Fisher-Yates shuffle: k is drawn from 0..n inclusive, so each remaining slot can
			// swap with itself; for 3 links, n runs 2 then 1.
			int k = UnityEngine.Random.Range(0, n + 1);
			object value = linksList[k];
			linksList[k] = linksList[n];
			linksList[n] = value;
		}
		
		
		//Create needed buttons
		
		int buttonsAdded = 0;
		
		foreach (object listObject in linksList)
		{
			if ((listObject is Dictionary<string,object>) == false) continue;
			
			Dictionary<string,object> buttonDict = (Dictionary<string,object>)listObject;
			
			MoreGamesButton.iOSAppType appType = MoreGamesButton.iOSAppType.Universal;
			
			GameObject buttonObject = NGUITools.AddChild(container, MoreGamesButtonPrefab);
			MoreGamesButton buttonScript = buttonObject.GetComponent<MoreGamesButton>();
			
			// A spawned child without a MoreGamesButton stays in the container but is not counted,
			// and arrangeContainer ignores it.
			if (buttonScript == null) continue;
			
			buttonScript.appType = appType;
			
			if (buttonDict.ContainsKey("iconURL")) buttonScript.iconURL = (string)buttonDict["iconURL"];
			if (buttonDict.ContainsKey("storeURL")) buttonScript.storeURL = (string)buttonDict["storeURL"];
			if (buttonDict.ContainsKey("appSchema")) buttonScript.appSchema = (string)buttonDict["appSchema"];
			if (buttonDict.ContainsKey("appIntent")) buttonScript.appIntent = (string)buttonDict["appIntent"];
			
			
			buttonsAdded++;
			
			if (buttonsAdded >= maxButtons) break;
		
		}
		
		arrangeContainer(container);
		
	}
	
	/// <summary>
	/// Lays out every MoreGamesButton child of the container, including any already present before
	/// this call, centred on x = 0 and then shifted 50 units left; each child needs a BoxCollider,
	/// whose width sets its slot.
	/// </summary>
	private void arrangeContainer(GameObject container)
	{
		int buttonCount = 0;
		float totalWidth = 0;
		
		foreach (Transform child in container.transform)
		{
			MoreGamesButton buttonScript = child.GetComponent<MoreGamesButton>();
			
			if (buttonScript == null) continue;
			
			BoxCollider collider = child.GetComponent<Collider>() as BoxCollider;
			
			totalWidth += collider.size.x;
			buttonCount++;
		}
		
		// Example: two 100-wide buttons with spacing 24 give a total of 224, so currentX starts at
		// -112, the buttons land at x -112 and 12, and their centres are 124 apart.
		totalWidth += (buttonCount - 1) * horizontalSpacing;
		
		float currentX = -totalWidth / 2.0f;
		
		foreach (Transform child in container.transform)
		{
			MoreGamesButton buttonScript = child.GetComponent<MoreGamesButton>();
			
			if (buttonScript == null) continue;
			
			BoxCollider collider = child.GetComponent<Collider>() as BoxCollider;
			
			float width = collider.size.x;
			
			currentX += width / 2.0f;
			
			child.localPosition = new Vector3(currentX - 50.0f, buttonYOffset, child.localPosition.z);
			
			currentX += width / 2.0f + horizontalSpacing;
			
		}
		
	}
}
