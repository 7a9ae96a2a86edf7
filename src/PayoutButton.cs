/*
 * Fills a payout row with the prize description and one copy of the prize's reel-symbol sprite for
 * each required symbol.
 */
using UnityEngine;

public class PayoutButton : MonoBehaviour {

	public UILabel payoutDescription;
	public UISprite sprite1;
	public UISprite sprite2;
	public UISprite sprite3;

	public void InitWith(SpinPrize spinPrize)
	{
		payoutDescription.text = spinPrize.description;
		UISprite symbolSprite = spinPrize.reelSymbol.sprite;

		// With no sprite the method stops here, leaving all three icon slots as the prefab had
		// them.
		if(null == symbolSprite)
		{
			UtilScript.LogError("PayoutButton (" + spinPrize.name + ") null sprite");
			return;
		}

		// For a requirement of 2, sprite1 and sprite2 show the symbol, while sprite3's parent is
		// deactivated and detached from the hierarchy.
		if(spinPrize.symbolCountRequrement >= 1)
			sprite1.spriteName = symbolSprite.spriteName;
		else
		{
			GameObject go = sprite1.transform.parent.gameObject;
			NGUITools.SetActive(go, false);
			go.transform.parent = null;
		}
		
		if(spinPrize.symbolCountRequrement >= 2)
			sprite2.spriteName = symbolSprite.spriteName;
		else
		{
			GameObject go = sprite2.transform.parent.gameObject;
			NGUITools.SetActive(go, false);
			go.transform.parent = null;
		}
		
		if(spinPrize.symbolCountRequrement >= 3)
			sprite3.spriteName = symbolSprite.spriteName;
		else
		{
			GameObject go = sprite3.transform.parent.gameObject;
			NGUITools.SetActive(go, false);
			go.transform.parent = null;
		}	
	}

}
