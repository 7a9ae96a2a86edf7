/*
 * Runs the store screen. It builds the buttons for the main, card or crystal list, fills in real
 * prices from the billing helper, and sends each button click either to a billing purchase or to a
 * virtual-currency purchase, each behind a confirmation dialog. Start must run first: it hooks up
 * the billing callbacks and builds the product-id map that InAppPurchaseSuccess looks items up in.
 * The rootScreen flag decides whether the back button closes the panel or fades back to the main
 * list. AwardPurchase grants rewards for virtual purchases, completed billing purchases and rebuys
 * alike.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NewStoreScreenPanel : NewPanelParent {
	
	/// <summary>
	/// Set in Awake; store buttons reach the panel through it, as ButtonHit does.
	/// </summary>
	public static NewStoreScreenPanel Instance;

	public GameObject storeButtonPrefab;

	[HideInInspector]
	public Dictionary<string, SimpleStoreItem> prodIdToStoreItem = new Dictionary<string, SimpleStoreItem>();
	[HideInInspector]
	public Dictionary<string, string> prodIdToPriceString;

	public Transform[] storeItemAnchors;
	
	public UILabel currencyLabelCoins;
	public UILabel currencyLabelGems;
	
	public Transform leftEdgeAnchor;
	public Transform rightEdgeAnchor;
	/// <summary>
	/// arrows[0] is the left scroll hint and arrows[1] the right one, both toggled each frame by
	/// UpdateArrows.
	/// </summary>
	public GameObject[] arrows;
	
	public GameObject waitingPopup;
	
	/// <summary>
	/// Copy of buttonAddControl.storeButtons taken by SetupButtons; null before the first
	/// SetupButtons call.
	/// </summary>
	private SimpleStoreItemButton[] storeItemButtons;
	
	/// <summary>
	/// Item waiting for the player's confirmation. It is set by HandleInAppPurchase or
	/// HandleVirtualPurchase, read by the confirm callbacks, and cleared on success, cancel or
	/// failure.
	/// </summary>
	private SimpleStoreItem currentStoreItem;
	
	/// <summary>
	/// True while the main list is shown; OnCloseClicked uses it to choose between closing the
	/// panel and returning to the main list.
	/// </summary>
	private bool rootScreen = true;
	
	public SimpleStoreItem bundleItem;
	
	public SimpleStoreItem[] masterStoreItems;
	
	[HideInInspector]
	public SimpleStoreItem[] currentStoreItems;
	
	public SimpleStoreItem[] storeItemsMain;
	public SimpleStoreItem[] storeItemsCards;
	public SimpleStoreItem[] storeItemsGems;
	
	public StoreItemAddControl buttonAddControl;
	
	public GameObject buttonContainer;
	public UIGrid buttonUIGrid;
	public UIDraggablePanel buttonDraggablePanel;
	
	public GameObject restoreButton;
	
	/// <summary>
	/// Set by a failed price fetch; while true, UpdatePriceLabels blanks every price instead of
	/// filling it.
	/// </summary>
	bool priceLoadFailed = false;
	
	void Awake()
	{
		Instance = this;
		restoreButton.SetActive(false);
	}
	
	public void RestorePurchases()
	{
		// If billing is not ready, only an OK dialog is shown. Otherwise a dialog with no buttons
		// stays up until TransactionsRestored hides it.
		if (UnibillHelper.instance == null || UnibillHelper.instance.billingInitialized == false)
		{
			NewGenericDialog.instance.ShowOk("Store Unavailable", "Cannot contact store at this time, please try again later.", "OK", null, false);
		}else
		{
			NewGenericDialog.instance.ShowNoButtons("Restoring Purchases", "Please wait while we restore your purchases");
			UnibillHelper.instance.RestorePurchases();
		}
	}
	
	void TransactionsRestored(bool success)
	{
		Debug.Log("UnibillHelper - transactions restored, success = " + success);
		NewGenericDialog.instance.Hide();
	}
	
	void Start()
	{
		// These assignments replace any earlier success or fail handler, while the restore handler
		// is added with += alongside others.
		UnibillHelper.instance.OnPurchaseSuccess = new UnibillHelper.OnPurchaseSuccessDel(InAppPurchaseSuccess);
		UnibillHelper.instance.OnPurchaseFail = new UnibillHelper.OnPurchaseFailedDel(InAppPurchaseFailed);
		UnibillHelper.instance.OnTransactionsRestored += TransactionsRestored;
		
		foreach(SimpleStoreItem ssi in masterStoreItems)
		{
			prodIdToStoreItem[ssi.googlePlayId] = ssi;
		}
		CheckForBundle();
	}
	
	void CheckForBundle()
	{
		// The bundle is offered only while it is unpurchased and the "CW_Bundle_Date" key exists.
		if (!KeychainPrefs.HasKey(DataKeys.BUNDLE_PURCHASED))
		{
			if (KeychainPrefs.HasKey("CW_Bundle_Date"))
			{
				AddBundle();
			}
		}	
	}
	
	public void AddBundle()
	{
		// Copies storeItemsMain into an array one slot longer with the bundle in the last slot;
		// DeleteBundle relies on that position. Calling this twice appends the bundle twice.
		SimpleStoreItem[] temp = new SimpleStoreItem[storeItemsMain.Length + 1];
		for (int i=0; i<storeItemsMain.Length; i++)
		{
			temp[i] = storeItemsMain[i];
		}
		temp[storeItemsMain.Length] = bundleItem;
		
		storeItemsMain = temp;
	}
	
	public void RemoveBundle()
	{
		// While the panel is visible, the buttons are rebuilt through ShowPanel behind the loading
		// panel; otherwise the last main entry is dropped right away.
		if (isShowing)
		{
			NewLoadPanel.instance.Show();
			StartCoroutine(ShowPanel(true));
		}
		else
		{
			DeleteBundle();
		}
	}
	
	void Update()
	{
		UpdateArrows();
	}
	private void UpdateArrows()
	{
		if (!isShowing) { return; }
		
		if (buttonAddControl.LeftArrowVisibility(leftEdgeAnchor))
		{
			arrows[0].SetActive(true);
		}
		else
		{
			arrows[0].SetActive(false);
		}
		
		if (buttonAddControl.RightArrowVisibility(rightEdgeAnchor))
		{
			arrows[1].SetActive(true);
		}
		else
		{
			arrows[1].SetActive(false);
		}
	}
	
	public void Show()
	{
		// Registers OnCloseClicked so the device back button returns to the main list or closes
		// the store.
		BackButtonManager.Instance.OnBackButtonPressed( OnCloseClicked );
		GameEvents.ScreenVisited("Store");
		
		StartCoroutine(ShowPanel());
	}
	
	public void Hide()
	{
		base.Hide();
	}
	
	IEnumerator ShowPanel(bool removeButton = false)
	{
		// Builds the main buttons and repositions the grid 0.1 s later. After another 0.5 s it
		// sets the edge colliders, hides the loading panel and marks the screen as root.
		Show(false);
		//init only root buttons
		SetupButtons(storeItemsMain);
		
		yield return new WaitForSeconds(0.1f);
		
		buttonUIGrid.Reposition();
		
		yield return new WaitForSeconds(0.5f);
		
		UpdateChildColliders();
		NewLoadPanel.instance.Hide();
		
		SetupStoreMainScreen();
		
	}
	
	void DeleteBundle()
	{
		// Drops the last element whatever it is, which matches the slot where AddBundle put the
		// bundle.
		SimpleStoreItem[] temp = new SimpleStoreItem[storeItemsMain.Length - 1];
		for (int i=0; i<storeItemsMain.Length - 1; i++)
		{
			temp[i] = storeItemsMain[i];
		}
		storeItemsMain = temp;
	}
	
	IEnumerator SwitchPanel(SimpleStoreItem[] items)
	{
		SetupButtons(items);
		
		yield return new WaitForSeconds(0.1f);
		
		buttonUIGrid.Reposition();
		
		yield return new WaitForSeconds(0.5f);
		
		UpdateChildColliders();
	}
	
	public void SetupButtons(SimpleStoreItem[] storeItems)
	{

		// Rebuild order: clear, add, copy, position, prices, then the bought labels. The bought
		// checks run after the prices so that "BOUGHT!" replaces any price text.
		buttonAddControl.ClearButtons();
		foreach(SimpleStoreItem ssi in storeItems)
		{
			buttonAddControl.AddButton(ssi);
		}

		storeItemButtons = new SimpleStoreItemButton[buttonAddControl.storeButtons.Count];
		for (int i=0; i<storeItemButtons.Length; i++)
		{
			storeItemButtons[i] = buttonAddControl.storeButtons[i];
		}
		currentStoreItems = storeItems;
		buttonAddControl.UpdateButtonPositions();
		UpdatePriceLabels();
		UpdateNoAdsBought();
		UpdateBundleBought();
	}
	
	public void UpdateChildColliders()
	{
		buttonAddControl.UpdateButtonPositions();
		SetupUIGridChildren(buttonUIGrid.transform);
	}
	
	void SetupUIGridChildren(Transform grid)
	{
		Transform left = null;
		Transform right = null;
		// With no children, both stay null, the loop does nothing and no collider is changed.
		if (grid.childCount != 0)
		{
			left = grid.GetChild(0);
			right = grid.GetChild(0);
		}
		
		for (int i=0; i<grid.transform.childCount; i++)
		{
			Transform current = grid.transform.GetChild(i);
			// Finds the leftmost and rightmost buttons by local x. For children at x = -200, 0 and
			// 200, left is the one at -200 and right the one at 200; because the tests are strict,
			// ties keep the earlier child.
			if (current.localPosition.x < left.localPosition.x)
			{
				left = current;
			}
			if (current.localPosition.x > right.localPosition.x)
			{
				right = current;
			}
		}
		
		if (left != null && right != null)
		{
			// A lone button gets both edge colliders; otherwise the leftmost gets only its left
			// one and the rightmost only its right one.
			if (left == right)
			{
				CardEdgeColliderControl single = left.gameObject.GetComponent<CardEdgeColliderControl>();
				single.SetCollidersActive(true, true);
			}
			else
			{
				CardEdgeColliderControl leftCtrl = left.gameObject.GetComponent<CardEdgeColliderControl>();
				leftCtrl.SetCollidersActive(true, false);
			
				CardEdgeColliderControl rightCtrl = right.gameObject.GetComponent<CardEdgeColliderControl>();
				rightCtrl.SetCollidersActive(false, true);
			}
		}
	}

	public void UpdateUnibillPrices(Dictionary<string, string> unibillProdIdToPriceString, bool success = true)
	{
		Debug.Log("Unibill prices attempt to update with success "+success);
		
		// On failure the stored prices are left as they are, and the labels are blanked through
		// the failed flag.
		if (!success)
		{
			priceLoadFailed = true;
			UpdatePriceLabels();
			return;
		}
		
		priceLoadFailed = false;
		// On success the map is rebuilt from the billing results, but the labels are not refreshed
		// here; they take the new prices the next time SetupButtons runs.
		if (prodIdToPriceString == null)
		{
			prodIdToPriceString = new Dictionary<string, string>();
		}else
		{
			prodIdToPriceString.Clear();
		}
		
		foreach(string id in unibillProdIdToPriceString.Keys)
		{
			Debug.Log("Adding price for unibill item with id: "+id+" and the price is: "+unibillProdIdToPriceString[id]);
			prodIdToPriceString.Add(id, unibillProdIdToPriceString[id]);
		}
	}
	
	void UpdatePriceLabels()
	{
		// The failure branch also clears needsSetup, so HandleInAppPurchase will go on to the
		// confirmation dialog instead of the store-error dialog.
		if (priceLoadFailed && storeItemButtons != null)
		{
			//also remove any placeholder prices in place of gems amounts
			for (int i=0; i<storeItemButtons.Length; i++)
			{
				storeItemButtons[i].itemPrice.text = string.Empty;
				storeItemButtons[i].buttonItem.needsSetup = false;
			}
			
			return;
		}
		
		if (prodIdToPriceString == null)
		{
			Debug.Log ("Prices not loaded yet");
			return;
		}
		
		if (storeItemButtons == null || storeItemButtons.Length == 0)
		{
			Debug.Log ("Store buttons not loaded yet");
			return;
		}
		
		for (int i=0; i<storeItemButtons.Length; i++)
		{
			// A button without a loaded price keeps the "$" text set by SetupStoreButton, and its
			// needsSetup flag is left unchanged.
			if (!prodIdToPriceString.ContainsKey(storeItemButtons[i].buttonItem.googlePlayId))
			{
				Debug.Log("NewStoreScreenPanel - Price not loaded for product with google id "+storeItemButtons[i].buttonItem.googlePlayId);
				continue;
			}
			
			storeItemButtons[i].itemPrice.text = string.Empty + prodIdToPriceString[storeItemButtons[i].buttonItem.googlePlayId];
			storeItemButtons[i].buttonItem.needsSetup = false;
		}
		
		// Runs again because filling the prices would otherwise overwrite the "BOUGHT!" text on
		// the no-ads button.
		UpdateNoAdsBought();
	}
	
	void SetupStoreMainScreen()
	{
		// Each Setup*Screen method only sets rootScreen and refreshes the coin and gem counters.
		rootScreen = true;
		for (int i=0; i<buttonAddControl.storeButtons.Count; i++)
		{
		}
		UpdateCurrencyLabels();
	}
	
	void SetupStoreGemScreen()
	{
		rootScreen = false;
		for (int i=0; i<storeItemsGems.Length; i++)
		{
		}
		UpdateCurrencyLabels();
	}
	
	void SetupStoreCardScreen()
	{
		rootScreen = false;
		for (int i=0; i<storeItemsCards.Length; i++)
		{
		}
		UpdateCurrencyLabels();
	}
	
	void UpdateCurrencyLabels()
	{
		currencyLabelCoins.text = InventoryManager.Instance.GetCurrencyCount(CurrencyType.Coins).ToString();
		currencyLabelGems.text = InventoryManager.Instance.GetCurrencyCount(CurrencyType.Gems).ToString();
	}
	
	/// <summary>
	/// Runs the fade, then rebuilds the buttons for the card list, and only after that marks the
	/// screen as non-root.
	/// </summary>
	IEnumerator CardsFadeTransition()
	{
		yield return StartCoroutine(OnlyPlayFadeTo());
		
		yield return StartCoroutine(SwitchPanel(storeItemsCards));
		
		SetupStoreCardScreen();
	}
	
	IEnumerator GemsFadeTransition()
	{
		yield return StartCoroutine(OnlyPlayFadeTo());
		
		yield return StartCoroutine(SwitchPanel(storeItemsGems));
		
		SetupStoreGemScreen();
	}
	
	IEnumerator RootFadeTransition()
	{
		yield return StartCoroutine(OnlyPlayFadeTo());
		
		yield return StartCoroutine(SwitchPanel(storeItemsMain));
		
		SetupStoreMainScreen();
	}
		
		
	private void OnCloseClicked()
	{
		if (rootScreen)
		{
			Hide();
			NewMainMenu.instance.Show(false);
		}else
		{
			StartCoroutine(RootFadeTransition());
		}
	}
	
	public void StoreButtonClicked(SimpleStoreItem item)
	{
		// The order of the checks matters. Cards and Crystals are category buttons that open a
		// sub-list. Already-owned no-ads and an unavailable bundle only show a dialog. Real-money
		// items need a network connection, and everything else is a virtual purchase.
		if (item != null)
		{
			if (item.awardType == StoreItemAwardType.Cards)
			{
				StartCoroutine(CardsFadeTransition());
			}else if (item.awardType == StoreItemAwardType.Crystals)
			{
				StartCoroutine(GemsFadeTransition());
			}else if (item.awardType == StoreItemAwardType.No_Ads && PlayerPrefs.GetInt(DataKeys.NOADS_PURCHASED, 0) == 1)
			{
				NewGenericDialog.instance.ShowOk("Already Purchased", "You already purchased no ads!", "Ok");
			}else if (item.awardType == StoreItemAwardType.Bundle && !BundleTracker.instance.BundleAvailable())
			{
				NewGenericDialog.instance.ShowOk("Already Purchased", "You already purchased the starter bundle!", "Ok");
			}else if (item.costType == CurrencyType.RealMoney)
			{
				if (!NewMainMenu.instance.IsNetworkAvail())
				{
					NewGenericDialog.instance.ShowOk("Not Connected To Internet", "You need to be connected to the internet to make a purchase!", "Ok");
					return;
				}
				HandleInAppPurchase(item);
			}else
			{
				HandleVirtualPurchase(item);
			}
		}
	}
	
	public void RebuyItem(SimpleStoreItem item)
	{
		// Grants the item again and marks the pack reward as Rebought. A coin or gem cost is
		// charged again as well.
		AwardPurchase(item, true);
	}

	private void AwardPurchase(SimpleStoreItem item, bool rebuy = false)
	{
		if (item != null)
		{
			// When the balance covers the cost, the cost truncated to an int is spent; otherwise
			// the whole balance is spent. For example, a cost of 50 with a balance of 30 spends
			// 30. SpendCurrency is always passed the negated amount.
			if (item.costAmnt > 0)
			{
				if (item.costType == CurrencyType.Coins || item.costType == CurrencyType.Gems)
				{
					if (InventoryManager.Instance.GetCurrencyCount(item.costType) >= item.costAmnt)
					{
						InventoryManager.Instance.SpendCurrency(item.itemTitle, item.costType, -(int)item.costAmnt);
					}else
					{
						InventoryManager.Instance.SpendCurrency(item.itemTitle, item.costType, -InventoryManager.Instance.GetCurrencyCount(item.costType));
					}
				}
			}
			
			if (item.awardAmnt > 0)
			{
				// Only coins, gems and enchant dust are granted here. The dialog title is the enum
				// name or its shown name, so Coins gives "Coins!" and Gems gives "CRYSTALS!".
				if (item.awardCurrencyType == CurrencyType.Coins || item.awardCurrencyType == CurrencyType.Gems || item.awardCurrencyType == CurrencyType.EnchantDust)
				{
					InventoryManager.Instance.AwardCurrency(item.awardCurrencyType, InventoryManager.CurrencyAwardType.Purchased, item.awardAmnt);
					string dialog_title="";
					string subject_currency = item.awardCurrencyType.ToString();

					if (item.awardCurrencyType == CurrencyType.Gems)
					{
						subject_currency = "CRYSTALS";
					}else if (item.awardCurrencyType == CurrencyType.EnchantDust)
					{
						subject_currency = "DUST";
					}
					dialog_title = subject_currency + "!";
					// Runs once the award dialog is confirmed; only a dust award advances the dust
					// event and checks for event prizes.
					NewGenericDialog.instance.ShowCurrencyAward(dialog_title, item.awardAmnt, item.awardCurrencyType, new NewGenericDialog.OnYesClickedDel(() => {
						if (item.awardCurrencyType == CurrencyType.EnchantDust)
						{ EventsManager.instance.IncrementEvent(DataKeys.EVENT_DUST_ID, item.awardAmnt);
							EventPanel.CheckForPrizes(false,() =>
					        {return;});
							}
					}));
				}
			}
			
			UpdateCurrencyLabels();
			
			Card[] cards = null;
			// No-ads is stored in PlayerPrefs; the other awards are card packs.
			if (item.awardType == StoreItemAwardType.No_Ads)
			{
				PlayerPrefs.SetInt(DataKeys.NOADS_PURCHASED, 1);
				UpdateNoAdsBought();
			}else
			{
				if (item.awardType == StoreItemAwardType.Single_Pack)
				{
					cards = CardPackGenerator.Instance.GeneratePack(CardPackGenerator.PackType.AwardCard_1);
				}else if (item.awardType == StoreItemAwardType.Basic_Pack)
				{
					cards = CardPackGenerator.Instance.GeneratePack(CardPackGenerator.PackType.BasicPack_4);
				}else if (item.awardType == StoreItemAwardType.Rare_Pack)
				{
					cards = CardPackGenerator.Instance.GeneratePack(CardPackGenerator.PackType.RarePack_4);
				}else if (item.awardType == StoreItemAwardType.Bundle)
				{
					// The bundle grants a rare pack plus 1000 coins and 200 dust, and records the
					// purchase in KeychainPrefs so CheckForBundle and UpdateBundleBought see it.
					cards = CardPackGenerator.Instance.GeneratePack(CardPackGenerator.PackType.RarePack_4);
					InventoryManager.Instance.AwardCurrency(CurrencyType.Coins, InventoryManager.CurrencyAwardType.Purchased, 1000);
					InventoryManager.Instance.AwardCurrency(CurrencyType.EnchantDust, InventoryManager.CurrencyAwardType.Purchased, 200);
							
					KeychainPrefs.SetInt(DataKeys.BUNDLE_PURCHASED, 1);
					
					UpdateBundleBought();
				}
				if (cards != null)
				{
					// Only Basic_Pack and Rare_Pack change this value, so Single_Pack and Bundle
					// rewards are reported as BasicPack_4.
					CardPackGenerator.PackType packType = CardPackGenerator.PackType.BasicPack_4;
					
					if (item.awardType == StoreItemAwardType.Basic_Pack)
					{
						packType = CardPackGenerator.PackType.BasicPack_4;
					}else if (item.awardType == StoreItemAwardType.Rare_Pack)
					{
						packType = CardPackGenerator.PackType.RarePack_4;
					}
					
					// Each generated card is added to the "collection" deck as one copy and saved
					// before the reward panel opens, which is why every entry in cardCounts is 1.
					DeckEditor.LoadDeck("collection");

					for (int i=0; i<cards.Length; i++)
					{
						DeckEditor.AddCardToDeck(cards[i].name, 1, false);
					}
					DeckEditor.SaveDeckChanges();
					
					int[] cardCounts = new int[cards.Length];
					for (int i=0; i<cardCounts.Length; i++)
					{
						cardCounts[i] = 1;
					}
					
					string titleStr = string.Empty;
					if (cards.Length > 1)
					{
						titleStr = "New Cards!";
					}else
					{
						titleStr = "New Card!";
					}
					
					PurchaseMethod m = PurchaseMethod.Bought;
					if (rebuy) m = PurchaseMethod.Rebought;

					NewPackRewardPanel.Instance.lastPack = item;
					NewPackRewardPanel.Instance.RewardPack(titleStr, cards, cardCounts, packType, m);
				}
			}
		}else
		{
			Debug.LogError("Purchased Item is null!!");
		}
	}
	
	void HandleInAppPurchase(SimpleStoreItem item)
	{
		// Both a network connection and a loaded price are required. If both are missing, the two
		// error dialogs are shown one after the other.
		if (NewMainMenu.instance.IsNetworkAvail() && !item.needsSetup)
		{
			currentStoreItem = item;
			NewGenericDialog.instance.ShowYesNo("Buy "+item.itemTitle+"?",item.purchaseDescription, "Yes", "No", 
			                                    new NewGenericDialog.OnYesClickedDel(InAppPurchaseConfirmed), 
			                                    new NewGenericDialog.OnNoClickedDel(PurchaseCancelled));
		}
		else
		{
			//hit dialog
			if (!NewMainMenu.instance.IsNetworkAvail())
			{
				NewGenericDialog.instance.ShowOk("Network Error", "You will need to be connected to the internet to purchase Crystals!", "Ok", null, true);
			}
			if (item.needsSetup)
			{
				NewGenericDialog.instance.ShowOk("Store Error", "We have not recieved a response from the server yet. Check your connection strength.", "Ok", null, true);
			}
		}
	}
	void HandleVirtualPurchase(SimpleStoreItem item)
	{
		// costAmnt is truncated to an int here, so a cost of 99.5 passes with a balance of 99.
		if (InventoryManager.Instance.GetCurrencyCount(item.costType) >= (int)item.costAmnt)
		{
			currentStoreItem = item;
			NewGenericDialog.instance.ShowYesNo("Buy "+item.itemTitle+"?", item.purchaseDescription, "Yes", "No", 
			                                    new NewGenericDialog.OnYesClickedDel(VirtualPurchaseConfirmed), 
			                                    new NewGenericDialog.OnNoClickedDel(PurchaseCancelled));
		}else
		{
			//hit dialog
			if (item.costType == CurrencyType.Coins)
			{
				NewGenericDialog.instance.ShowOk("Insufficient Coins", "You will need more coins to purchase this item, get them from Adventure Mode!", "Ok", null, true);
			}if (item.costType == CurrencyType.Gems)
			{
				NewGenericDialog.instance.ShowOk("Insufficient Crystals", "You will need more Crystals to purchase this item, get them from the Store!", "Ok", null, true);
			}
		}
	}
	
	public void PurchaseCancelled()
	{
		currentStoreItem = null;
		waitingPopup.SetActive(false);
	}
	
	void VirtualPurchaseConfirmed()
	{
		AwardPurchase(currentStoreItem);
		
		currentStoreItem = null;
	}
	
	public void DoPullIAP(string prodCode)
	{
		// Starts a billing purchase for prodCode with no confirmation dialog and without setting
		// currentStoreItem; InAppPurchaseSuccess finds the item through prodIdToStoreItem instead.
		this.Show();
		NewMainMenu.instance.Hide();
		waitingPopup.SetActive(true);
		
		UnibillHelper.instance.InitiatePurchase(prodCode);
	}
	void InAppPurchaseConfirmed()
	{
		waitingPopup.SetActive(true);
		
		UnibillHelper.instance.InitiatePurchase(currentStoreItem.googlePlayId);
	}
			
	void InAppPurchaseSuccess(string productId)
	{
		SessionMEvents.BuyPack();
		
		// productId must be a googlePlayId from masterStoreItems; otherwise the dictionary indexer
		// throws KeyNotFoundException.
		AwardPurchase(prodIdToStoreItem[productId]);
		currentStoreItem = null;
		waitingPopup.SetActive(false);
	}
	
	IEnumerator OnlyPlayFadeFrom()
	{
		Debug.Log("START FADE FROM");
		
		float fadeDur = FadeController.instance.PlayAlpha();

		yield return new WaitForSeconds(fadeDur);
		
		fadeDur = FadeController.instance.PlayAlpha();
	}
	
	IEnumerator OnlyPlayFadeTo()
	{
		Debug.Log("START FADE TO");
		
		// Waits for the fade duration returned by PlayAlpha plus 0.05 s before the caller swaps
		// the buttons.
		float fadeDur = FadeController.instance.PlayAlpha();
		yield return new WaitForSeconds(fadeDur);
		yield return new WaitForSeconds(0.05f);
	}

	public void InAppPurchaseFailed(string id)
	{
		NewGenericDialog.instance.ShowOk("Purchase Incomplete", "Your purchase was not completed, try again later.", "Ok", null, true);
		currentStoreItem = null;
		waitingPopup.SetActive(false);
	}
	
	void UpdateNoAdsBought()
	{
		for (int i=0; i<storeItemButtons.Length; i++)
		{
			// Reads the no-ads flag from PlayerPrefs, the same key AwardPurchase writes.
			if (storeItemButtons[i].buttonItem.awardType == StoreItemAwardType.No_Ads && PlayerPrefs.GetInt(DataKeys.NOADS_PURCHASED, 0) == 1)
			{
				storeItemButtons[i].itemPrice.text = "BOUGHT!";
			}
		}
	}
	
	void UpdateBundleBought()
	{
		for (int i=0; i<storeItemButtons.Length; i++)
		{
			// The bundle flag is read from KeychainPrefs. When it is set, the countdown timer is
			// hidden as well, although the button's own usesTimer keeps updating its label.
			if (storeItemButtons[i].buttonItem.awardType == StoreItemAwardType.Bundle && KeychainPrefs.GetInt(DataKeys.BUNDLE_PURCHASED, 0) == 1)
			{
				storeItemButtons[i].itemPrice.text = "BOUGHT!";
				storeItemButtons[i].timerObject.SetActive(false);
			}
		}
	}
	
}
