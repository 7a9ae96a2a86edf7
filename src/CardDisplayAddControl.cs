/*
 * Shows a single enlarged card. AddCard clears any previous children and builds one
 * catalogue-routed card. The viewing flag makes further AddCard calls return null until ClearCards
 * resets it. The offset applies to both x and y, so localpos -20 places the card at (-20, -20,
 * -550).
 */
using UnityEngine;

public class CardDisplayAddControl : MonoBehaviour
{
	
		const float cardZPos = -550f;
		public GameObject cardPrefab;
		protected bool viewing = false;
		public void ClearCards ()
		{
				viewing = false;
				for (int i = 0; i < transform.childCount; i++) {
						Destroy (transform.GetChild (i).gameObject);
				}
		}
	
		public GameObject AddCard (string name, float scale = 1.2f, float localpos = 0)
		{
				if (viewing) {
						return null;
				}
				ClearCards ();
				GameObject card = Instantiate (cardPrefab, transform.position, transform.rotation)as GameObject;
				card.transform.parent = transform;
				card.transform.localPosition = new Vector3 (localpos, localpos, cardZPos);
				card.transform.localScale = new Vector3 (scale, scale, 1);
				card.GetComponent<CardButtonControl> ().setToCatalogue ();
				SimpleCardView scv = card.GetComponent<SimpleCardView> ();
				scv.SetupCard (name);
				viewing = true;
				return card;
				
		}
	
}
