using System;
using UnityEngine;
using System.Collections;

public class NewDeckViewer : NewPanelParent
{
	private const string COLLECTION_DECKNAME = "collection";
	private const string MAIN_USER_DECKNAME = "default";
	
	public static NewDeckViewer Instance;
	public float tweenSpeed;
	//Tween anchors
	public Transform deckInViewAnchor;
	public Transform deckHiddenAnchor;
	public Transform labelDeckInViewAnchor;
	public Transform labelDeckHiddenAnchor;
	public Transform labelScreenTweenControl;
	
	//Reference to the deck container that is currently being viewed
	public GameObject deckContainer;
	//Reference to the collection container that is currently being viewed
	public GameObject collectionContainer;
	//Reference to the add controls for each deck
	public CardAddControl deckAddControl;
	public CardAddControl collectionAddControl;
	//Center on child UIGrids
	public UIGrid deckUIGrid;
	public UIGrid collectionUIGrid;
	//Scroll view panels
	public UIDraggablePanel deckDraggablePanel;
	public UIDraggablePanel collectionDraggablePanel;
	//Card count labels
	public UILabel deckCount;
	public UILabel collectionCount;
	//Screen position anchors for card centering
	public Transform leftTransAnchor, rightTransAnchor;
	//Screen position anchors for card clipping
	public Transform leftEdgeAnchor, rightEdgeAnchor;
	//Arrow markers that point to hidden cards
	public GameObject[] arrows;
	public GameObject deckSortButton;
	public GameObject collectionSortButton;

	//True if the collection pertains to target deck's card limit which is 3
	bool targetDeckHasCardLimit;
	//Container to add the target card to
	UIGrid targetDeckGrid;
	//Container to Remove the target card from
	UIGrid viewingDeckGrid;
	//Indicates if a deck view transaction is happening
	bool tweening;

	public GameObject newCardBadge;

	GameObject tmpSwipedObj;

	public float deckTweenTime = 1.0f;

	public Transform deckTweenControl;
	public Transform collectionTweenControl;
	public Transform anchorDeck;
	public Transform anchorVisible;
	public Transform anchorCollection;

	//Deck name that the player is adding cards to
	string targetDeckName = COLLECTION_DECKNAME;
	//Deck name that the player is browsing
	string viewingDeckName = MAIN_USER_DECKNAME;

	bool viewingDeck = true;

	void Awake()
	{
		Instance = this;
		base.Awake();
	}

	public void Show()
	{
		UpdateNewCardBadge();
		BackButtonManager.Instance.OnBackButtonPressed(OnCloseClicked);
		GameEvents.ScreenVisited("Deck Editor");
		StartCoroutine(ShowPanel());
	}

	IEnumerator ShowPanel()
	{
		Show(false);
		StartCoroutine(TweenTransformToPos(deckTweenControl, anchorVisible.position, 0.0f));
		StartCoroutine(TweenTransformToPos(collectionTweenControl, anchorCollection.position, 0.0f));
		StartCoroutine(TweenTransformToPos(labelScreenTweenControl, labelDeckInViewAnchor.position, 0.0f));
		viewingDeck = true;
		tweening = false;
		ToggleSortButtons(true);
		SetupPanel();
		yield return new WaitForSeconds(0.5f);
		deckUIGrid.Reposition();
		collectionUIGrid.Reposition();
		yield return new WaitForSeconds(0.5f);
		NewLoadPanel.instance.Hide();
	}

	public void SetupPanel()
	{
		targetDeckName = COLLECTION_DECKNAME;
		targetDeckGrid = collectionUIGrid;
		viewingDeckName = MAIN_USER_DECKNAME;
		viewingDeckGrid = deckUIGrid;
		targetDeckHasCardLimit = false;

		//Initialize card for one deck
		SetupDeck(viewingDeckName, deckAddControl);
		DeckEditor.LoadDeck(MAIN_USER_DECKNAME);
		deckCount.text = " " + DeckEditor.GetCurrentlyLoadedDeckSize();

		SetupDeck(targetDeckName, collectionAddControl);
		DeckEditor.LoadDeck(COLLECTION_DECKNAME);
		collectionCount.text = " " + DeckEditor.GetCurrentlyLoadedDeckSize();

		labelScreenTweenControl.position = labelDeckInViewAnchor.position;
		UpdateChildColliders();
	}

	void ToggleSortButtons(bool isDeckView)
	{
		deckSortButton.SetActive(isDeckView);
		collectionSortButton.SetActive(!isDeckView);
	}

	void Update()
	{
		if (!isShowing || tweening)
			return;

		deckAddControl.UpdateCardVisibility(leftTransAnchor, rightTransAnchor);
		collectionAddControl.UpdateCardVisibility(leftTransAnchor, rightTransAnchor);

		UpdateArrows();
	}

	void UpdateArrows()
	{
		CardAddControl currentControl = null;

		//Determine current visible card array
		if(viewingDeck)
			currentControl = deckAddControl;
		else
			currentControl = collectionAddControl;

		//Left arrow visibility
		if(currentControl.LeftArrowVisibility(leftEdgeAnchor))
			arrows[0].SetActive(true);
		else
			arrows[0].SetActive(false);

		//Right arrow visibility
		if(currentControl.RightArrowVisibility(rightEdgeAnchor))
			arrows[1].SetActive(true);
		else
			arrows[1].SetActive(false);
	}

	public void UpdateNewCardBadge()
	{
		if (newCardBadge != null)
		{
			newCardBadge.SetActive(GameConstants.HasNewCards());
		}
	}

	public void SetupDeck(string deckName, CardAddControl deckContainer)
	{
		//Make sure container has no cards
		deckContainer.ClearCards();

		//Retrieve deck
		DeckEditor.LoadDeck(deckName);
		RawDeck deck = DeckEditor.GetLoadedDeck();

		bool isCollection = deckName == COLLECTION_DECKNAME;

		DeckEditor.LoadDeck(MAIN_USER_DECKNAME);
		RawDeck data = DeckEditor.GetLoadedDeck();

		//Populate from all cards
		Card[] cards = CardUtil.GetCards();
		for (int i = 0; i < cards.Length; i++)
		{
			string currentCardName = cards[i].name;

			//temp variables to hold current count in deck and collection
			int countInDeck = 0;
			int countInCollection = 0;

			bool foundDeck = false;
			bool foundCollection = false;
			//Set count in deck
			for (int j = 0; j < deck.cardsInDeck.Count && !foundDeck; j++)
			{
				string name = deck.cardsInDeck[j].cardName;
				if (name.Equals(currentCardName))
				{
					countInDeck = deck.cardsInDeck[j].countInDeck;
					foundDeck = true;
				}
			}

			//Set count in collection
			for (int j = 0; j < data.cardsInDeck.Count && !foundCollection; j++)
			{
				string name = data.cardsInDeck[j].cardName;
				if (name.Equals(currentCardName))
				{
					countInCollection = data.cardsInDeck[j].countInDeck;
					foundCollection = true;
				}
			}


			//Populate container with cards in deck
			if (countInDeck > 0 && foundDeck)
			{
				deckContainer.AddCard(currentCardName, countInDeck, countInCollection, isCollection);
			}
		}

		deckContainer.UpdateCardPositions();
	}

	public void SwitchCardContainer(string cardName, GameObject cardObj)
	{
		//Check limits
		if (targetDeckHasCardLimit)
		{
			DeckEditor.LoadDeck(targetDeckName);
			if (DeckEditor.GetCountOfCardInCurrentDeck(cardName) >= 3)
			{
				//Can't add the card
				NewGenericDialog.instance.ShowOk("Limit Reached!", "Your deck already contains 3 copies of this card.", "Okay", null);
				return;
			}
		}
		else
		{
			DeckEditor.LoadDeck(viewingDeckName);
			if (DeckEditor.GetCurrentlyLoadedDeckSize() <= 30)
			{
				//Can't let the player get a deck smaller than 30
				NewGenericDialog.instance.ShowOk("Deck Size", "Your Deck must contain at least " + 30 + " Cards.", "Okay", null);
				return;
			}
		}
		SessionMEvents.EditDeck();
		//Add card to final deck
		DeckEditor.LoadDeck(targetDeckName);
		DeckEditor.AddCardToDeck(cardName, 1, targetDeckHasCardLimit);
		DeckEditor.SaveDeckChanges();

		if (targetDeckName == COLLECTION_DECKNAME)
			collectionCount.text = " " + DeckEditor.GetCurrentlyLoadedDeckSize();
		else
			deckCount.text = " " + DeckEditor.GetCurrentlyLoadedDeckSize();

		//Remove from original deck
		DeckEditor.LoadDeck(viewingDeckName);
		DeckEditor.RemoveCardsFromDeck(cardName, 1);
		DeckEditor.SaveDeckChanges();

		if (viewingDeckName == COLLECTION_DECKNAME)
			collectionCount.text = " " + DeckEditor.GetCurrentlyLoadedDeckSize();
		else
			deckCount.text = " " + DeckEditor.GetCurrentlyLoadedDeckSize();

		UpdateDecks(cardName, cardObj);

	}

	void UpdateDecks(string cardname, GameObject cardObj)
	{
		DeckEditor.LoadDeck(MAIN_USER_DECKNAME);
		int deckCount = DeckEditor.GetCountOfCardInCurrentDeck(cardname);
		DeckEditor.LoadDeck(COLLECTION_DECKNAME);
		int collectionCount = DeckEditor.GetCountOfCardInCurrentDeck(cardname);
		DeckEditor.LoadDeck(targetDeckName);
		int targetCount = DeckEditor.GetCountOfCardInCurrentDeck(cardname);
		DeckEditor.LoadDeck(viewingDeckName);
		int viewCount = DeckEditor.GetCountOfCardInCurrentDeck(cardname);

		//Update both containers
		deckAddControl.UpdateCard(cardname, deckCount, deckCount, false);
		collectionAddControl.UpdateCard(cardname, collectionCount, deckCount, true);

		Debug.Log("deck count = " + deckCount + " CollectionCount = " + collectionCount);

		//If we added a new card
		if(targetCount == 1)
		{
			Debug.Log("ADDING NEW CARD");
			if(targetDeckName == MAIN_USER_DECKNAME)
				deckAddControl.AddCard(cardname,deckCount,deckCount,false);
			else
				collectionAddControl.AddCard(cardname,collectionCount,deckCount,true);

			//Must run to reset edges after the card has been added
			UpdateChildColliders();
		}

		//If were removing the last card from the deck
		//that means we've emptied it out and should remove from the view
		if(deckCount == 0)
		{
			Debug.Log("LAST CARD REMOVED FROM DECK");
			StartCoroutine(RemoveLastCard(cardname,cardObj.transform));
		}
		if(collectionCount == 0)
		{
			Debug.Log("LAST CARD REMOVED FROM COLLECTION");
			StartCoroutine(RemoveLastCard(cardname,cardObj.transform));
		}

		if(viewCount!=0)
		{
			Debug.Log("SPAWN CARD STUFF");
			StartCoroutine(TransferDeckParent(cardname,cardObj));
		}

		deckAddControl.UpdateCardPositions();
		collectionAddControl.UpdateCardPositions();
	}

	IEnumerator TransferDeckParent(string cardName, GameObject targetObj)
	{
		Debug.LogError("TransferDeckParent - "+cardName);

		//Setup temp object movement
		UIButtonMessage baseMsg = targetObj.GetComponent<UIButtonMessage>();

		GameObject tempCard = (GameObject) Instantiate(targetObj, targetObj.transform.position, targetObj.transform.localRotation);
		Transform target = tempCard.transform;
		target.parent = transform;
		target.localScale = targetObj.transform.localScale;
		target.position = targetObj.transform.position+new Vector3(0,0,-1);
		target.GetComponent<SimpleCardView>().quantity.SetActive(false);
		UIDragPanelContents contents = target.gameObject.GetComponent<UIDragPanelContents>();
		UIButtonMessage[] msg = target.gameObject.GetComponents<UIButtonMessage>();
		foreach(UIButtonMessage mg in msg)
			mg.enabled = false;

		//Tween target object
		StartCoroutine(TweenTransformToPos(target,
		                                   viewingDeckName == MAIN_USER_DECKNAME ? target.position - Vector3.up * 2.15f : target.position + Vector3.up * 2.15f,
		                                   1.0f));

		baseMsg.enabled = false;

		yield return new WaitForSeconds(0.5f);

		//Reset tween card
		target.parent = transform;
		contents.draggablePanel = null;
		baseMsg.enabled = true;

		yield return new WaitForSeconds(0.51f);
		//Kill tween card
		Debug.LogError("Destroying "+cardName);
		Destroy(target.gameObject);
		UpdateChildColliders();
	}

	IEnumerator RemoveLastCard(string cardName, Transform target)
	{
		Debug.LogError("RemoveLastCard - "+cardName);
		UIGrid removedFromGrid = viewingDeckGrid;

		UIDragPanelContents contents = target.gameObject.GetComponent<UIDragPanelContents>();
		target.GetComponent<SimpleCardView>().quantity.SetActive(false);
		UIButtonMessage[] msg = target.gameObject.GetComponents<UIButtonMessage>();
		foreach(UIButtonMessage mg in msg)
			mg.enabled = false;

		CardAddControl addControl = null;
		UIDraggablePanel panel = null;

		GameEvents.DeckEditorUsed(viewingDeckName == COLLECTION_DECKNAME);


		if(viewingDeckName == COLLECTION_DECKNAME)
		{
			panel = deckDraggablePanel;
			addControl = deckAddControl;
		}
		else
		{
			panel = collectionDraggablePanel;
			addControl = collectionAddControl;
		}

		//Tween target object
		StartCoroutine(TweenTransformToPos(target,
		                                   viewingDeckName == MAIN_USER_DECKNAME ? target.position - Vector3.up * 2.15f : target.position + Vector3.up * 2.15f,
		                                   1.0f));

		yield return new WaitForSeconds(0.5f);

		//Reset tween card
		target.parent = transform;
		contents.draggablePanel = null;

		yield return new WaitForSeconds(0.5f);
		//Kill tween card
		Debug.LogError("Reposition "+cardName);

		Destroy(target.gameObject);
		removedFromGrid.Reposition();
		UpdateChildColliders();
	}

	void KillTmpObj()
	{
		Destroy(tmpSwipedObj);
		tmpSwipedObj = null;
	}

	//Updates the colliders on the edge to limit the drag pane swipe
	public void UpdateChildColliders()
	{
		deckAddControl.UpdateCardPositions();
		SetupUIGridChildren(deckUIGrid.transform);

		collectionAddControl.UpdateCardPositions();
		SetupUIGridChildren(collectionUIGrid.transform);
	}

	void SetupUIGridChildren(Transform grid)
	{
		Transform farLeftCard = null;
		Transform farRightCard = null;

		if(grid.childCount != 0)
		{
			farLeftCard = grid.GetChild(0);
			farRightCard = grid.GetChild(0);
		}

		//Iterate through colliders to find far left and right cards
		for(int i = 0; i < grid.transform.childCount; i++)
		{
			Transform child = grid.transform.GetChild(i);

			//Check if child is farthest left card
			if(child.localPosition.x < farLeftCard.localPosition.x)
			{
				//set old farLeftCard to false
				CardEdgeColliderControl colls = farLeftCard.gameObject.GetComponent<CardEdgeColliderControl>();
				colls.SetCollidersActive(false,false);
				farLeftCard = child;
			}
			//Check if child is farthest right card
			else if(child.localPosition.x > farRightCard.localPosition.x)
			{
				//set old farRightCard to false
				CardEdgeColliderControl colls = farRightCard.gameObject.GetComponent<CardEdgeColliderControl>();
				colls.SetCollidersActive(false,false);

				farRightCard = child;
			}
			else
			{
				CardEdgeColliderControl colls = child.gameObject.GetComponent<CardEdgeColliderControl>();
				colls.SetCollidersActive(false,false);
			}
		}

		//Enable the edge colliders
		if(farLeftCard != null && farRightCard!=null)
		{
			if(farLeftCard == farRightCard)
			{
				CardEdgeColliderControl colls = farLeftCard.gameObject.GetComponent<CardEdgeColliderControl>();
				colls.SetCollidersActive(true,true);
			}
			else
			{
				CardEdgeColliderControl colls = farLeftCard.gameObject.GetComponent<CardEdgeColliderControl>();
				colls.SetCollidersActive(true,false);

				CardEdgeColliderControl colls2 = farRightCard.gameObject.GetComponent<CardEdgeColliderControl>();
				colls2.SetCollidersActive(false,true);
			}
		}

	}

	void OnCloseClicked()
	{
		NewMainMenu.instance.Show(false);
		Hide();
	}

	void SwitchViewCollection()
	{
		NewMainMenu.instance.UnsetHasNewCard();
		UpdateNewCardBadge();
		BackButtonManager.Instance.OnBackButtonPressed(SwitchViewDeck);
		viewingDeck = false;
		targetDeckHasCardLimit = true;
		targetDeckName = MAIN_USER_DECKNAME;
		targetDeckGrid = deckUIGrid;
		viewingDeckName = COLLECTION_DECKNAME;
		viewingDeckGrid = collectionUIGrid;
		ToggleSortButtons(false);
		StartCoroutine(DisableArrows());
		StartCoroutine(TweenTransformToPos(deckTweenControl,anchorDeck.position, deckTweenTime));
		StartCoroutine(TweenTransformToPos(collectionTweenControl,anchorVisible.position, deckTweenTime));
		StartCoroutine(TweenTransformToPos(labelScreenTweenControl,labelDeckHiddenAnchor.position, deckTweenTime));
	}

	void SwitchViewDeck()
	{
		BackButtonManager.Instance.OnBackButtonPressed(OnCloseClicked);
		viewingDeck = true;
		targetDeckHasCardLimit = false;
		targetDeckName = COLLECTION_DECKNAME;
		targetDeckGrid = collectionUIGrid;
		viewingDeckName = MAIN_USER_DECKNAME;
		viewingDeckGrid = deckUIGrid;
		ToggleSortButtons(true);
		StartCoroutine(DisableArrows());
		StartCoroutine(TweenTransformToPos(deckTweenControl,anchorVisible.position,deckTweenTime));
		StartCoroutine(TweenTransformToPos(collectionTweenControl,anchorCollection.position, deckTweenTime));
		StartCoroutine(TweenTransformToPos(labelScreenTweenControl,labelDeckInViewAnchor.position, deckTweenTime));
	}

	//Slides a transform towards another position over the given time
	IEnumerator TweenTransformToPos(Transform trans, Vector3 target, float time, System.Action onComplete = null)
	{
		float tweenStartTime = Time.time;
		Vector3 startPos = trans.position;
		while (tweenStartTime + time > Time.time)
		{
			float T = 1 - (((tweenStartTime + time) - Time.time) / time);
			trans.position = Vector3.Lerp(startPos, target, T);
			yield return null;
		}
		trans.position = target;
		if (onComplete != null)
			onComplete();
	}

	IEnumerator DisableArrows()
	{
		tweening = true;
		arrows[0].SetActive(false);
		arrows[1].SetActive(false);
		yield return new WaitForSeconds(deckTweenTime);
		tweening = false;
	}
}
