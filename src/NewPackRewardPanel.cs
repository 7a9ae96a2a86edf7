/*
 * Shows the reward popup for a single card or a pack of cards. RewardCard and RewardPack reset the
 * panel and start ShowCardAward or ShowPackAward, which size the background, choose the pack art,
 * place card views at the start anchor and play the slide-in tween. They then hand off to
 * CardRewardProcedure or PackRewardProcedure, which pop the pack open and re-enable the buttons.
 * Pressing OK runs the stored onClose callback and clears isRewardingPack, and
 * ShowAndRewardRoutine polls that flag to show several packs one after another. Every card shown
 * is appended to the new-cards list in KeychainPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NewPackRewardPanel : NewPanelParent
{



	public static NewPackRewardPanel Instance;

    public UISlicedSprite cardPackRewardBG;
	/// <summary>
	/// The anchor, view and count-label arrays are indexed by the same slot number, so the anchor
	/// and label arrays must be at least as long as cardViews.
	/// </summary>
	public Transform[] cardPackRewardFinalAnchors;
	public SimpleCardView[] cardViews;
    public UILabel[] cardCountLabels;
	public Transform cardStartAnchor;
    public GameObject cardPackObject;
    public ParticleSystem packPoof;
    public UIButton okButton;
    public UIButton rebuyButton;
    public UILabel titleLabel;
    public SimpleCardView popupCard;
    [HideInInspector]
    public SimpleStoreItem lastPack;
    public GameObject singlePackTexture;
    public GameObject basicPackTexture;
    public GameObject rarePackTexture;


    public TweenPosition positionTween;

	public TweenScale tween;
	private bool doTween;
	public UIPanelAlpha panleAlpha;

    private System.Action onClose;
    /// <summary>
    /// True from RewardPack until OnOkayClicked. RewardCard never sets it, so ShowAndRewardRoutine
    /// only waits on packs.
    /// </summary>
    private bool isRewardingPack = false;
    /// <summary>
    /// Local position given to the OK button's parent when the rebuy button is also shown;
    /// otherwise the button is centred at zero.
    /// </summary>
    private Vector3 rebuyPosition = new Vector3(120, 0, 0);

    void Awake()
    {
        Instance = this;
    }

	public void RewardCard(string title, Card card, int count, System.Action onclose = null)
    {
        KeychainPrefs.SetInt("HasNewCard", 1);
		onClose = onclose;
        ClearCards();
		positionTween.Reset();
        StartCoroutine(ShowCardAward(title, card, count));
    }

    public void RewardPack(string title, Card[] cards, int[] counts, CardPackGenerator.PackType cardPackType, PurchaseMethod method = PurchaseMethod.Awarded, System.Action onclose = null)
    {
        isRewardingPack = true;
        KeychainPrefs.SetInt("HasNewCard", 1);
        onClose = onclose;
        ClearCards();
        // Click offsets stay off on every card view during the animation. PackRewardProcedure
        // turns them back on after the cards reach their anchors.
        for(int i = 0; i < cardViews.Length; i++)
        {
            cardViews[i].GetComponent<UIButtonOffset>().enabled = false;
        }
		// A rebought pack neither resets nor replays the slide-in tween here or in ShowPackAward,
		// so the panel stays where the previous pack left it.
		if(method != PurchaseMethod.Rebought){
			positionTween.Reset();
		}
        okButton.isEnabled = false;
        rebuyButton.isEnabled = false;
        StartCoroutine(ShowPackAward(title, cards, counts, cardPackType, method));
    }

    /// <summary>
    /// Rebuy is offered only when lastPack is set and the player can pay: 50 coins for a single
    /// pack, 200 coins for a basic pack, 20 gems for a rare pack. Any other award type returns
    /// false.
    /// </summary>
    bool ShouldShowRebuy()
    {
        if (lastPack == null)
            return false;
        switch(lastPack.awardType)
        {
            case StoreItemAwardType.Single_Pack:
                return InventoryManager.Instance.GetCurrencyCount(CurrencyType.Coins) >= 50;
            case StoreItemAwardType.Basic_Pack:
                return InventoryManager.Instance.GetCurrencyCount(CurrencyType.Coins) >= 200;
            case StoreItemAwardType.Rare_Pack:
                return InventoryManager.Instance.GetCurrencyCount(CurrencyType.Gems) >= 20;
        }
        return false;
    }

	public IEnumerator ShowPackAward(string title, Card[] cards, int[] counts, CardPackGenerator.PackType cardPackType, PurchaseMethod method)
	{
        // Background width grows with the card count as 150 + 380 per card. For example, 4 cards
        // give 1670, and 1 card gives 530, the fixed width ShowCardAward uses.
        cardPackRewardBG.transform.localScale = new Vector3(150f  +  ((cards.Length) * 380), cardPackRewardBG.transform.localScale.y,cardPackRewardBG.transform.localScale.z);
        
        // Awarded packs never show rebuy, even when the player could afford it.
        if(ShouldShowRebuy() && method != PurchaseMethod.Awarded)
        {
            rebuyButton.transform.parent.gameObject.SetActive(true);
            okButton.transform.parent.localPosition = rebuyPosition;
        }
        else
        {
            rebuyButton.transform.parent.gameObject.SetActive(false);
            okButton.transform.parent.localPosition = Vector3.zero;

        }

        titleLabel.text = title;

        // Pack types other than these three leave the textures as they were last set.
        if (cardPackType == CardPackGenerator.PackType.AwardCard_1)
        {
            singlePackTexture.SetActive(true);
            basicPackTexture.SetActive(false);
            rarePackTexture.SetActive(false);
        }
        else if (cardPackType == CardPackGenerator.PackType.BasicPack_4)
        {
            singlePackTexture.SetActive(false);
            basicPackTexture.SetActive(true);
            rarePackTexture.SetActive(false);
        }
        else if (cardPackType == CardPackGenerator.PackType.RarePack_4)
        {
            singlePackTexture.SetActive(false);
            basicPackTexture.SetActive(false);
            rarePackTexture.SetActive(true);
        }
        packPoof.Stop();
        packPoof.gameObject.SetActive(false);

        // Every card is recorded as new. Each rare or epic card starts its own delayed
        // SessionMEvents call, so two rare cards report twice.
        for(int i = 0; i < cards.Length; ++i)
        {
            newCardAddedPref(cards[i].name);
            if (cards[i].cardRarity == CardRarity.Rare || 
                cards[i].cardRarity == CardRarity.Epic)
            {
                StartCoroutine(DelaySessionMRare());
            }
        }
        cardPackObject.SetActive(true);
        if (cards.Length > 1)
        {
            // Bounded by both array lengths, so cards beyond the number of views are not
            // displayed. Each view starts at the start anchor's x and y but keeps its final
            // anchor's z.
            for(int i = 0; i < cardViews.Length && i < cards.Length; ++i)
            {
                cardViews[i].transform.position = new Vector3(cardStartAnchor.position.x, cardStartAnchor.position.y, cardPackRewardFinalAnchors[i].position.z);
                cardViews[i].SetupCard(cards[i].name);
                SetupCounts(i, counts[i]);
            }
            Show();
			if(method != PurchaseMethod.Rebought){
				positionTween.Play(true);
			}
            okButton.isEnabled = false;
            rebuyButton.isEnabled = false;
            // Waits the full tween duration even when the tween was not played for a rebought
            // pack.
            yield return new WaitForSeconds(positionTween.duration);
            StartCoroutine(PackRewardProcedure(cards));
        }
        else
        {
            cardViews[0].transform.position = new Vector3(cardStartAnchor.position.x, cardStartAnchor.position.y, cardPackRewardFinalAnchors[0].position.z);
            cardViews[0].SetupCard(cards[0].name);
            // In the single-card path the first card becomes clickable right away instead of after
            // a reveal.
            cardViews[0].GetComponent<UIButtonOffset>().enabled = true;
            SetupCounts(0, counts[0]);
            Show();
            positionTween.Play(true);
            yield return new WaitForSeconds(positionTween.duration);
            okButton.isEnabled = false;
            rebuyButton.isEnabled = false;
            StartCoroutine(CardRewardProcedure(cards));
        }
        // Reached once the reveal procedure has been started, not once it has finished, so the
        // sound plays as the pack opens.
        SoundManager.GetInstance.PlaySoundFromResources("Sounds/Arcomage/impact_heavy1", SoundManager.SoundType.VO);

        // From this point the back button acts like OK.
        BackButtonManager.Instance.OnPopupBackButtonPressed(OnOkayClicked);
	}

    private void SetupCounts(int idx, int count)
    {
        // A count of 1 or less hides the badge; for example, a count of 3 shows "X3".
        if(count > 1)
        {
            cardCountLabels[idx].transform.parent.gameObject.SetActive(true);
            cardCountLabels[idx].text = "X" + count;
        }
        else
        {
            cardCountLabels[idx].transform.parent.gameObject.SetActive(false);
        }
    }

	/// <summary>
	/// Always uses the basic pack art, never offers rebuy, and leaves isRewardingPack unchanged.
	/// </summary>
	public IEnumerator ShowCardAward(string title, Card card, int count)
	{
        cardPackRewardBG.transform.localScale = new Vector3(530f, cardPackRewardBG.transform.localScale.y, cardPackRewardBG.transform.localScale.z);
Debug.LogError("Show card awarded");
            rebuyButton.transform.parent.gameObject.SetActive(false);
            okButton.transform.parent.localPosition = Vector3.zero;
        titleLabel.text = title;

        singlePackTexture.SetActive(false);
        basicPackTexture.SetActive(true);
        rarePackTexture.SetActive(false);

        packPoof.Stop();
        packPoof.gameObject.SetActive(false);

        cardPackObject.SetActive(true);

        cardViews[0].transform.position = new Vector3(cardStartAnchor.position.x, cardStartAnchor.position.y, cardPackRewardFinalAnchors[0].position.z);
        cardViews[0].SetupCard(card.name);
        SetupCounts(0, count);
        Show();
        okButton.isEnabled = false;
        rebuyButton.isEnabled = false;
        Card[] cards = new Card[1];
        cards[0] = card;
        positionTween.Play(true);
        yield return new WaitForSeconds(positionTween.duration);
        StartCoroutine(CardRewardProcedure(cards));

        // The card is added to the new-cards list only after the slide-in wait.
        newCardAddedPref(card.name);
        BackButtonManager.Instance.OnPopupBackButtonPressed(OnOkayClicked);

	}

    private IEnumerator CardRewardProcedure(Card[] cards)
    {
        // Every view except the first is pushed 3 units further along z.
        for(int i = 1; i < cardViews.Length; ++i)
        {
            cardViews[i].transform.position = new Vector3(cardViews[i].transform.position.x, cardViews[i].transform.position.y, cardViews[i].transform.position.z + 3f );
        }
        // After this wait the pack pops, then 1.5 more seconds pass before OK and rebuy become
        // usable, 2 seconds in all.
        yield return new WaitForSeconds(0.5f);
        cardPackObject.SetActive(false);
        packPoof.gameObject.SetActive(true);
        packPoof.Play();
        SoundManager.GetInstance.PlaySoundFromResources("Sounds/Arcomage/sacrifice", SoundManager.SoundType.VO);
        yield return new WaitForSeconds(1.0f);
        yield return new WaitForSeconds(0.5f);
        okButton.isEnabled = true;
        rebuyButton.isEnabled = true;
        yield break;

    }

    /// <summary>
    /// Waits 1 second, pops the pack, and moves every card view (not only those holding cards) to
    /// its final anchor over 0.75 seconds. Offsets are re-enabled and initialised at the new
    /// positions, and the buttons unlock 0.5 seconds later, 2.25 seconds in all.
    /// </summary>
    private IEnumerator PackRewardProcedure(Card[] cards)
    {
        yield return new WaitForSeconds(1.0f);
        cardPackObject.SetActive(false);
        packPoof.gameObject.SetActive(true);
        packPoof.Play();
        SoundManager.GetInstance.PlaySoundFromResources("Sounds/Arcomage/sacrifice", SoundManager.SoundType.VO);
        for(int i = 0; i < cardViews.Length; ++i)
        {
            Debug.Log("Tweening card " + cardViews[i].name + " to position");
            TweenTransToPos(cardViews[i].transform, cardPackRewardFinalAnchors[i].position, 0.75f);
        }
        yield return new WaitForSeconds(0.75f);
        for(int i = 0; i < cardViews.Length; ++i)
        {
            cardViews[i].GetComponent<UIButtonOffset>().enabled = true;
            cardViews[i].GetComponent<UIButtonOffset>().Init();
        }
        yield return new WaitForSeconds(0.5f);
        okButton.isEnabled = true;
        rebuyButton.isEnabled = true;
        yield break;
    }

	IEnumerator DelaySessionMRare()
	{
		yield return new WaitForSeconds(3f);
		SessionMEvents.CollectRareCard();
	}

    /// <summary>
    /// While the popup is open the back button routes to DoneWithCard. Clearing callWhenFinished
    /// means the opening tween triggers nothing when it ends, while DoneWithCard sets "Close" so
    /// the reverse tween deactivates the popup. Each alpha fade lasts 80% of the tween duration.
    /// </summary>
    public void InspectCard(string name)
    {
		BackButtonManager.Instance.OnPopupBackButtonPressed(DoneWithCard);
		popupCard.SetupCard(name);
		tween.eventReceiver = gameObject;
		tween.callWhenFinished = string.Empty;
		tween.transform.localScale = tween.from;
		panleAlpha.alpha = 0.1f;
		TweenController.Instance.TweenPanelAlpha(panleAlpha, 0.1f,1f, tween.duration * 0.8f);
		tween.gameObject.SetActive(true);
		tween.Play(true);
		doTween = true;
    }

	public void DoneWithCard()
	{
		tween.callWhenFinished = "Close";
		TweenController.Instance.TweenPanelAlpha(panleAlpha, 1f,0.1f, tween.duration * 0.8f);
		tween.Play(false);
	}

    public void Close()
    {
		tween.gameObject.SetActive(false);
    }

    public void TweenTransToPos( Transform trans, Vector3 taretPos, float tweenTime)
    {
        StartCoroutine(LerpTransPos(trans, taretPos, tweenTime));
    }

    /// <summary>
    /// Moves linearly using Time.time, with T rising from 0 toward 1, then snaps exactly to the
    /// target. A null transform exits at once. A zero tweenTime skips the loop, so there is no
    /// division, and the transform jumps straight to the target.
    /// </summary>
    private IEnumerator LerpTransPos(Transform trans, Vector3 taretPos, float tweenTime)
    {
        if (trans != null)
        {
            float tweenStartTime = Time.time;
            Vector3 basePos = trans.position;
            while(tweenStartTime + tweenTime > Time.time)
            {
                float T = (Time.time - tweenStartTime) / tweenTime;
                trans.position = Vector3.Lerp(basePos, taretPos, T);
                yield return null;
            }
            trans.position = taretPos;
        }
        yield break;
    }

	public void newCardAddedPref(string cardName)
	{
		string cardKeysStr = KeychainPrefs.GetString(DataKeys.NEW_CARDS_KEY, string.Empty);
		// Splitting an empty stored string gives one empty entry, so the first stored name is
		// saved with a leading separator ("" plus "A" becomes "|A"). Names are appended without
		// checking for duplicates.
		List<string> cardKeys = new List<string>(cardKeysStr.Split(new char[] { '|' }));
		cardKeys.Add(cardName);
		KeychainPrefs.SetString(DataKeys.NEW_CARDS_KEY, string.Join("|", cardKeys.ToArray()));
	}

    public new void Show()
    {
        // Show(false) leaves the fade behaviour to the base class settings.
        this.Show(false);
    }

    /// <summary>
    /// Before the base hide, tells NewLevelSelectPanel the rewards are closed, puts the cards back
    /// at the start anchor and drops lastPack.
    /// </summary>
    public new void Hide()
    {
        NewLevelSelectPanel.instance.RewardsClosed();
        ClearCards();
        lastPack = null;
        base.Hide();
    }

    void ClearCards()
    {
        for (int i = 0; i < cardViews.Length; ++i)
        {
            Debug.Log("Resetting card position " + cardViews[i].name);
            cardViews[i].transform.position = new Vector3(cardStartAnchor.position.x, cardStartAnchor.position.y, cardPackRewardFinalAnchors[i].position.z);
            cardViews[i].GetComponent<UIButtonOffset>().Init();
        }
    }

    void OnOkayClicked()
    {
        if (onClose != null) onClose();
        isRewardingPack = false;
        Hide();
    }

    void OnRebuyClicked()
    {
        if(lastPack != null)
        {
            NewStoreScreenPanel.Instance.RebuyItem(lastPack);
        }
    }

    #region Range Analytics Card Packs

    /// <summary>
    /// Opens count packs in turn. Each pack's cards are added once to the "collection" deck and
    /// saved before it is shown, and the routine waits for OK before generating the next pack.
    /// onComplete runs after the last pack, or at once when count is 0.
    /// </summary>
    public void GiveAndShowRewardPacks(CardPackGenerator.PackType packType, int count, System.Action onComplete = null)
    {
        StartCoroutine(ShowAndRewardRoutine(packType, count, onComplete));
    }

    private IEnumerator ShowAndRewardRoutine(CardPackGenerator.PackType packType, int count, System.Action onComplete)
    {
        for(int i = 0; i < count; i++)
        {
            Card[] packToAward = CardPackGenerator.Instance.GeneratePack(packType);
            DeckEditor.LoadDeck("collection");
            for (int j = 0; j < packToAward.Length; ++j)
            {
                DeckEditor.AddCardToDeck(packToAward[j].name, 1, false);
            }
            DeckEditor.SaveDeckChanges();

            int[] counts = new int[packToAward.Length];
            for (int j = 0; j < counts.Length; ++j)
            {
                counts[j] = 1;
            }
            RewardPack("New Cards!", packToAward, counts, packType);
            while(isRewardingPack)
            {
                yield return null;
            }
        }
        if (onComplete != null)
        {
            onComplete();
        }
    }
    #endregion
}
