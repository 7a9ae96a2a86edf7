/*
 * Shows one SimpleStoreItem as a store button. SetupStoreButton picks the background, the cost
 * icon, the price text and the reward display from the item's cost and award types, and keeps the
 * item for later use. Update refreshes the bundle countdown each frame, and ButtonHit passes the
 * stored item to NewStoreScreenPanel.StoreButtonClicked.
 */
using UnityEngine;

/// <summary>
/// Used both for category buttons (Cards and Crystals open sub-lists) and for purchasable awards.
/// </summary>
public enum StoreItemAwardType
{
	Crystals,
	Cards,
	Coins,
	No_Ads,
	Single_Pack,
	Basic_Pack,
	Rare_Pack,
	Dust_Pack,
	Dust,
	MediumGemPack,
	LargeGemPack,
	Bundle
}

public class SimpleStoreItemButton : MonoBehaviour 
{
	/// <summary>
	/// Indexed by (int)ButtonBGId, so it needs an entry for each background id that is used.
	/// </summary>
	public GameObject[] buttonBgs;
	
	public CurrencyType costType;
	
	public UILabel itemTitle;
	public UILabel itemPrice;
	public UILabel timerLabel;
	public UISprite itemPriceIconCoin;
	public UISprite itemPriceIconGem;
	
	public GameObject cardsIcon;
	public GameObject crystalsIcon;
	
	public GameObject itemRewardAmntObj;
	public GameObject itemRewardTypeCardObj;
	public GameObject itemRewardTypeGemObj;
	public GameObject itemRewardTypeDustObj;
	public GameObject timerObject;
	public UILabel itemRewardAmountLabel;
	
	public SimpleStoreItem buttonItem;

	/// <summary>
	/// True only after setup with a Bundle item; it makes Update refresh the countdown text.
	/// </summary>
	private bool usesTimer = false;
	
	// Update is called once per frame
	void Update () 
	{
		if (usesTimer)
		{
			timerLabel.text = BundleTracker.instance.GetTimeRemainingString();
		}

	}
	
	public void SetupStoreButton(SimpleStoreItem storeItem)
	{
		buttonBgs[(int)storeItem.buttonBG].SetActive(true);
		
		itemTitle.text = storeItem.itemTitle;
		
		usesTimer = false;
		if (storeItem.costType == CurrencyType.Coins)
		{
			itemPriceIconCoin.gameObject.SetActive(true);
		}
		if (storeItem.costType == CurrencyType.Gems)
		{
			itemPriceIconGem.gameObject.SetActive(true);
		}
		if (storeItem.costType == CurrencyType.RealMoney)
		{
			Debug.Log("real Money cost for "+storeItem.itemTitle+" is "+storeItem.costAmnt);
			// For example, a cost of 0.99 shows "$0.99". UpdatePriceLabels later replaces this
			// text with the billing price string once that price is loaded.
			itemPrice.text = "$"+storeItem.costAmnt;
		}else
		{
			// Coin and gem prices get a leading space, and the label and both icons are moved back
			// to x = 0.
			itemPrice.text = " "+storeItem.costAmnt;
			itemPrice.transform.localPosition = new Vector3(0f, itemPrice.transform.localPosition.y, itemPrice.transform.localPosition.z);
			itemPriceIconCoin.transform.localPosition = new Vector3(0f, itemPriceIconCoin.transform.localPosition.y, itemPriceIconCoin.transform.localPosition.z);
			itemPriceIconGem.transform.localPosition = new Vector3(0f, itemPriceIconGem.transform.localPosition.y, itemPriceIconGem.transform.localPosition.z);
		}

		// Resets every reward element before the award-type branch turns on only the matching
		// ones.
		itemRewardAmntObj.SetActive(true);
		itemRewardTypeCardObj.SetActive(false);
		itemRewardTypeGemObj.SetActive(false);
		itemRewardTypeDustObj.SetActive(false);
		cardsIcon.SetActive(false);
		crystalsIcon.SetActive(false);
		timerObject.SetActive(false);
		
		// The amounts shown are fixed per award type, not read from awardAmnt; a MediumGemPack,
		// for example, always shows " 45".
		if (storeItem.awardType == StoreItemAwardType.Crystals)
		{
			itemRewardAmountLabel.text = " "+20;
			itemRewardTypeGemObj.SetActive(true);
		}else if (storeItem.awardType == StoreItemAwardType.MediumGemPack)
		{
			itemRewardAmountLabel.text = " "+45;
			itemRewardTypeGemObj.SetActive(true);
		}else if (storeItem.awardType == StoreItemAwardType.LargeGemPack)
		{
			itemRewardAmountLabel.text = string.Empty+100;
			itemRewardTypeGemObj.SetActive(true);
		}else if (storeItem.awardType == StoreItemAwardType.Single_Pack)
		{
			itemRewardAmountLabel.text = "  "+1;
			itemRewardTypeCardObj.SetActive(true);
		}else if (storeItem.awardType == StoreItemAwardType.Basic_Pack)
		{
			itemRewardAmountLabel.text = " "+4;
			itemRewardTypeCardObj.SetActive(true);
		}else if (storeItem.awardType == StoreItemAwardType.Rare_Pack)
		{
			itemRewardAmountLabel.text = " "+4;
			itemRewardTypeCardObj.SetActive(true);
		}else if (storeItem.awardType == StoreItemAwardType.No_Ads)
		{
			itemRewardAmntObj.SetActive(false);
		}else if (storeItem.awardType == StoreItemAwardType.Dust_Pack)
		{
			itemRewardAmountLabel.text = "      600";
			itemRewardTypeDustObj.SetActive(true);
		}else if (storeItem.awardType == StoreItemAwardType.Cards)
		{
			itemRewardAmntObj.SetActive(false);
			cardsIcon.SetActive(true);
		}else if (storeItem.awardType == StoreItemAwardType.Crystals)
		{
			itemRewardAmntObj.SetActive(false);
			crystalsIcon.SetActive(true);
		}else if (storeItem.awardType == StoreItemAwardType.Bundle)
		{
			// The bundle shows a live countdown in place of a reward amount.
			timerObject.SetActive(true);
			usesTimer = true;
			itemRewardAmntObj.SetActive(false);
		}
		
		// Stored last; ButtonHit and the panel's price and bought-label code read it.
		buttonItem = storeItem;
	}
	
	void ButtonHit()
	{
		// Passes the bound item, which may be null before SetupStoreButton has run;
		// StoreButtonClicked then does nothing.
		NewStoreScreenPanel.Instance.StoreButtonClicked(buttonItem);
		
	}
}
