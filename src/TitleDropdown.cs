using UnityEngine;
using System.Collections;

public class TitleDropdown : MonoBehaviour
{
	public static TitleDropdown instance;
	public GameObject victoryTexture;						//object to display if player was victorious
	public GameObject defeatTexture;						//object to display if player was defeatedd
	
	//----------------------------------------------------------------------------------------------
	void Awake()
	{
		//----------------------------------------
		instance = this;
	}
	
	//----------------------------------------------------------------------------------------------
	public void Show(bool Victory)
	{
		//----------------------------------------
		//display appropriate graphics
		if(Victory)
		{
			victoryTexture.SetActive(true);
			defeatTexture.SetActive(false);
		}
		else
		{
			defeatTexture.SetActive(true);
			victoryTexture.SetActive(false);
		}
		
		//begin movement that causes card to drop into view
		gameObject.GetComponent<TweenPosition>().Reset();
		gameObject.GetComponent<TweenPosition>().Play(true);
		StartCoroutine(HideafterWait());
	}
	
	//----------------------------------------------------------------------------------------------
	public void Hide()
	{
		victoryTexture.SetActive(false);
		defeatTexture.SetActive(false);
	}
	
	//----------------------------------------------------------------------------------------------
	private IEnumerator HideafterWait()
	{
		yield return new WaitForSeconds(7.0f); //how long should the card stay?
		
		//End of effect
		victoryTexture.SetActive(false);
		defeatTexture.SetActive(false);
	}
}
