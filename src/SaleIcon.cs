/*
 * On each enable, shows the renderer only when the named price section has a sale; the renderer is
 * left untouched if no StoreManager exists.
 */
using UnityEngine;

public class SaleIcon : MonoBehaviour
{
	public string saleSectionName;
	
	void OnEnable()
	{
		if(StoreManager.instance != null)
		{
			GetComponent<Renderer>().enabled = FetchPrices.SectionHasSale(saleSectionName);
		}
	}
}
