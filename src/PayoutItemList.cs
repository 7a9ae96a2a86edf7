using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PayoutItemList : MonoBehaviour
{
	public UIButton backButton;
	private bool isLoading = false;
	
	public void Start()
	{
		StopCoroutine("LoadListItemsAsync");
		isLoading = false;
		gameObject.SetActiveRecursively(true);
		StartCoroutine("LoadListItemsAsync");
	}
	
	// call to clear/unload all inventory UI
	public void UnloadListItems()
	{	
		gameObject.SetActiveRecursively(false);
		// detach any loading items from the grid, so the grid doesn't try and reposition the veryDestroy()ed objects
		gameObject.transform.DetachChildren();
	}
	
	IEnumerator LoadListItemsAsync()
	{
		// disable so UI can not be updated during repositioning
		backButton.isEnabled = false;

		if (isLoading)
			yield break;

		isLoading = true;

		GameObject prizeButtonPrefab = (GameObject)Resources.Load("PayoutButton");

		foreach(SpinPrize spinPrize in SpinnerManager.GetInstance.spinPrizes)
		{
			if(spinPrize.prizeCharacteristic == SpinPrizeCharacteristic.NOTHING)
				continue;
			
			PayoutButton prizeButton = NGUITools.AddChild(gameObject, prizeButtonPrefab).GetComponent<PayoutButton>();
			prizeButton.name = spinPrize.name + "Button";
			prizeButton.InitWith(spinPrize);
		}
		
		GetComponent<UIGridOffset>().repositionNow = true;
		
		// enable UI
	 	backButton.isEnabled = true;	
		isLoading = false;
	}
}
