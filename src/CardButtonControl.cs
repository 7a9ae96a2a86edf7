/*
 * Routes a tap on a card to the screen that owns it. Pack rewards open an inspection, catalogue
 * cards are selected, and any other card is moved between containers by the deck viewer.
 * setToCatalogue switches a card to catalogue routing.
 */
using UnityEngine;

public class CardButtonControl : MonoBehaviour
{
	
		public bool isCatalogue = false;
		public bool isPackReward = false;
	
		private void CardHit ()
		{
				string n = GetComponent<SimpleCardView> ().cardViewName.text;
				if (!isCatalogue && !isPackReward) {
						NewDeckViewer.Instance.SwitchCardContainer (n, this.gameObject);
				} else {
						if (isPackReward) {
								// Pack rewards are inspected only when the card's local scale is
								// exactly Vector3.one.
								if (transform.localScale == Vector3.one) {
										NewPackRewardPanel.Instance.InspectCard (n);
								}
						} else {
								NewCatalogueViewer.Instance.SelectCard (n, this.gameObject);
						}
				}
		
		}
	
		public void setToCatalogue ()
		{
				isCatalogue = true;
		}
}
