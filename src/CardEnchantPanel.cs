/*
 * Runs the panel where a single card can be salvaged for enchant dust or bought with it.
 * InspectCard opens the panel with a card built through CardDisplayAddControl and fills in prices
 * and counts. While the panel is showing, a further call only refreshes the salvage button, which
 * is how SellCard, ConfirmedSellCard and BuyCard redraw after updating the count fields. Counts
 * come from NewCatalogueViewer and live in deckQuantity and collQuantity. Closing goes through the
 * back-button callback DoneWithCard and then DoHide, which reverses the opening tween if one
 * played.
 */
using UnityEngine;

public class CardEnchantPanel : NewPanelParent
{
		public static CardEnchantPanel Instance;
		public CardDisplayAddControl cardDisplayAddControl;
		public ParticleSystem cardBurst;
		public ParticleSystem dustBurst;
		public UILabel cardName;
		public UILabel sellPrice;
		public UILabel buyPrice;
		public UILabel labelQuantityInDeck;
		public UILabel labelQuantityInCollection;
		public UILabel dustQuantity;
		public UILabel inDeckLabel;
		public UILabel inCollectionLabel;
		public GameObject dustSellSprite;
		public GameObject salvageButton;
		/// <summary>
		/// Dust values for the current card's rarity, filled in by InspectCard from CardUtil.
		/// </summary>
		int sellValue;
		int buyValue;
		/// <summary>
		/// Copies held in the collection and in the deck, as last read by UpdateCountLabels. Their
		/// sum is the total owned.
		/// </summary>
		int collQuantity;
		int deckQuantity;
		public GameObject inDeckCountObj;
		public GameObject inCollectionCountObj;
		public TweenScale tween;
		/// <summary>
		/// Remembers whether opening was animated, so DoHide closes the same way.
		/// </summary>
		bool doTween;
		public UIPanelAlpha panleAlpha;
	
		void Awake()
		{
				Instance = this;
		}
	
		public void InspectCard (string name, bool playTween = true)
		{
				// Already open, so only the salvage button is redrawn, using counts the caller
				// must have refreshed first.
				if (isShowing) {
						UpdateSalvageButton ();
						return;
				}
		
				BackButtonManager.Instance.OnPopupBackButtonPressed (DoneWithCard);
				cardName.text = name;
				// Null when the display still holds a card, in which case the button-scale step is
				// skipped.
				GameObject card = cardDisplayAddControl.AddCard (name, 1.1f, -20);
				if (card != null) {
						card.GetComponent<UIButtonScale> ().enabled = false;
				}
				Card c = CardUtil.GetCardForName (name);
				sellValue = CardUtil.GetDustSellValue (c.cardRarity);
				buyValue = CardUtil.GetDustBuyValue (c.cardRarity);
				dustQuantity.text = InventoryManager.Instance.GetCurrencyCount (CurrencyType.EnchantDust).ToString ();
				UpdateCountLabels (name);
				UpdateSalvageButton ();
				DeckEditor.LoadDeck ("default");
				inDeckLabel.text = "In Deck " + deckQuantity.ToString ();
				inCollectionLabel.text = "In Collection " + collQuantity.ToString ();
				buyPrice.text = buyValue.ToString ();
		
				// Clearing callWhenFinished keeps the forward tween from calling anything when it
				// finishes. DoHide sets it to Hide before playing the tween backwards.
				tween.eventReceiver = gameObject;
				tween.callWhenFinished = string.Empty;
		
				if (playTween) {
						tween.transform.localScale = tween.from;
						panleAlpha.alpha = 0.1f;
						// The panel fade runs over 80% of the scale tween's duration and starts
						// from 0.1 alpha.
						TweenController.Instance.TweenPanelAlpha (panleAlpha, 0.1f, 1f, tween.duration * 0.8f);
						Show (false);
						tween.Play (true);
						doTween = true;
				} else {
						doTween = false;
						tween.transform.localScale = Vector3.one;
						Show (false);
				}
		}
	
		void DoHide ()
		{
				if (doTween) {
						tween.callWhenFinished = "Hide";
						TweenController.Instance.TweenPanelAlpha (panleAlpha, 1f, 0.1f, tween.duration * 0.8f);
						tween.Play (false);
				} else {
						Hide ();
				}
				//prizes

				EventPanel.CheckForPrizes (false, () => {
						if (NewCatalogueViewer.Instance.isShowing) {
								NewCatalogueViewer.Instance.Refresh ();
						}
				}, true);
		}
	
		void UpdateSalvageButton ()
		{
				// Salvage needs at least one owned copy. For example, deck 1 and collection 0
				// still show the button with "+" and the sell value.
				if (deckQuantity + collQuantity < 1) {
						sellPrice.text = string.Empty;
						salvageButton.SetActive (false);
						dustSellSprite.SetActive (false);
				} else {
						sellPrice.text = "+" + sellValue.ToString ();
						salvageButton.SetActive (true);
						dustSellSprite.SetActive (true);
				}
		}
	
		void DustClicked ()
		{
				NewGenericDialog.instance.ShowYesNo ("Buy More Dust", "Would you like to go to the store to buy more dust?", "OK", "NO", GoToStore);
		}
	
		void GoToStore ()
		{
				Hide ();
				NewCatalogueViewer.Instance.Hide ();
				NewStoreScreenPanel.Instance.Show ();
		}
	
		void UpdateCountLabels (string cardName)
		{
				// Each counter also hides its badge when it is zero.
				deckQuantity = NewCatalogueViewer.Instance.GetCardQuantityInDeck (cardName);
				labelQuantityInDeck.text = "x" + deckQuantity.ToString ();
				if (deckQuantity == 0) {
						inDeckCountObj.SetActive (false);
				} else {
						inDeckCountObj.SetActive (true);
				}
		
				collQuantity = NewCatalogueViewer.Instance.GetCardQuantityInCollection (cardName);
				labelQuantityInCollection.text = "x" + collQuantity.ToString ();
				if (collQuantity == 0) {
						inCollectionCountObj.SetActive (false);
				} else {
						inCollectionCountObj.SetActive (true);
				}
		}
	
		void DoneWithCard ()
		{
				cardDisplayAddControl.ClearCards ();
				// Reports the total owned and the deck count back to the catalogue before hiding.
				// ClearCards also resets the display's viewing flag, so the next InspectCard can
				// show a card.
				NewCatalogueViewer.Instance.UpdateCardQuantity (cardName.text, deckQuantity + collQuantity, deckQuantity);
				dustBurst.Stop ();
				dustBurst.gameObject.SetActive (false);
				cardBurst.Stop ();
				cardBurst.gameObject.SetActive (false);
				DoHide ();
		}
	
		public void SellCard ()
		{
				// With more than one copy, salvage happens at once. The last copy goes through a
				// yes/no dialog that calls ConfirmedSellCard. A false return from
				// RemoveCardFromCollection is reported as the deck dropping below 30.
				if (deckQuantity + collQuantity > 1) {
						if (NewCatalogueViewer.Instance.RemoveCardFromCollection (cardName.text)) {

								Debug.Log ("SELL");
								GameEvents.CardForgeUsed (false);
								SessionMEvents.SalvageCard ();
								InventoryManager.Instance.AwardCurrency (CurrencyType.EnchantDust, InventoryManager.CurrencyAwardType.Earned, sellValue);
								NewCatalogueViewer.Instance.RefreshValues ();

								dustQuantity.text = InventoryManager.Instance.GetCurrencyCount (CurrencyType.EnchantDust).ToString ();
								cardBurst.gameObject.SetActive (true);
								dustBurst.gameObject.SetActive (true);
								cardBurst.Play ();
								dustBurst.Play ();

								//Increment DUST Event
								EventsManager.instance.IncrementEvent (DataKeys.EVENT_DUST_ID, sellValue);
                            
						} else {
								NewGenericDialog.instance.ShowOk ("Your Deck is too small!", "Salvaging this card would bring your deck Below 30!", "Ok");
						}
                    
				} else {
						NewGenericDialog.instance.ShowYesNo ("Careful!", "This is your last copy of this card, are you sure you want to salvage it?", "Salvage", "Cancel", ConfirmedSellCard);
		
				}
				// Also runs right after the dialog is shown, before any answer, so the panel
				// redraws with the counts unchanged.
				UpdateCountLabels (cardName.text);
				InspectCard (cardName.text);	

		}
	
		/// <summary>
		/// Same salvage steps as SellCard's direct branch, reached from the last-copy confirmation.
		/// </summary>
		public void ConfirmedSellCard ()
		{
				if (NewCatalogueViewer.Instance.RemoveCardFromCollection (cardName.text)) {			
						Debug.Log ("SELL");
						GameEvents.CardForgeUsed (false);
						SessionMEvents.SalvageCard ();
						InventoryManager.Instance.AwardCurrency (CurrencyType.EnchantDust, InventoryManager.CurrencyAwardType.Earned, sellValue);
						NewCatalogueViewer.Instance.RefreshValues ();
		
						dustQuantity.text = InventoryManager.Instance.GetCurrencyCount (CurrencyType.EnchantDust).ToString ();
						cardBurst.gameObject.SetActive (true);
						dustBurst.gameObject.SetActive (true);
						cardBurst.Play ();
						dustBurst.Play ();
				
						//Increment DUST Event
						EventsManager.instance.IncrementEvent (DataKeys.EVENT_DUST_ID, sellValue);
				} else {
						NewGenericDialog.instance.ShowOk ("Your Deck is too small!", "Salvaging this card would bring your deck Below 30!", "Ok");
				}
				
				UpdateCountLabels (cardName.text);
				InspectCard (cardName.text);	
    
		}
	
		/// <summary>
		/// Spends buyValue dust and adds one copy when the balance check passes. Either way,
		/// catalogue values, counts and the salvage button are refreshed afterwards.
		/// </summary>
		public void BuyCard ()
		{
				if (InventoryManager.Instance.GetCurrencyCount (CurrencyType.EnchantDust) >= -buyValue) {        
						Debug.Log ("BUY");
						GameEvents.CardForgeUsed (true);
						SessionMEvents.ForgeCard ();
						InventoryManager.Instance.SpendCurrency (cardName.text, CurrencyType.EnchantDust, buyValue);
						NewCatalogueViewer.Instance.AddCardToCollection (cardName.text);
						dustQuantity.text = InventoryManager.Instance.GetCurrencyCount (CurrencyType.EnchantDust).ToString ();
						cardBurst.gameObject.SetActive (true);
						dustBurst.gameObject.SetActive (true);
						cardBurst.Play ();
						dustBurst.Play ();
				} else {
						Debug.Log ("YOU CANNOT AFFORD");
				}
				NewCatalogueViewer.Instance.RefreshValues ();
				UpdateCountLabels (cardName.text);
				InspectCard (cardName.text);	
		}
}
