/*
 * Shows the card forge screen. It lists every catalogue card with its combined copies from the
 * main user deck and the main user collection, keeps the dust label and the edge arrows current,
 * and lets the player salvage every copy of a card beyond 3 for EnchantDust. Show or Refresh start
 * ShowPanel, which runs SetupPanel and then SetupDeck. SetupDeck refills cardNamesToCounts, which
 * ProcessExtraSalvage reads afterwards, so SetupDeck must run first. DeckEditor works on one
 * loaded deck, so the methods here load the deck they need right before reading or changing it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NewCatalogueViewer : NewPanelParent {
    public static NewCatalogueViewer Instance;

    public Transform deckInViewAnchor;
    public Transform deckScreenTweenControl;
    public CardAddControl deckAddControl;
    public UIGrid deckUIGrid;
    public UILabel deckCount;

    public Transform leftTransAnchor;
    public Transform rightTransAnchor;

    public Transform leftEdgeAnchor;
    public Transform rightEdgeAnchor;

    public GameObject[] arrows;

    private bool targetDeckHasCardLimit = false;
    private UIGrid viewingDeckGrid;
    /// <summary>
    /// SetupPanel sets this to the main user deck, and ProceedWithExtraSalvage reuses it to
    /// recompute counts.
    /// </summary>
    private string viewingDeckName = "default";
    
    private bool tweening = false;
    private bool ViewingCard = false;
    private Vector3 returnPos;
    private GameObject cardInView;
    public float deckTweenTime = 1.0f;

	/// <summary>
	/// Holds, per card name, the total copies across both decks as computed by the last SetupDeck
	/// call; ProcessExtraSalvage works only from this.
	/// </summary>
	private Dictionary<string,int> cardNamesToCounts = new Dictionary<string,int>();

	public GameObject salvageExtraParent;
	public UILabel salvageExtraAmtLabel;

    void Awake()
    {
        Instance = this;
        base.Awake();
    }

    void Update()
    {
        // While the panel is hidden, card visibility and arrows are not updated.
        if (!isShowing)
        {
            return;
        }
        deckAddControl.UpdateCardVisibility(leftTransAnchor, rightTransAnchor);
        UpdateArrows();
    }

    /// <summary>
    /// arrows[0] is the left arrow and arrows[1] the right, so the array needs at least two
    /// entries; each is shown only while deckAddControl's check against the matching edge anchor
    /// returns true.
    /// </summary>
    void UpdateArrows()
    {
        if (deckAddControl.LeftArrowVisibility(leftEdgeAnchor))
        {
            arrows[0].SetActive(true);
        }
        else
        {
            arrows[0].SetActive(false);
        }
        if(deckAddControl.RightArrowVisibility(rightEdgeAnchor))
        {
            arrows[1].SetActive(true);
        }
        else
        {
            arrows[1].SetActive(false);
        }
    }

    // Use this for initialization
    void Start()
    {
    }


    public void RefreshValues()
    {
        // The deckCount label shows the EnchantDust balance, not a card count.
        deckCount.text = InventoryManager.Instance.GetCurrencyCount(CurrencyType.EnchantDust).ToString();
    }

    public void SetupPanel()
    {
        viewingDeckName = GameConstants.MainUserDeckName;
        viewingDeckGrid = deckUIGrid;
        SetupDeck(viewingDeckName, deckAddControl);
        deckCount.text = InventoryManager.Instance.GetCurrencyCount(CurrencyType.EnchantDust).ToString();
        deckScreenTweenControl.position = deckInViewAnchor.position;

        // Runs after SetupDeck so the grid already holds the new cards when edge colliders are
        // assigned.
        UpdateChildColliders();
    }

    public void Show()
    {
        // Registers OnCloseClicked as the handler for the back button.
        BackButtonManager.Instance.OnBackButtonPressed(OnCloseClicked);

		GameEvents.ScreenVisited("Card Forge");

        StartCoroutine(ShowPanel());
    }

    public void Refresh()
    {
        StartCoroutine(ShowPanel());
    }

    IEnumerator ShowPanel()
    {
        Show(false);
        SetupPanel();
        // Waits before Reposition so the cards added by SetupPanel are in the grid; the loading
        // panel stays up for the full second.
        yield return new WaitForSeconds(.5f);

        deckUIGrid.Reposition();
        yield return new WaitForSeconds(.5f); //this wait is needed to init the UIGrid properly

        NewLoadPanel.instance.Hide();

        EventPanel.ShowEventIfAvailable(DataKeys.EVENT_DUST_ID);
    }

    public int GetTotalCardCount()
    {
        // Passing null skips all UI work, so this only counts: the sum over every catalogue card
        // of its copies in the main deck plus the collection.
        return SetupDeck(GameConstants.MainUserDeckName, null);
    }

    public int SetupDeck(string deckName, CardAddControl deckContainer)
    {
        if(deckContainer != null)
        {
            deckContainer.ClearCards();
        }

        // Loads deckName first and the other of the two decks second, so playerDeck holds
        // deckName's cards even when deckName is the collection.
        DeckEditor.LoadDeck(deckName);
        RawDeck playerDeck = DeckEditor.GetLoadedDeck();

        // lets load the main user collection deck and fill in the extra
        if(deckName.Equals(GameConstants.MainUserCollectionName))
        {
            // load the main user deck and figure out how many we need?
            DeckEditor.LoadDeck(GameConstants.MainUserDeckName);
        }
        else
        {
            // load the main user collection and figure out how many extra we have beyond 1?
            DeckEditor.LoadDeck(GameConstants.MainUserCollectionName);
        }

        RawDeck collectionDeck = DeckEditor.GetLoadedDeck();

        // cardNamesToCounts.Add below throws on a repeated key, so catalogue card names must be
        // unique.
        Card[] currentCards = CardUtil.GetCards();

		// reset computing
		cardNamesToCounts.Clear();

        int totalCountInDeck = 0;
        for (int i = 0; i < currentCards.Length; i++)  //each card in catalog
        {
            string cardName = currentCards[i].name;

			// count extra out too
			cardNamesToCounts.Add(cardName, 0);

            // countInDeck ends as the copies in both decks and countInOneDeck as those in
            // deckName's deck only; e.g. 2 there and 1 in the other deck gives AddCard(name, 3,
            // 2).
            int countInDeck = 0;
            int countInOneDeck = 0;
            bool foundPlayerCard = false;
            bool foundCollectionCard = false;
            // Each loop stops at the first entry with a matching name, so only one entry per deck
            // is counted for a card.
            for (int k = 0; k < playerDeck.cardsInDeck.Count && !foundPlayerCard; k++)
            {
                string cName = playerDeck.cardsInDeck[k].cardName;
                if (cName.Equals(cardName))
                {
                    countInDeck = playerDeck.cardsInDeck[k].countInDeck;
                    countInOneDeck = playerDeck.cardsInDeck[k].countInDeck;
                    foundPlayerCard = true;

					cardNamesToCounts[cardName] += playerDeck.cardsInDeck[k].countInDeck;
                }
            }

			for(int k = 0; k < collectionDeck.cardsInDeck.Count && !foundCollectionCard; k++)
			{
				string cName = collectionDeck.cardsInDeck[k].cardName;
				if(cName.Equals(cardName))
				{
				    countInDeck += collectionDeck.cardsInDeck[k].countInDeck;
					foundCollectionCard = true;

					cardNamesToCounts[cardName] += collectionDeck.cardsInDeck[k].countInDeck;
				}
			}

            totalCountInDeck += countInDeck;

            if(deckContainer != null)
            {
                deckContainer.AddCard(cardName, countInDeck, countInOneDeck);
            }
        }

        // show the extra salvage portion
        if(deckContainer != null)
        {
			// Updates the salvage button and its dust label from the counts just computed, without
			// removing any cards.
			ProcessExtraSalvage(false);

			deckContainer.UpdateCardPositions();
        }

        return totalCountInDeck;
    }

	/// <summary>
	/// Copies of a card beyond 3 in total are extra: 5 copies gives 2 extras, worth 2 times the
	/// card's dust sell value. With performSalvage false it only totals these for the label; with
	/// true it also removes the extras and awards the dust.
	/// </summary>
	public void ProcessExtraSalvage(bool performSalvage = false)
	{
		int totalExtraCards = 0;
		int dustValue = 0;
		foreach(KeyValuePair<string,int> kvp in cardNamesToCounts)
		{
			if(cardNamesToCounts[kvp.Key] > 3)
			{
				int extraCards = cardNamesToCounts[kvp.Key] - 3;
				int dust = CardUtil.GetDustSellValue(kvp.Key) * (cardNamesToCounts[kvp.Key] - 3);
				
				totalExtraCards += extraCards;
				dustValue += dust;

				// perform salvage now
				if(performSalvage)
				{
					// Extras are removed from the collection only; e.g. 2 in the deck and 3 in the
					// collection removes 2 from the collection, leaving 3 in all. Each card is
					// saved, reported and awarded on its own.
					DeckEditor.LoadDeck(GameConstants.MainUserCollectionName);
					DeckEditor.RemoveCardsFromDeck(kvp.Key, cardNamesToCounts[kvp.Key] - 3);
					DeckEditor.SaveDeckChanges();
					
					GameEvents.CardForgeUsed(false);
					SessionMEvents.SalvageCard();
					
					InventoryManager.Instance.AwardCurrency(CurrencyType.EnchantDust, InventoryManager.CurrencyAwardType.Earned, dust);

                    EventsManager.instance.IncrementEvent(DataKeys.EVENT_DUST_ID, dust);

                    EventPanel.CheckForPrizes(false, delegate() { });
				}
			}
		}

		// number here
		if(totalExtraCards <= 0)
		{
			// The salvage button is hidden when no card has more than 3 copies.
			salvageExtraParent.SetActive(false);
		}
		else
		{
			salvageExtraParent.SetActive(true);
		}

		salvageExtraAmtLabel.text = "+" + dustValue.ToString();

		// refresh
		if(performSalvage)
		{
			// Refresh reruns SetupDeck, so the counts and the label reflect the removed cards.
			Refresh();
		}
	}

	public void SalvageExtra()
	{
		NewGenericDialog.instance.ShowYesNo("Salvage Extras!", "Salvage all cards of which you have more than 3?", "Salvage", "Cancel", ProceedWithExtraSalvage);
	}

	void ProceedWithExtraSalvage()
	{
		// Recomputes counts first so cardNamesToCounts matches the saved decks at the moment the
		// dialog is confirmed.
		SetupDeck(viewingDeckName, null);
		ProcessExtraSalvage(true);
	}

    public void SelectCard(string cardName, GameObject cardObj)
    {
        CardEnchantPanel.Instance.InspectCard(cardName, true);
    }

    public int GetCardQuantityInDeck(string cardname)
    {
        DeckEditor.LoadDeck(GameConstants.MainUserDeckName);
        return DeckEditor.GetCountOfCardInCurrentDeck(cardname);
    }

    public int GetCardQuantityInCollection(string cardname)
    {
        DeckEditor.LoadDeck(GameConstants.MainUserCollectionName);
        return DeckEditor.GetCountOfCardInCurrentDeck(cardname);
    }

    public void AddCardToCollection(string name)
    {
        DeckEditor.LoadDeck(GameConstants.MainUserCollectionName);
        DeckEditor.AddCardToDeck(name, 1, false); // no auto save
        DeckEditor.SaveDeckChanges();
    }

    /// <summary>
    /// Tries the collection first, then the main deck only while it holds more than 30 cards; e.g.
    /// a 31-card deck drops to 30, while with a 30-card deck nothing is removed and false is
    /// returned.
    /// </summary>
    public bool RemoveCardFromCollection(string name)
    {
		// first try to pull from the collection deck
		// priority: collection -> max player deck size -> main user deck (to not leave less than 30 cards in the deck)
        DeckEditor.LoadDeck(GameConstants.MainUserCollectionName);
        if(DeckEditor.GetCountOfCardInCurrentDeck(name) > 0)
        {
            SessionMEvents.EditDeck();

            DeckEditor.RemoveCardsFromDeck(name, 1); // no auto save
            DeckEditor.SaveDeckChanges();

			// Once a collection copy is removed, the card is taken off the stored list of new
			// cards.
			isaNewCard(name);

            return true;
        }

        // second - check if can remove from player's deck
        DeckEditor.LoadDeck(GameConstants.MainUserDeckName);
        if(DeckEditor.GetCountOfCardInCurrentDeck(name) > 0 && DeckEditor.GetCurrentlyLoadedDeckSize() > 30)
        {
            SessionMEvents.EditDeck();

            DeckEditor.RemoveCardsFromDeck(name, 1); // no auto save
            DeckEditor.SaveDeckChanges();

            return true;
        }

        // none were able
        return false;
    }

    public void UpdateCardQuantity(string name, int num, int countInDeck)
    {
        deckAddControl.UpdateCard(name, num, countInDeck);
        deckAddControl.UpdateAvailability();
    }

    void UpdateChildColliders()
    {
        deckUIGrid.Reposition();
        SetupUIGridChildren( deckUIGrid.transform );
    }

    /// <summary>
    /// Finds the children with the lowest and highest local x and turns off both colliders on every
    /// other child; the leftmost then gets only its first flag on, the rightmost only its second,
    /// and a lone child gets both.
    /// </summary>
    void SetupUIGridChildren( Transform grid )
    {
        Transform leftMostTrans = null;
        Transform rightMostTrans = null;
        // With no children both stay null, the loop does not run and no collider is touched.
        if(grid.childCount != 0)
        {
            leftMostTrans = grid.GetChild(0);
            rightMostTrans = grid.GetChild(0);
        }
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            Transform childTrans = grid.transform.GetChild(i);
            if(childTrans.localPosition.x < leftMostTrans.localPosition.x)
            {
                CardEdgeColliderControl cec = leftMostTrans.gameObject.GetComponent<CardEdgeColliderControl>();
                cec.SetCollidersActive(false, false);

                // A child displaced as the extreme has its colliders turned off before it is
                // replaced.
                leftMostTrans = childTrans;
            }
            else if (childTrans.localPosition.x > rightMostTrans.localPosition.x)
            {
                CardEdgeColliderControl cec = rightMostTrans.gameObject.GetComponent<CardEdgeColliderControl>();
                cec.SetCollidersActive(false, false);

                rightMostTrans = childTrans;
            }
            else
            {
                CardEdgeColliderControl cec = childTrans.gameObject.GetComponent<CardEdgeColliderControl>();
                cec.SetCollidersActive(false, false);
            }

        }

        if(leftMostTrans != null && rightMostTrans != null)
        {
            if (leftMostTrans == rightMostTrans)
            {
                CardEdgeColliderControl cec = leftMostTrans.gameObject.GetComponent<CardEdgeColliderControl>();
                cec.SetCollidersActive(true, true);
            }
            else
            {
                CardEdgeColliderControl cec = leftMostTrans.gameObject.GetComponent<CardEdgeColliderControl>();
                cec.SetCollidersActive(true, false);

                CardEdgeColliderControl cec1 = rightMostTrans.gameObject.GetComponent<CardEdgeColliderControl>();
                cec1.SetCollidersActive(false, true);
            }
            

        }
    }

    void OnCloseClicked()
    {
        // Returns to the main menu and hides the dust event before hiding this panel.
        NewMainMenu.instance.Show(true);

        EventPanel.HideEvent(DataKeys.EVENT_DUST_ID);

        Hide();
    }

    public void AwardTest()
    {
        Card[] cards = null;
        cards = CardPackGenerator.Instance.GeneratePack(CardPackGenerator.PackType.AwardCard_1);
        CardPackGenerator.PackType packType = CardPackGenerator.PackType.AwardCard_1;

        // Adds each generated card once to the deck named collection, saves once after the loop,
        // then shows the reward panel with a quantity of 1 per card.
        DeckEditor.LoadDeck("collection");
        for(int i = 0; i < cards.Length; i++)
        {
            DeckEditor.AddCardToDeck(cards[i].name, 1, false);   
        }
        DeckEditor.SaveDeckChanges();

        int[] quantities = new int[cards.Length];
        for(int i = 0; i < quantities.Length; i++) {
            quantities[i] = 1;
        }

        NewPackRewardPanel.Instance.RewardPack("New Card", cards, quantities, packType, PurchaseMethod.Awarded, null);
    }

    IEnumerator TweenTransformToPos(Transform trans, Vector3 target, float time)
    {
        float tweenStartTime = Time.time;
        Vector3 startPos = trans.position;

        while(tweenStartTime + time > Time.time)
        {
            // T is the elapsed fraction of time: with time 1 and 0.25 s gone, T = 1 - 0.75/1 =
            // 0.25. The assignment after the loop snaps to target, and a time of 0 skips the loop
            // entirely.
            float T = 1.0f - ((tweenStartTime + time - Time.time) / time);
            trans.position = Vector3.Lerp(startPos, target, T);

            yield return null;
        }

        trans.position = target;
    }

	bool isaNewCard(string cardName)
	{
		bool newCard = false;
		// New cards are stored as one '|'-separated string. Every copy of cardName is removed and
		// the string is written back even if nothing changed; the result tells whether the name
		// was present.
		string newCardsString = KeychainPrefs.GetString(DataKeys.NEW_CARDS_KEY);
		List<string> newCardsList = new List<string>(newCardsString.Split(new char[] { '|' }));

		while(newCardsList.Contains(cardName))
		{
			newCard = true;
			newCardsList.Remove(cardName);
		}

		KeychainPrefs.SetString(DataKeys.NEW_CARDS_KEY, (string.Join("|", newCardsList.ToArray())));

        return newCard;
	}

    void DustClicked()
    {
        NewGenericDialog.instance.ShowYesNo("Buy More Dust", "Would you like to go to the store to buy more dust?", "OK", "NO", GoToStore);
    }

    void GoToStore()
    {
        StartCoroutine(OpenStore());
    }

    IEnumerator OpenStore()
    {
        NewLoadPanel.instance.Show();
        // WaitForSeconds runs on scaled time, so timeScale is reset to 1 to let the one-second
        // wait finish.
        Time.timeScale = 1;

        yield return new WaitForSeconds(1f);
        NewStoreScreenPanel.Instance.Show();
        EventPanel.HideEvent(DataKeys.EVENT_DUST_ID);
        Hide();
    }
}
