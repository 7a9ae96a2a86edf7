/*
 * Awards a consumable. A value level of 3 shows a prize dialog and any other level goes straight
 * back, then the item is granted.
 */
using UnityEngine;

class SpinPrizeConsumable : SpinPrize
{
	public StoreItem consumableStoreItem;
	public AudioClip prizeSound;
	public InventoryManager.ComsumableType comsumableType;
	public int consumableCount = 0;

	public override void SpecificallyAward()
	{
		if(valueLevel == 3)
			SpinnerManager.GetInstance.PresentPrize(description, "OK", SpinnerManager.GetInstance.gameObject, "PrizeBack");
		else
			SpinnerManager.GetInstance.Back();

		// A store item takes precedence and plays the prize sound; otherwise a non-zero
		// consumableCount is rung up, and with neither nothing is granted.
		if(null != consumableStoreItem)
		{
			InventoryManager.Instance.PurchaseItem(consumableStoreItem, InventoryManager.PurchaseType.SpinnerReward);
			SoundManager soundInstance = SoundManager.GetInstance;
			soundInstance.PlaySoundNoSource(prizeSound, soundInstance.GetGuiSoundVol(), SoundManager.SoundType.GUISounds, 1.0f, 0.0f);
		}
		else if(0 != consumableCount)
			SpinnerManager.GetInstance.ringer.RingUpConsumable(consumableCount, comsumableType, null);	
	}
	
	public override bool SpecificallyUnavailable()
	{	
		return false;
	}

}
