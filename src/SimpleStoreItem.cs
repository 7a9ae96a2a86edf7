/*
 * Inspector-set data for one store entry: cost, reward, display text and billing product id, plus
 * a flag that UpdatePriceLabels clears once the price is known.
 */
using UnityEngine;

public class SimpleStoreItem : MonoBehaviour 
{	
	public ButtonBGId buttonBG;
	
	public CurrencyType costType;
	public float costAmnt;
	
	public CurrencyType awardCurrencyType;
	public int awardAmnt;
	
	public string itemTitle;
	public StoreItemAwardType awardType;
	
	public string purchaseDescription;
	
	public string googlePlayId;
	
	public bool needsSetup = false;
}
