/*
 * Manages the card visuals for one match: it takes card objects from a shared pool for one AI card
 * and one per player holder, hands them back at the end, and fills the AI card's face from card
 * data. It also fans the player's five hand cards out to the fan positions and back, using
 * coroutines and tweens. The midFan and cardsFanned flags, with blocker objects, keep taps from
 * overlapping an animation. The redraw popup comes up from a fan-out, and its Yes and No handlers
 * lead into RedrawVisuals or FanIn. Several loops assume exactly five hand cards and holders.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class CardHandler : MonoBehaviour
{
    public static CardHandler instance;

    private int lastCardCount = 0;

    public Transform cardDrawPosition;
    public Transform cardDropPosition;
    public GameObject cardInspector;


    [Serializable]
    public class UICardHolder
    {
        internal const int maxLabelSize = 95;

        public GameObject Card;
        public GameObject glow;
        public GameObject greyout;

        public UILabel label_1;
        public UILabel label_2;
        public UILabel label_3;
        public UILabel name;
        public UILabel cost;
        public UITexture monsterImage;
        public GameObject conditionSeparator;
        public CardEffect cardEffect;
        public UISprite sacrificeSprite;
        public UISprite cardFront;
        public UISprite gem;

        /// <summary>
        /// Set by Init, which updateCardLabels calls lazily, so origSize is captured from label_1
        /// before it is first resized.
        /// </summary>
        private bool inited = false;

        private Vector3 origSize;
        public void Init() {
            origSize = label_1.gameObject.transform.localScale;
            inited = true;
        }

        public void updateCardLabels(string cardName, string cardCost, string label1, string label2 = "", string label3 = "")
        {
            if (!inited) Init();

            // The scale goes back to its captured size before the length check, so repeated
            // updates never compound the shrink. For example, a 120-character text gets 0.83 of
            // the original scale, and a later 50-character text is back at full scale.
            label_1.gameObject.transform.localScale = origSize;
            if (label1.Length > maxLabelSize)
            {
                label_1.gameObject.transform.localScale *= 0.83f;
            }
            label_1.text = label1;
            label_2.text = label2;
            label_3.text = label3;
            name.text = cardName;
            cost.text = cardCost;
        }
        public void updateTexture(Texture2D MonsterImage, string Background)
        {
            monsterImage.mainTexture = MonsterImage;
            cardFront.spriteName = Background;
        }
    }

    [HideInInspector]
    public CardInfo AICard;

    [HideInInspector]
    public CardInfo[] playerHandCards;

    [HideInInspector]
    public CardInfo lastCardPlayed;

    public Transform aiCardDrawPosition;
    public Transform aiCardDropPosition;
    public Transform aiCardHolder;
    public Transform[] playerCardHolders;
    public Transform[] aiCardPlaceholders;
    public Transform[] aiVisualCardHolders;

    public Transform[] fannedCardPositions;

    public GameObject fanButton;
    public GameObject redrawPopup;
    public GameObject redrawFadeout;

    public Transform redrawPanel;
    public GameObject cardBlocker;
    public GameObject drawBlocker;


    public UISprite fanSprite;

    public GameObject discardObject;
    public UILabel discardLabel;

	/// <summary>
	/// Holds the most recent index; allPlayedCardIdxs keeps every index passed to
	/// SetPlayedCardIndex, duplicates included, in call order.
	/// </summary>
	private int playedCardIdx = -1;
	[HideInInspector]
	public List<int> allPlayedCardIdxs = new List<int>();

    /// <summary>
    /// Both positions are shifted upward by ScaleFanPositions. When the popup opens, redrawPanel is
    /// placed at redrawPos and centerPos is passed to the tween.
    /// </summary>
    private Vector3 redrawPos = new Vector3(2500, 0, 0);
    private Vector3 centerPos = new Vector3(0, 0, 0);

    /// <summary>
    /// Makes sure the holder spacing in GetCards is applied only once, even when cards are fetched
    /// again later.
    /// </summary>
    private bool hasResized = false;

    private bool cardsFanned = false;
    /// <summary>
    /// Stays true while a FanOut or FanIn coroutine runs; FanCardsTapped ignores taps during that
    /// time.
    /// </summary>
    private bool midFan = false;

    public void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        cardInspector.SetActive(true);
    }

    /// <summary>
    /// Checks the TriggerCheck of each hand card; GetDraggingCard returns the first dragging card
    /// in hand order, or null if none is dragging.
    /// </summary>
    public bool CardIsBeingDragged()
    {
        foreach (CardInfo playerHandCard in playerHandCards)
        {
            if (playerHandCard.GetComponent<TriggerCheck>().IsDragging())
            {
                return true;
            }
        }
        return false;
    }

    public CardInfo GetDraggingCard()
    {
        foreach (CardInfo playerHandCard in playerHandCards)
        {
            if (playerHandCard.GetComponent<TriggerCheck>().IsDragging())
            {
                return playerHandCard;
            }
        }
        return null;
    }

    public void SetFanButtonEnabled(bool e)
    {
        fanButton.SetActive(e);
    }
    public bool IsFanButtonEnabled()
    {
        return fanButton.activeInHierarchy;
    }

    public void SetPlayedCardIndex(int idx)
    {
        playedCardIdx = idx;
        allPlayedCardIdxs.Add(idx);
    }

    public int GetPlayedCardIndex()
    {
        return playedCardIdx;
    }

    /// <summary>
    /// The label text is rebuilt even when isShowing is false, so only the visibility depends on
    /// that flag.
    /// </summary>
    public void ShowDiscard(bool isShowing, int reward)
    {
        discardLabel.text = "SACRIFICE FOR \n+" + reward + " TO MINE";
        discardObject.SetActive(isShowing);
    }

    public void SetAICard(string cardDesc, string cardName, string cardCost ,Texture2D texMonster, Texture2D background, bool discarded)
    {
        // The effect is reset before new text and textures are applied, so nothing from the
        // previously shown card remains.
        AICard.cardEffect.Reset();
        AICard.SetupCard(cardName, cardCost, cardDesc, texMonster, background);
        if (discarded)
        {
            AICard.sacrificeSprite.enabled = true;
        }
        else
        {
            AICard.sacrificeSprite.enabled = false;
        }
    }

    /// <summary>
    /// Maps rarity to an index into CardBackHolder.instance.cardBacks; the card-based SetAICard
    /// overload uses it for that lookup.
    /// </summary>
    public int GetCardBackground(Card card)
    {
        switch (card.cardRarity)
        {
            case CardRarity.Common:
                return 0;
            case CardRarity.Uncommon:
                return 1;
            case CardRarity.Rare:
                return 2;
            case CardRarity.Epic:
                return 3;
            default:
                return -1;
        }
    }

    public void SetAICard(Card card, bool isDiscard)
    {
        // Builds the label text through the game manager and uses the card's quntity as the
        // displayed cost.
        SetAICard(GameMain.instance.manager.getCardLabels(card, 1), card.name, card.quntity.ToString() , GameMain.instance.manager.getMonsterTexture(card), CardBackHolder.instance.cardBacks[GetCardBackground(card)], isDiscard);
    }

    public void ForceDiscardHidden()
    {
        AICard.sacrificeSprite.enabled = false;
    }

    /// <summary>
    /// Takes a card from the pool for the AI holder and sets it up as AICard and lastCardPlayed,
    /// with its collider turned off. Each player holder then gets its own pooled card, stored in
    /// playerHandCards by holder index. playerHandCards must already have at least as many slots as
    /// there are holders.
    /// </summary>
    public void GetCards()
    {
        GameObject card = CardPrefabHolder.Instance.GetCard();
        card.transform.parent = aiCardHolder.transform;
        card.transform.localPosition = new Vector3(0, 0, 0);
        card.transform.localScale = new Vector3(1, 1, 1);
        card.name = "AI";
        AICard = card.GetComponent<CardInfo>();
        lastCardPlayed = card.GetComponent<CardInfo>();
        card.GetComponent<CardEffect>().FormatInfoText();
        card.GetComponent<BoxCollider>().enabled = false;
        AICardEffect aiCardEffect = card.GetComponent<AICardEffect>();
        if (aiCardEffect == null)
        {
            aiCardEffect = card.AddComponent<AICardEffect>();
        }
        // Registers this card as AICardEffect.instance, which ReturnCards uses later to give the
        // AI card back to the pool.
        aiCardEffect.UpdateSingleton();
        Debug.Log("CardHandler - add card to each player card holder : " + playerCardHolders.Length);
        for (int i = 0; i < playerCardHolders.Length; i++)
        {
            card = CardPrefabHolder.Instance.GetCard();
            card.transform.parent = playerCardHolders[i].transform;
            card.transform.localPosition = new Vector3(0, 0, 0);
            card.transform.localScale = new Vector3(1, 1, 1);
            card.name = (i + 1).ToString();

            card.GetComponent<TriggerCheck>().SetupScaleCollider(i);

            playerHandCards[i] = card.GetComponent<CardInfo>();
        }

        if(!hasResized)
        {
            float sizeMod = ScreenSizeController.Instance.GetSizeModifier();
            for (int i = 0; i < 5; i++)
            {
                // The holders are walked from last to first. Holder 4 does not move and holder 0
                // moves the most: with sizeMod 2, holder 0 gains 80 on x. The AI holders move by
                // the same amounts in the opposite direction.
                playerCardHolders[4 - i].transform.localPosition += new Vector3(sizeMod * i * 10, 0, 0);
            }
            for (int i = 0; i < 5; i++)
            {
                aiVisualCardHolders[4 - i].transform.localPosition += new Vector3(-sizeMod * i * 10, 0, 0);
            }

            hasResized = true;
        }
    }

    /// <summary>
    /// Returns the AI card through the AICardEffect singleton, then the CardEffect found under each
    /// player holder. Holders with no card, and a missing pool, are skipped.
    /// </summary>
    public void ReturnCards()
    {
        if(AICardEffect.instance != null)
        {
            CardPrefabHolder.Instance.Return(AICardEffect.instance.gameObject);
        }

        for (int i = 0; i < playerCardHolders.Length; i++)
        {
            if (CardPrefabHolder.Instance != null && playerCardHolders[i] != null && playerCardHolders[i].GetComponentInChildren<CardEffect>() != null)
            {
                CardPrefabHolder.Instance.Return(playerCardHolders[i].GetComponentInChildren<CardEffect>().gameObject);
            }
        }
    }

    public void ScaleFanPositions()
    {
        // The fanned positions get 1.2 times their parent's x scale. With a parent scale of 1.5
        // they become 1.8, and inc = 600 × 0.5 = 300, so redrawPos becomes (2500, 300, 0). Each
        // call adds inc again.
        float newFactor = fannedCardPositions[0].parent.localScale.x * 1.2f;
        Vector3 newScale = new Vector3(newFactor, newFactor, 1);
        foreach (Transform t in fannedCardPositions)
        {
            t.localScale = newScale;
        }

        float placeHolderRatio = 600;

        float inc = placeHolderRatio * (fannedCardPositions[0].parent.localScale.x - 1);

        redrawPos += new Vector3(0, inc, 0);
        centerPos += new Vector3(0, inc, 0);
    }

    /// <summary>
    /// Toggles the fan state based on cardsFanned; a tap that arrives during an animation is
    /// dropped.
    /// </summary>
    public void FanCardsTapped()
    {
        if(midFan)
        {
            return;
        }

        if(cardsFanned)
        {
            FanInCards();
        }
        else
        {
            FanOutCards();
        }
    }

    public void FanOutCards(float delay = 0, bool showRedraw = false)
    {
        // cardsFanned is set before the coroutine starts, so a tap that arrives right away is
        // caught by midFan once FanOut begins.
        cardsFanned = true;
        drawBlocker.SetActive(true);
        StartCoroutine(FanOut(delay, showRedraw));
    }

    public void FanInCards()
    {
        ShowRedrawPopup(false);
        cardsFanned = false;
        StartCoroutine(FanIn());
    }

    /// <summary>
    /// Activates the popup and places the panel off to the side, waits for the delay, then handles
    /// the five hand cards one at a time. drawBlocker is turned off and midFan cleared only at the
    /// end.
    /// </summary>
    IEnumerator FanOut(float delay, bool showRedraw)
    {
        midFan = true;

        cardBlocker.SetActive(true);

        redrawPopup.SetActive(true);
        
        redrawPanel.transform.position = redrawPos;

        yield return new WaitForSeconds(delay);

        fanSprite.spriteName = ResourceKeys.Sprite_Minimize;
        for (int i = 0; i < 5; i++)
        {

                CardEffect cardEffect = playerHandCards[i].transform.GetComponent<CardEffect>();
                cardEffect.RefreshWidgets();
                TriggerCheck trigger = playerHandCards[i].transform.GetComponent<TriggerCheck>();
                trigger.fannedBlocker.enabled = true;
            // With showRedraw set, the cards are not tweened, no sound plays and there is no wait,
            // but their fanned blockers are still enabled. A card scaled to zero is not tweened
            // either way.
            if (!showRedraw)
            { // bandaid to make it look similar

                if (cardEffect.transform.localScale != Vector3.zero)
                {

                    TweenController.Instance.TweenTransToTrans(playerHandCards[i].transform, fannedCardPositions[i], 0.2f, 0, cardEffect.RefreshWidgets);
                }

                SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_Card, SoundManager.SoundType.GameSounds);

                yield return new WaitForSeconds(0.1f);
            }
        }

        if (showRedraw)
        {
            ShowRedrawPopup(showRedraw);
        }

        drawBlocker.SetActive(false);
        midFan = false;
    }

    public void ShowRedrawPopup(bool show)
    {
        // Closing when the popup is already inactive does nothing, so FanInCards can call this in
        // any state.
        if(!show && !redrawPopup.activeSelf)
        {
            return;
        }

        redrawPopup.SetActive(true);

        Vector3 goalPos = redrawPos;

        Vector3 startPos = centerPos;

        // When closing, -redrawPos is passed to the tween. The popup object is turned off after
        // 0.5 seconds, matching the tween length.
        if (!show) //close
        {
            startPos = -goalPos;
            Invoke("TurnOffPanel", 0.5f);
        }
        else
        {
            cardBlocker.SetActive(true);
            redrawPanel.localPosition = goalPos;
        }
        Debug.LogError("Tween Redraw");
        TweenController.Instance.TweenTransToPosLocal(redrawPanel, startPos, 0.5f);
    }


    /// <summary>
    /// Waits 0.1 seconds and starts all five return tweens in the same frame, with no wait between
    /// cards, then closes the popup. After another 0.1 seconds it clears midFan and the card
    /// blocker and sets the icon back to Expand.
    /// </summary>
    IEnumerator FanIn()
    {
        midFan = true;

        yield return new WaitForSeconds(0.1f);

        for (int i = 0; i < 5; i++)
        {
            CardEffect cardEffect = playerHandCards[i].transform.GetComponent<CardEffect>();
            cardEffect.RefreshWidgets();
            TriggerCheck trigger = playerHandCards[i].transform.GetComponent<TriggerCheck>();
            trigger.fannedBlocker.enabled = false;
            SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_Card, SoundManager.SoundType.GameSounds);
            if (cardEffect.transform.localScale != Vector3.zero)
            {
                TweenController.Instance.TweenTransToTrans(playerHandCards[i].transform, playerCardHolders[i], 0.1f, 0, cardEffect.RefreshWidgets);
            }
        }

        TurnOffPanel();

        yield return new WaitForSeconds(0.1f);

        midFan = false;
        cardBlocker.SetActive(false);

        fanSprite.spriteName = ResourceKeys.Sprite_Expand;
    }

    private void TurnOffPanel()
    {
        redrawPopup.SetActive(false);
    }

    /// <summary>
    /// Resets the fan state at once, then lets RedrawVisuals animate the cards away and deal the
    /// new hand.
    /// </summary>
    public void YesToRedraw()
    {
        ShowRedrawPopup(false);
        cardsFanned = false;
        cardBlocker.SetActive(false);
        fanSprite.spriteName = ResourceKeys.Sprite_Expand;
        StartCoroutine(RedrawVisuals());
    }

    IEnumerator RedrawVisuals()
    {
        for (int i = 0; i < 5; i++)
        {
            SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_Card, SoundManager.SoundType.GameSounds);

            TriggerCheck trigger = playerHandCards[i].transform.GetComponent<TriggerCheck>();
            trigger.fannedBlocker.enabled = false;

            // Cards are sent to the draw position in reverse order, from the last card to the
            // first, 0.1 seconds apart.
            TweenController.Instance.TweenTransToTrans(playerHandCards[4 - i].transform, cardDrawPosition, 0.25f, 0, null);

            yield return new WaitForSeconds(0.1F);
    
        }

        yield return new WaitForSeconds(0.15f);
        // A challenge match uses the versus game mode; otherwise the AI handler supplies the left
        // player whose deck is redrawn.
        NewAbstractGameHandler gameHandler = AIHandler.instance;
        if(GameMain.instance.IsChallenge())
        {
            gameHandler = VersusGameMode.instance;
        }
        PlayerEntity entity = gameHandler.leftPlayer;

        entity.playerDeck.ReDraw();

        NewVisualsCoordinator.instance.UpdateCardVisualStates(playerHandCards, entity.playerDeck.cardsInHand.ToArray(), entity, gameHandler.gameState);

        // Each card slot plays its draw animation with a 1-based index after its visuals have been
        // updated from the new hand.
        for (int i = 0; i < 5; i++)
        {
            instance.playerHandCards[i].cardEffect.DrawCard(i + 1, false, true);
        }
    }

    public void NoToRedraw()
    {
        FanInCards();
    }
}
