/*
 * Fills one card view from a card name and decides how it looks when owned, unowned or affordable.
 * Each SetupCard overload looks the card up through CardUtil and records cardsName. When the card
 * exists, it writes name, cost, description and image, then renames the GameObject to the card's
 * name, which CardAddControl relies on to find views. The overloads differ in what they add. The
 * name-only form adds nothing. The collection form adds a quantity and a max-in-deck marker. The
 * three-count form adds an in-deck sticker, dimming and the dust purchase highlight. An unknown
 * name leaves the labels as they were.
 */
using UnityEngine;
using System;

public class SimpleCardView : MonoBehaviour
{
	
		public UITexture cardViewImg;
		public UILabel cardViewCost;
		public UILabel cardViewName;
		public UILabel cardViewDesc;
		public UILabel cardViewQuant;
		public UILabel cardViewInDeckQuant;
		public UITexture cardRarity;
	
		public UISprite cardFront;
		public UISprite diamond;
		public UILabel costText;
		public GameObject newCardObject;
		public GameObject indeckSticker;
		
		public GameObject maxInDeckObject;
		public GameObject availableShader;
		public GameObject insufficientShader;

		public GameObject quantity;
		[HideInInspector]
		public int totalCount;
		[HideInInspector]
		public Card card;
		[HideInInspector]
		public string cardsName = string.Empty;
	
		public void SetupCard (string cardName)
		{
				GameStateManager gsm = new GameStateManager ();
				card = CardUtil.GetCardForName (cardName);
				cardsName = cardName;
				if (card != null) {
						// quntity is what the view shows as the cost.
						int cardCost = card.quntity;
						string cardnameString = card.name;
						
						String descriptionText = gsm.getCardLabels (card, 1);
						Texture2D thumbnail = gsm.getMonsterTexture (card);

						cardViewName.text = cardnameString;
						cardViewCost.text = cardCost.ToString ();
						cardViewDesc.text = descriptionText;	
						cardViewImg.mainTexture = thumbnail;
						if (quantity != null) {
								quantity.SetActive (false);
						}
						if (newCardObject != null) {
								newCardObject.SetActive (false);
						}
						transform.name = cardnameString;
						SetCardRarity (card);
						
				}
				
		}
		public void SetupCard (string cardName, int count, int countInDeck, bool inCollection)
		{
				GameStateManager gsm = new GameStateManager ();
				card = CardUtil.GetCardForName (cardName);
				cardsName = cardName;
				if (card != null) {
						int cardCost = card.quntity;
						string cardnameString = card.name;
						
						String descriptionText = gsm.getCardLabels (card, 1);
						Texture2D thumbnail = gsm.getMonsterTexture (card);
						
						cardViewName.text = cardnameString;
						cardViewCost.text = cardCost.ToString ();
						cardViewDesc.text = descriptionText;	
						cardViewImg.mainTexture = thumbnail;
						cardViewQuant.text = "x " + count.ToString ();
						if (quantity != null) {
								quantity.SetActive (true);
						}
						if (newCardObject != null) {
								newCardObject.SetActive (false);
						}
						if (maxInDeckObject != null) {
								maxInDeckObject.SetActive(false);
								// The marker shows only for collection views with exactly three
								// copies in the deck.
								if(inCollection && countInDeck == 3){
									maxInDeckObject.SetActive(true);
								}
						}
						transform.name = cardnameString;
						SetCardRarity (card);
				}
		}
	
		public void RemoveNewSticker ()
		{
				if (newCardObject != null) {
						newCardObject.SetActive (false);
				}
		}
	
		/// <summary>
		/// Maps rarity to CardBackHolder.cardBacks slots 0 to 3 in the order Common, Uncommon,
		/// Rare, Epic. Any other rarity leaves the texture as it was.
		/// </summary>
		public void SetCardRarity (Card card)
		{
				switch (card.cardRarity) {
				case CardRarity.Common:	cardRarity.mainTexture = CardBackHolder.instance.cardBacks [0];
						break;
				case CardRarity.Uncommon: cardRarity.mainTexture = CardBackHolder.instance.cardBacks [1];
						break;
				case CardRarity.Rare: cardRarity.mainTexture = CardBackHolder.instance.cardBacks [2];
						break;
				case CardRarity.Epic: cardRarity.mainTexture = CardBackHolder.instance.cardBacks [3];
						break;
				}
		}
	
		public void SetupCard (string cardName, int count, int countInDeck)
		{
				GameStateManager gsm = new GameStateManager ();
				card = CardUtil.GetCardForName (cardName);
				cardsName = cardName;
				if (card != null) {
						totalCount = count;
						int cardCost = card.quntity;
						string cardnameString = card.name;
						
						String descriptionText = gsm.getCardLabels (card, 1);
						Texture2D thumbnail = gsm.getMonsterTexture (card);

						cardViewName.text = cardnameString;
						cardViewCost.text = cardCost.ToString ();
						cardViewDesc.text = descriptionText;	
						cardViewImg.mainTexture = thumbnail;
						cardViewQuant.text = "x " + count.ToString ();
						if (quantity != null) {
								quantity.SetActive (true);
						}
						if (newCardObject != null) {
								newCardObject.SetActive (false);
						}
						if (indeckSticker != null) {
								if (countInDeck > 0) {
										indeckSticker.SetActive (true);
										cardViewInDeckQuant.text = countInDeck.ToString ();
								} else {
										indeckSticker.SetActive (false);	
								}
						}
				
						// Unowned cards are dimmed, then UpdatePurchaseAvailability may raise them
						// to the affordable look. Owned cards get full alpha with both shaders
						// off. cardFront is reset only in the owned branch.
						if (count < 1) {

								cardViewName.alpha = .5f;
								cardViewDesc.alpha = .5f;
								cardViewImg.alpha = .2f;
								diamond.alpha = .5f;
								diamond.spriteName = "mana_iconDisabled";
								costText.alpha = .5f;
								cardRarity.alpha = .5f;
								
						
								UpdatePurchaseAvailability ();
						} else {
								cardViewName.alpha = 1f;
								cardViewDesc.alpha = 1f;
								cardViewImg.alpha = 1f;
								diamond.alpha = 1f;
								diamond.spriteName = "mana_icon";
								costText.alpha = 1f;
								cardRarity.alpha = 1f;
								cardFront.alpha = 1f;
								
								availableShader.SetActive (false);
								insufficientShader.SetActive (false);
						}
						// Here the rarity texture comes from CardBackHolder.GetCardRarity rather
						// than from SetCardRarity.
						cardRarity.mainTexture = CardBackHolder.instance.GetCardRarity (card);
						transform.name = cardnameString;
				}
		
		}
	
		public void ActivateNewObject ()
		{
				if (newCardObject != null) {
						newCardObject.SetActive (true);
				}
		}
	
		//compares the dust balance with the card's dust price when no copy is owned
		public void UpdatePurchaseAvailability ()
		{
				// The card is looked up again from cardsName, so this works on views refreshed
				// without a new SetupCard. The name must resolve to a card.
				card = CardUtil.GetCardForName (cardsName);

				// Buy price is the sell value times a multiplier that shrinks with rarity: Common
				// 5 and 25, Uncommon 25 and 100, Rare 100 and 300, Epic 300 and 600.
				int dustSellValue = 0;
				int dustBuyValue = 0;
				switch (card.cardRarity) {
				case CardRarity.Common:
						dustSellValue = 5;
						dustBuyValue = dustSellValue * 5;
						break;
				case CardRarity.Uncommon:
						dustSellValue = 25;
						dustBuyValue = dustSellValue * 4;
						break;
				case CardRarity.Rare:
						dustSellValue = 100;
						dustBuyValue = dustSellValue * 3;
						break;
				case CardRarity.Epic:
						dustSellValue = 300;
						dustBuyValue = dustSellValue * 2;
						break;
				}
		
				// Owned cards are left alone. With 100 dust, an unowned Rare (300) gets the
				// insufficient look and an Uncommon (100) the available one, since the test is >=.
				if (totalCount < 1) {
						if (InventoryManager.Instance.GetCurrencyCount (CurrencyType.EnchantDust) >= dustBuyValue) {
								availableShader.SetActive (true);
								insufficientShader.SetActive (false);
								cardViewName.alpha = .7f;
								cardViewDesc.alpha = .7f;
								cardViewImg.alpha = .7f;
								diamond.alpha = .7f;
								costText.alpha = .7f;
								cardFront.alpha = .7f;
						} else {
								availableShader.SetActive (false);
								insufficientShader.SetActive (true);
								cardViewName.alpha = .5f;
								cardViewDesc.alpha = .5f;
								cardViewImg.alpha = .2f;
								diamond.alpha = .5f;
								diamond.spriteName = "mana_iconDisabled";
								costText.alpha = .5f;
								cardFront.alpha = .5f;
						}
				}
		}
		
		
		
}
