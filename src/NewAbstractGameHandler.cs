/*
 * Runs one two-player card match inside Unity, as the base class for concrete game modes. Human
 * plays and discards go through CardPlayed or CardDiscarded, which change PlayerEntity state at
 * once and then start coroutines that animate the result, refill hands and call EndTurn. EndTurn
 * advances the round, checks for a destroyed tower, and either hands control to the subclass
 * through TransferControlToNextPlayer or runs the end-game visuals before HandleGameFinished. The
 * visualsPlaying and humanCanPlay flags gate input while animations run, and replayPlaying stops
 * EndTurn from firing while DoOpponentReplay re-runs the right player's recorded cards against
 * start-of-turn snapshots.
 */
using System.Collections;

using UnityEngine;

public abstract class NewAbstractGameHandler : MonoBehaviour
{
	/// <summary>
	/// The left player is treated as the local human's side throughout: GetHumanCardAt,
	/// HumanPlayedCard and HumanTurn all read leftPlayer.
	/// </summary>
	[HideInInspector]
	public PlayerEntity leftPlayer;
	[HideInInspector]
	public PlayerEntity rightPlayer;
	[HideInInspector]
	public GameStateManager gameState;
	
	private PlayerEntity _currentPlayerEntity;
	
	public UIHandler uiHandler;
	public CardHandler cardHandler;
	public NewVisualsCoordinator visuals;
	public GuiMenuOKCancel dialog;
	
	/// <summary>
	/// True only while DoOpponentReplay is looping; the visuals coroutines skip EndTurn while it is
	/// set, so replayed cards do not advance rounds or hand over control.
	/// </summary>
	protected bool replayPlaying;
	[HideInInspector]
	public bool visualsPlaying;
	[HideInInspector]
	public bool humanCanPlay;
	protected bool isFreshGame = true;
	
	/// <summary>
	/// Every assignment is logged, so the player-switch order in the console shows who was made
	/// current and when.
	/// </summary>
	protected PlayerEntity currentPlayerEntity
	{
		get
		{
			return this._currentPlayerEntity;
		}
		set
		{
			Debug.Log("currentPlayerEntity set to: " + value);
			this._currentPlayerEntity = value;
		}
	}
	
	/// <summary>
	/// uiHandler and cardHandler are always replaced by their singletons here, so inspector values
	/// for them are overwritten; dialog keeps an inspector value and falls back to GameMain's
	/// dialog only when empty.
	/// </summary>
	protected void Start()
	{
		if (this.dialog == null)
		{
			this.dialog = GameMain.instance.dialog;
		}
		this.uiHandler = UIHandler.instance;
		this.cardHandler = CardHandler.instance;
	}

	/// <summary>
	/// Resets per-match state and scenery; it builds a fresh GameStateManager but does not assign
	/// leftPlayer, rightPlayer or the current player.
	/// </summary>
	public virtual void StartGame()
    {
		bool isBossLevel = false;
		// Boss music is chosen only when the saved level index is exactly 4 and the game is in
		// adventure mode.
		if (KeychainPrefs.GetInt(DataKeys.CURRENT_SINGLEPLAYER_LEVEL) == 4 && GameMain.instance.IsAdventure())
		{
			isBossLevel = true;
		}		
		SoundManager.GetInstance.PlayInGameMusic(isBossLevel);
		this.gameState = new GameStateManager();
		DropdownMenu.instance.Hide();
		this.uiHandler.InitializeUI(true);
		CardHandler.instance.GetCards();
		this.visuals.ResetVisualCardStates();
		int wFought = KeychainPrefs.GetInt(DataKeys.LAST_WORLD_FOUGHT);
		// World 1 gets HIGH density, world 3 LOW, and worlds 2, 4 and any other value MED.
		switch (wFought)
		{
		case 1:
			PersistentParticlePanel.instance.Show(PersistentParticlePanel.ParticleDensity.HIGH);
			break;
		case 2:
		case 4:
			PersistentParticlePanel.instance.Show(PersistentParticlePanel.ParticleDensity.MED);
			break;
		case 3:
			PersistentParticlePanel.instance.Show(PersistentParticlePanel.ParticleDensity.LOW);
			break;
		default:
			PersistentParticlePanel.instance.Show(PersistentParticlePanel.ParticleDensity.MED);
			break;
		}
		UIHandler.instance.setLast(false);
		// Ends with visuals unlocked and humansTurn true, which sets humanCanPlay and enables the
		// fan button.
		this.SetVisualsPlaying(false, true);
	}

	/// <summary>
	/// Called at the start of a round; if PlayerWon already reports an outcome it returns before
	/// changing the current player, so nothing below runs for a finished game.
	/// </summary>
	protected void StartOfRoundRefresh(PlayerEntity newCurrentPlayer, bool awardRoundGems)
    {
		GameMain.instance.ReceivedInput();
		
		Debug.LogError("StartOfRoundRefresh, prev current player = " + (currentPlayerEntity == null ? null : currentPlayerEntity.LogIds()) + " (newCurrentPlayer id: " + newCurrentPlayer.LogIds() + "), awarding gems = " + awardRoundGems);
		
		GameOverConditions gameOverState = this.PlayerWon(this.leftPlayer, this.rightPlayer);
		if (gameOverState != GameOverConditions.NA)
        {
			return;
        }
		currentPlayerEntity = newCurrentPlayer;
		this.visuals.PlayResourceUpdateEffects(this.leftPlayer, this.gameState.winCond, false, true, true);
		this.visuals.PlayResourceUpdateEffects(this.rightPlayer, this.gameState.winCond, false, true, true);
		
		if (awardRoundGems)
        {
			// AwardResources returns whether a gem animation should play; the animation is given
			// gems minus magic and magic as separate amounts.
			bool gemAnimPlaying = this.currentPlayerEntity.AwardResources();
			if (gemAnimPlaying)
			{
				this.GetVisualsFor(this.currentPlayerEntity).gemBookAnim.PlayGemsFromBookAnim(this.currentPlayerEntity.gems - this.currentPlayerEntity.magic, 
																			this.currentPlayerEntity.magic, 
																			this.GetVisualsFor(this.currentPlayerEntity).gemsLabel);
			}
		}
		
        // These Copy() snapshots become the baseline that DoOpponentReplay later replays cards
        // against, so they must be taken after gems are awarded.
        this.gameState.playerEntity1.startOfTurnState = this.gameState.playerEntity1.Copy();
        this.gameState.playerEntity2.startOfTurnState = this.gameState.playerEntity2.Copy();
		
		this.DoExtraRoundStartStuff(this.currentPlayerEntity);
		this.visuals.UpdateCardVisualStates(CardHandler.instance.playerHandCards, this.leftPlayer.playerDeck.handCards, this.leftPlayer, this.gameState);
		this.visuals.SwitchBanner(newCurrentPlayer);
		CardPopupMenu.instance.RefreshTurn();
	}
	
	/// <summary>
	/// Same flow as StartOfRoundRefresh but with no game-over check and no card-state refresh, and
	/// it updates the cards-left display with the local human passed first.
	/// </summary>
	protected void StartOfGameRefresh(PlayerEntity newCurrentPlayer, bool awardRoundGems)
	{
		GameMain.instance.ReceivedInput();
		Debug.Log("StartOfGameRefresh, set current player = " + (currentPlayerEntity == null ? null : currentPlayerEntity.LogIds()) + " to new current player id: " + newCurrentPlayer.LogIds() + "=, awarding gems = " + awardRoundGems);
		currentPlayerEntity = newCurrentPlayer;
		this.visuals.PlayResourceUpdateEffects(this.leftPlayer, this.gameState.winCond, false, true, true);
		this.visuals.PlayResourceUpdateEffects(this.rightPlayer, this.gameState.winCond, false, true, true); 
		
		if (leftPlayer.isLocalHuman)
		{
			UIHandler.instance.UpdateCardsLeft(leftPlayer, rightPlayer);
		}
		else
		{
			UIHandler.instance.UpdateCardsLeft(rightPlayer, leftPlayer);
		}

		if (awardRoundGems)
		{
			bool gemAnimPlaying = this.currentPlayerEntity.AwardResources();
			if (gemAnimPlaying)
			{
				this.GetVisualsFor(this.currentPlayerEntity).gemBookAnim.PlayGemsFromBookAnim(this.currentPlayerEntity.gems - this.currentPlayerEntity.magic, 
																			this.currentPlayerEntity.magic, 
																			this.GetVisualsFor(this.currentPlayerEntity).gemsLabel);
			}
		}
        this.gameState.playerEntity1.startOfTurnState = this.gameState.playerEntity1.Copy();
        this.gameState.playerEntity2.startOfTurnState = this.gameState.playerEntity2.Copy();

		this.DoExtraRoundStartStuff(this.currentPlayerEntity);
		this.visuals.SwitchBanner(newCurrentPlayer);
		CardPopupMenu.instance.RefreshTurn();
	}

	protected virtual PlayerEntity GetLeftPlayer()
    {
		return this.gameState.playerEntity1;
    }

	protected virtual PlayerEntity GetRightPlayer()
    {
		return this.gameState.playerEntity2;
    }

	/// <summary>
	/// Local human always maps to player1Info and the other side to player2Info, regardless of
	/// which side is left or right.
	/// </summary>
	protected PlayerInfo GetVisualsFor(PlayerEntity player)
    {
		if (player.isLocalHuman)
        {
			return this.uiHandler.player1Info;
        }
		return this.uiHandler.player2Info;
    }

	/// <summary>
	/// Hooks with empty bodies; subclasses override them to add mode-specific behaviour at round
	/// start, replay start and the start of the local player's turn.
	/// </summary>
	protected virtual void DoExtraRoundStartStuff(PlayerEntity currentPlayer) 
	{
	}
	
	protected virtual void OnReplayStarted() 
	{
	}
	
	protected virtual void StartOfThisPlayersTurn(PlayerEntity currentPlayer) 
	{		// child class can overwrite this if it wants to do anything
	}

	/// <summary>
	/// Coroutine that animates the opponent's recorded turn by replaying each card in the right
	/// player's lastPlayed list, in order, against the startOfTurnState snapshots of both players.
	/// </summary>
	protected IEnumerator DoOpponentReplay()
	{
		GameMain.HideWaiting();
		this.OnReplayStarted();
		GameMain.instance.ReceivedInput();
		
        BSGamesManager.Instance.GetGames(true);
		Debug.Log("Doing opponent replay...");
		
		// Showing the snapshot values first makes the resource display start from the pre-turn
		// numbers that the replayed cards then change.
		this.visuals.PlayResourceUpdateEffects(this.GetRightPlayer().startOfTurnState, this.gameState.winCond, false, true, true);
		this.visuals.PlayResourceUpdateEffects(this.GetLeftPlayer().startOfTurnState, this.gameState.winCond, false, true, true);
		Debug.Log("DoOpponentReplay, temp set current player  " + (currentPlayerEntity == null ? null : currentPlayerEntity.LogIds()) + " to right player: " + GetRightPlayer().LogIds() + ")"); 
		currentPlayerEntity = GetRightPlayer();
		// Waits one frame before reading the play lists and starting the replay loop.
		yield return null;
		
		Debug.Log("  right player = '" + this.GetRightPlayer().LogIds() + "', start of turn state: " + this.GetRightPlayer().startOfTurnState.LogIds() + " played card count: " + this.GetRightPlayer().playerDeck.lastPlayed.Count);
		Debug.Log("  left player = '" + this.GetLeftPlayer().LogIds() + "', start of turn state: "  + this.GetLeftPlayer().startOfTurnState.LogIds() + " played card count: " + this.GetLeftPlayer().playerDeck.lastPlayed.Count);
		this.replayPlaying = true;
		
		Debug.Log("Plays to replay=" + this.GetRightPlayer().playerDeck.lastPlayed.Count);
		// The count is fixed here; the break below stops after that many plays even if the list
		// changes during the loop, e.g. 3 recorded plays run i = 0, 1, 2 and then stop. An empty
		// list skips the loop entirely.
		int maxCount = this.GetRightPlayer().playerDeck.lastPlayed.Count;

		int i = 0;
		
		while (i < this.GetRightPlayer().playerDeck.lastPlayed.Count)
		{
			Debug.Log("  opponent replay, play card: " + this.GetRightPlayer().playerDeck.lastPlayed[i].name + " Index: " + i);

			this.visuals.ResetAiCard();
			this.uiHandler.SetAICard(this.GetRightPlayer().playerDeck.lastPlayed[i], this.GetRightPlayer().playerDeck.lastPlayedWasDiscard[i]);
			
			// lastPlayedWasDiscard is read at the same index, so it must stay aligned with
			// lastPlayed.
			if (this.GetRightPlayer().playerDeck.lastPlayedWasDiscard[i])
			{
				this.CardDiscarded(this.GetRightPlayer().startOfTurnState, this.GetLeftPlayer().startOfTurnState, this.GetRightPlayer().playerDeck.lastPlayed[i], this.cardHandler.AICard, this.uiHandler.player2Info, this.uiHandler.player1Info, -1);
			}
			else
			{
				this.CardPlayed(this.GetRightPlayer().startOfTurnState, this.GetLeftPlayer().startOfTurnState, this.GetRightPlayer().playerDeck.lastPlayed[i], this.cardHandler.AICard, this.uiHandler.player2Info, this.uiHandler.player1Info, -1);
			}
			// Waits for each card's visuals to finish before the next play; in speed mode the wait
			// is skipped.
			while(this.visualsPlaying)
			{
				if(this.visuals.speedMode)
				{
					break;
				}
				yield return null;
			}
			
			// Also waits for any AI card effect animation when that singleton exists.
			if (AICardEffect.instance != null)
			{
	        	while (AICardEffect.instance.aiEffectPlaying)
				{
	        	    yield return null;
				}
			}
			if ((i + 1) == maxCount)
			{
				break;
			}
			
			i += 1;
		}
		this.replayPlaying = false;
		// The side fields are re-read from the virtual getters so overriding subclasses can swap
		// in different entities after the replay.
		this.leftPlayer = this.GetLeftPlayer();
		this.rightPlayer = this.GetRightPlayer();
		Debug.Log("DoOpponentReplay finished,  set current player  = " + currentPlayerEntity.LogIds() + " to left player id: " + leftPlayer.LogIds() + ")"); 
		currentPlayerEntity = leftPlayer; 
		
		Debug.Log("Done opponent replay... current round is " + this.gameState.round);
		this.StartOfThisPlayersTurn(leftPlayer);
		// Only VersusGameMode awards round gems here, and only from round 2 onward; other modes
		// always pass false.
		if (this is VersusGameMode) 
		{
			this.StartOfRoundRefresh(leftPlayer, (this.gameState.round >= 2));
		}
		else
		{
			this.StartOfRoundRefresh(leftPlayer, false);
		}
	}
	
	/// <summary>
	/// No range check; idx must be a valid index into the left player's handCards.
	/// </summary>
	public Card GetHumanCardAt(int idx)
	{
		return this.leftPlayer.playerDeck.handCards[idx];	
	}

	/// <summary>
	/// Returns null when the card can't be afforded, after PreventPlay blocks it; otherwise it
	/// returns the card now at cardIdx, or null if the hand has shrunk below it.
	/// </summary>
	public Card HumanPlayedCard(int cardIdx)
	{
		if (!this.leftPlayer.CanAfford(this.leftPlayer.playerDeck.handCards[cardIdx]))
        {
			Debug.LogError("Cannot afford");
			GameMain.instance.PreventPlay(cardIdx);
			return null;
        }
		this.visuals.CancelGemAnimation(this.leftPlayer);
		CardHandler.instance.SetPlayedCardIndex(cardIdx);
		if (this.CardPlayed(this.leftPlayer, this.rightPlayer, 
							this.leftPlayer.playerDeck.handCards[cardIdx],
							this.cardHandler.playerHandCards[cardIdx],
							this.uiHandler.player1Info, this.uiHandler.player2Info, cardIdx))
		{
			// The HumanPlayMade hook runs only when CardPlayed accepted the play.
			this.HumanPlayMade(this.leftPlayer.playerDeck.handCards[cardIdx], false);
		}
		// With 4 cards in hand, index 3 passes (4 >= 4) and index 4 returns null.
		if (this.leftPlayer.playerDeck.cardsInHand.Count >= (cardIdx + 1))
        {
			return this.leftPlayer.playerDeck.handCards[cardIdx];
		}
		return null;
	}

	/// <summary>
	/// Unlike playing, discarding has no affordability check, and the hook runs before the discard
	/// so it receives the card still at cardIdx.
	/// </summary>
	public Card HumanDiscardedCard(int cardIdx)
	{
		this.visuals.CancelGemAnimation(this.leftPlayer);
		CardHandler.instance.SetPlayedCardIndex(cardIdx);
        this.HumanPlayMade(this.leftPlayer.playerDeck.handCards[cardIdx], true);
		this.CardDiscarded(this.leftPlayer, this.rightPlayer, this.leftPlayer.playerDeck.handCards[cardIdx],
							this.cardHandler.playerHandCards[cardIdx],
							this.uiHandler.player1Info, this.uiHandler.player2Info, cardIdx);
		if (this.leftPlayer.playerDeck.cardsInHand.Count >= (cardIdx + 1))
        {			
			return this.leftPlayer.playerDeck.handCards[cardIdx];		
		}
		return null;
	}

	protected virtual void HumanPlayMade(Card c, bool isDiscard)
	{
	}

	protected virtual void OpponentPlayMade(Card c, bool isDiscard)
	{
	}

	/// <summary>
	/// All three must hold: no animation running, it is the left player's turn, and input has not
	/// been blocked.
	/// </summary>
	public bool CanHumanPlay()
	{
		return !this.visualsPlaying && this.HumanTurn() && this.humanCanPlay;
	}
	
	/// <summary>
	/// Compares GUIDs, so currentPlayerEntity must already be set or this throws.
	/// </summary>
	public virtual bool HumanTurn()
	{		
		return (currentPlayerEntity.playerGUID == leftPlayer.playerGUID);
	}

	public bool CanHumanAfforCard(Card c)
	{		// convenience method
		return this.leftPlayer.CanAfford(c);
	}

	protected virtual IEnumerator PlayLeftTurnWhenReady()
	{
        yield break;
    }
	
	/// <summary>
	/// Applies a play immediately and returns true while its animation continues in a coroutine;
	/// returns false without changing state if visuals are busy or the card would destroy the
	/// player's own castle.
	/// </summary>
	protected bool CardPlayed(PlayerEntity currPlayer, PlayerEntity opponentPlayer, Card card, CardInfo cardVisuals, PlayerInfo playerVisuals, PlayerInfo opponentVisuals, int idx = -1)
	{
		if (this.visualsPlaying)
		{
			return false;
		}
		if (!currPlayer.SafeToPlayCard(card))
        {
			cardVisuals.gameObject.SendMessage("ResetCard");
			CardPopupMenu.instance.SendMessage("HidePopup", true);
            this.dialog.ShowOk("Cannot do that!", "You cannot play a card that will destroy your own Castle!", string.Empty, null, false, false, true);			
			return false;
        }
		
		SetVisualsPlaying(true, true);
		SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_Card, SoundManager.SoundType.GUISounds);
		// The opponent's wall is recorded before ApplyCard changes it, so the visuals can compare
		// before and after.
		NewVisualsCoordinator.instance.OppositeWallBeforeEffect = opponentPlayer.wall;
		// PlayCard's result decides whether the same player gets another play once the visuals
		// finish.
		bool playAgain = currPlayer.PlayCard(card, idx);
		this.ApplyCard(currPlayer, opponentPlayer, card);
		Card drawnCard = null;
		
		this.StartCoroutine(this.CardPlayedVisuals(currPlayer, opponentPlayer, cardVisuals, playAgain, playerVisuals, opponentVisuals, drawnCard, card));
		return true;
	}

	private bool ShouldPlayCard(PlayerEntity currPlayer, Card card, int index)
	{
		if (this.visualsPlaying)
		{
			return false;
        }
		if (!currPlayer.SafeToPlayCard(card))
        {
			GameMain.instance.PreventPlay(index);
            return false;
        }
		return true;
	}
	
	/// <summary>
	/// Disables the card's collider while the animation runs so it can't be clicked again, then
	/// chooses between an extra play and ending the turn.
	/// </summary>
	private IEnumerator CardPlayedVisuals(PlayerEntity currPlayer, PlayerEntity opponentPlayer, CardInfo cardVisuals, bool playAgain, PlayerInfo playerVisuals, PlayerInfo opponentVisuals, Card drawnCard, Card playedCard)
	{
		((BoxCollider) cardVisuals.GetComponent<BoxCollider>()).enabled = false;
		if (currPlayer.isLocalHuman)
		{
			cardVisuals.freshlyDrawn = true;
		}
		// The outcome is computed before the animation so the visuals can be told whether this
		// play won the game.
		GameOverConditions playResult = this.PlayerWon(currPlayer, opponentPlayer);
		bool gameWon = playResult == GameOverConditions.WIN;
		bool gameOver = (playResult == GameOverConditions.WIN || playResult == GameOverConditions.LOSE);
		yield return this.StartCoroutine(this.visuals.CardPlayedVisuals(currPlayer, opponentPlayer, cardVisuals, playAgain, drawnCard, playedCard, this.gameState, gameWon));
		Debug.LogError("Back to NewAbstractGameHandler CardPlayedVisuals");
		((BoxCollider) cardVisuals.GetComponent<BoxCollider>()).enabled = true;
		// An empty hand cancels any extra play, since there is nothing left to play.
		if (currPlayer.playerDeck.cardsInHand.Count <= 0)
        {
			playAgain = false;
        }

		if (playAgain)
		{
			if (GameMain.instance.awardGemsOnExtraTurn)
			{
				currPlayer.AwardResources();
                visuals.PlayGemAnimation(currPlayer);
			}
			visuals.UpdateCardVisualStates(this.cardHandler.playerHandCards, this.leftPlayer.playerDeck.handCards, this.leftPlayer, this.gameState);
			if (playResult != GameOverConditions.NA)
			{
				GameMain.instance.gameFinished = true;
			}

			// On an extra play the same side's next-turn coroutine is started here, which is why
			// EndTurn does not transfer control when extraTurn is true.
			if (currPlayer == this.rightPlayer)
            {
				this.StartCoroutine(this.PlayRightTurnWhenReady());
            }
			else
			{
				this.StartCoroutine(this.PlayLeftTurnWhenReady());
            }
		}
		if (currPlayer.isLocalHuman)
		{
			UIHandler.instance.UpdateCardsLeft(currPlayer, opponentPlayer);
		}
		else
		{
			UIHandler.instance.UpdateCardsLeft(opponentPlayer, currPlayer);
		}

		// The hand is refilled and the banner switched only when the turn really ends.
		if (!playAgain)
        {
			yield return this.StartCoroutine(this.CheckForFullHand(currPlayer, gameOver));
			this.visuals.SwitchBanner(opponentPlayer);
		}
		else
		{
			Debug.LogError("NOT Checking for full hand, play again");
		}

		// During replay EndTurn is skipped; DoOpponentReplay itself hands control back once the
		// loop ends.
		if (!this.replayPlaying)
		{
			this.EndTurn(currPlayer, opponentPlayer, playAgain);
		}
		this.visuals.FinishPlaying(currPlayer.isLocalHuman, playAgain);
	}

	/// <summary>
	/// Tops the hand up to 5 cards only when drawCardOnExtraTurn is off and the game is not over;
	/// with the flag on, no cards are drawn here.
	/// </summary>
	private IEnumerator CheckForFullHand(PlayerEntity currPlayer, bool gameOver)
    {
		if (!GameMain.instance.drawCardOnExtraTurn && !gameOver)
		{
            while (currPlayer.playerDeck.cardsInHand.Count < 5)
            {
                currPlayer.DrawCard();
            }
			
            Debug.LogError("now play draw card visuals");
            if (currPlayer.isLocalHuman)
            {
				// Each recorded played index gets one draw animation, in order, and the list is
				// cleared only after all have run.
				foreach (int idx in CardHandler.instance.allPlayedCardIdxs)
				{
					yield return this.StartCoroutine(visuals.DrawCardToFill(idx, currPlayer, gameState));
				}
				CardHandler.instance.allPlayedCardIdxs.Clear();
            }
            else
            {
                yield return StartCoroutine(AICardEffect.instance.DrawCardsToFill());
            }
			
		}
		// On game over the recorded indices are dropped so they don't carry into later draw
		// animations.
		if (gameOver)
		{
			CardHandler.instance.allPlayedCardIdxs.Clear();
		}
	}
	
	/// <summary>
	/// Unlike CardPlayed there is no visualsPlaying or castle-safety guard; the discard is applied
	/// and animated at once.
	/// </summary>
	protected void CardDiscarded(PlayerEntity currPlayer, PlayerEntity opponentPlayer, Card card, CardInfo cardVisuals, PlayerInfo playerVisuals, PlayerInfo opponentVisuals, int idx = -1)
	{
		this.SetVisualsPlaying(true, true);
		SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_Card, SoundManager.SoundType.GUISounds);
		
		currPlayer.DiscardCard(card, idx);
		Card drawnCard = null;
		Debug.Log("Card Discarded, opponent player is " + opponentPlayer.LogIds());
		this.StartCoroutine(this.CardDiscardedVisuals(currPlayer, opponentPlayer, card, cardVisuals, drawnCard));
	}
	
	/// <summary>
	/// Locks the card's collider for the animation; a discard always ends the turn, never granting
	/// an extra play.
	/// </summary>
	private IEnumerator CardDiscardedVisuals(PlayerEntity currPlayer, PlayerEntity opponentPlayer, Card card, CardInfo cardVisuals, Card drawnCard)
	{		
		if (currPlayer.isLocalHuman)
		{
			cardVisuals.freshlyDrawn = true;
		}
		((BoxCollider) cardVisuals.GetComponent<BoxCollider>()).enabled = false;
		yield return this.StartCoroutine(this.visuals.CardDiscardedVisuals(currPlayer, opponentPlayer, card, cardVisuals, drawnCard, this.gameState));
		((BoxCollider) cardVisuals.GetComponent<BoxCollider>()).enabled = true;

		if (currPlayer.isLocalHuman)
		{
			UIHandler.instance.UpdateCardsLeft(currPlayer, opponentPlayer);
		}
		else
		{
			UIHandler.instance.UpdateCardsLeft(opponentPlayer, currPlayer);
		}

		// PlayerWon is evaluated twice here, and each evaluation that finds a destroyed tower
		// updates AIHandler's counters.
		bool gameOver = this.PlayerWon(currPlayer, opponentPlayer) == GameOverConditions.WIN || this.PlayerWon(currPlayer, opponentPlayer) == GameOverConditions.LOSE;
		
		yield return this.StartCoroutine(this.CheckForFullHand(currPlayer, gameOver));
		this.visuals.SwitchBanner(opponentPlayer);
		if (!this.replayPlaying)
        {
			this.EndTurn(currPlayer, opponentPlayer);
		}
		this.visuals.FinishPlaying(currPlayer.isLocalHuman, false);
	}

	/// <summary>
	/// humanCanPlay ends up true only when playing is false and humansTurn is true; the fan button
	/// follows the same rule, e.g. (false, false) disables both.
	/// </summary>
	public void SetVisualsPlaying(bool playing, bool humansTurn = true)
	{
		this.visualsPlaying = playing;
		this.humanCanPlay = !this.visualsPlaying;
		if (playing)
		{
			CardHandler.instance.SetFanButtonEnabled(false);
		}
		else
		{
			CardHandler.instance.SetFanButtonEnabled(humansTurn);
		}
		if (!humansTurn)
		{
			this.humanCanPlay = false;
		}
		else
		{
		}
	}

	/// <summary>
	/// Reports from thisGuyWin's view; its own tower is checked first, so if both towers are at or
	/// below 0 the result is LOSE. Each call that finds a destroyed tower also increments one
	/// AIHandler counter when that singleton exists.
	/// </summary>
	public GameOverConditions PlayerWon(PlayerEntity thisGuyWin, PlayerEntity againstThisGuy)
	{
		if (thisGuyWin.tower <= 0)
		{
			if (thisGuyWin.playerDeck.lastPlayed.Count > 0)
            {
				Debug.Log(thisGuyWin.playerDeck.lastPlayed[thisGuyWin.playerDeck.lastPlayed.Count - 1].name);
            }
			thisGuyWin.Log();
			againstThisGuy.Log();
			
			if (thisGuyWin.isLocalHuman && AIHandler.instance != null)
			{
				AIHandler.instance.rightDestroyWins += 1;
			}
			else if (AIHandler.instance != null)
			{
				AIHandler.instance.leftDestroyWins += 1;
			}
			return GameOverConditions.LOSE;
        }
		if (againstThisGuy.tower <= 0)
		{
			
			if (thisGuyWin.isLocalHuman && AIHandler.instance != null)
			{
				AIHandler.instance.leftDestroyWins += 1;
			}
			else if (AIHandler.instance != null)
			{
				AIHandler.instance.rightDestroyWins += 1;
			}
			return GameOverConditions.WIN;
        }
		return GameOverConditions.NA;
	}
	
	/// <summary>
	/// Applies each effect of the card in order, to the player who played it or to the opponent
	/// according to the effect's party; showVisuals false changes state without queuing shakes or
	/// animations.
	/// </summary>
	public void ApplyCard(PlayerEntity playedBy, PlayerEntity playedAgainst, Card card, bool showVisuals = true)
	{
		int maxWall = 40;
		int maxTower = 40;

		for (int i = 0; i < card.monsterEffects.Count; i++)
		{
			int actionDirection = 1;
			if (card.monsterEffects[i].action == ActionType.Subtract)
			{
				actionDirection = -1;
			}
			// Subtract flips the sign, e.g. quantity 5 with Subtract gives magnitude -5.
			int magnitude = card.monsterEffects[i].quantity * actionDirection;
			if (card.monsterEffects[i].party == Party.Player)
			{
				switch (card.monsterEffects[i].resourceType)
				{
					case ResourceType.Gems:
						// Gems and magic are clamped to 0..1000, tower and wall to 0..40, e.g.
						// tower 38 plus 5 becomes 40.
						playedBy.gems = Mathf.Clamp(playedBy.gems + magnitude, 0, 1000);
						break;
					case ResourceType.Health:
						if (showVisuals)
						{
							this.visuals.QueueCameraShake();
						}
						// For Add and Subtract both branches pass the unsigned quantity to
						// ApplyDamage: Add has magnitude 5, Subtract has magnitude -5 so
						// -magnitude is 5.
						if (card.monsterEffects[i].action == ActionType.Add)
                		{
                    		playedBy.ApplyDamage(magnitude);
                		}
						else
						{
						    playedBy.ApplyDamage(-magnitude);
						}
						break;
					case ResourceType.Magic:
						playedBy.magic = Mathf.Clamp(playedBy.magic + magnitude, 0, 1000);
						if (showVisuals)
						{
						    this.visuals.QueueMagicLevelAnim(playedBy, magnitude);
						}
						break;
					case ResourceType.Tower:
						// Tower and wall shake the camera only when they go down; health effects
						// always shake.
						if (magnitude < 0 && showVisuals)
						{
							this.visuals.QueueCameraShake();
						}
						playedBy.tower = Mathf.Clamp(playedBy.tower + magnitude, 0, maxTower);
						break;
					case ResourceType.Wall:
						if (magnitude < 0 && showVisuals)
						{
							this.visuals.QueueCameraShake();
						}
						playedBy.wall = Mathf.Clamp(playedBy.wall + magnitude, 0, maxWall);
						break;
				}
			}
            else
			{
				switch (card.monsterEffects[i].resourceType)
				{
					case ResourceType.Gems:
						playedAgainst.gems = Mathf.Clamp(playedAgainst.gems + magnitude, 0, 1000);
						break;
					case ResourceType.Health:
						if (showVisuals)
						{
							this.visuals.QueueCameraShake();
						}
						if (card.monsterEffects[i].action == ActionType.Add)
                        {
						    playedAgainst.ApplyDamage(magnitude);
						}
						else
						{
							playedAgainst.ApplyDamage(-magnitude);
						}
						break;
					case ResourceType.Magic:
						playedAgainst.magic = Mathf.Clamp(playedAgainst.magic + magnitude, 0, 1000);
						if (showVisuals)
						{
							this.visuals.QueueMagicLevelAnim(playedAgainst, magnitude);
						}
						break;
					case ResourceType.Tower:
						if (magnitude < 0 && showVisuals)
						{
							this.visuals.QueueCameraShake();
						}
						playedAgainst.tower = Mathf.Clamp(playedAgainst.tower + magnitude, 0, maxTower);
						break;
					case ResourceType.Wall:
						if (magnitude < 0 && showVisuals)
						{
							this.visuals.QueueCameraShake();
						}
						playedAgainst.wall = Mathf.Clamp(playedAgainst.wall + magnitude, 0, maxWall);
						break;
				}
			}
		}
		
	}

	/// <summary>
	/// Runs once per finished turn, extra turns included, so round counts plays rather than full
	/// rounds.
	/// </summary>
	protected void EndTurn(PlayerEntity prevPlayer, PlayerEntity nextPlayer, bool extraTurn = false)
	{
		this.gameState.round += 1;
		this.visuals.UpdateRound(this.gameState.round);
		// The debug AI info always gets whichever of the two players is not the local human.
		this.visuals.UpdateDebugAiInfo(!prevPlayer.isLocalHuman ? prevPlayer : nextPlayer);
		GameOverConditions gameOverState = this.PlayerWon(prevPlayer, nextPlayer);
		
		// A decided game reports completion, sets gameFinished and waits for end-game visuals
		// instead of passing the turn.
		if (gameOverState != GameOverConditions.NA)
        {
			GameMain.instance.SendGameCompleteFlurryEvent(gameOverState == GameOverConditions.WIN, prevPlayer.isLocalHuman);
			GameMain.instance.gameFinished = true;
			
			this.StartCoroutine(this.WaitForEndGameVisuals(prevPlayer, nextPlayer, gameOverState));
		}
		else
		{
			// On an extra turn no transfer happens because CardPlayedVisuals has already started
			// the same side's next turn.
			if (!extraTurn)
			{
				this.TransferControlToNextPlayer(nextPlayer);
			}
		}
	}
	
	/// <summary>
	/// Runs the win sequence with the given players without checking any tower.
	/// </summary>
	public void FakeWin(PlayerEntity prevPlayer, PlayerEntity nextPlayer)
    {
		this.StartCoroutine(this.WaitForEndGameVisuals(prevPlayer, nextPlayer, GameOverConditions.WIN));
    }
	
	/// <summary>
	/// Zeroes the left tower so the LOSE branch's tower checks see a destroyed castle; the
	/// parameters are ignored in favour of the stored sides.
	/// </summary>
	public void FakeLose(PlayerEntity prevPlayer, PlayerEntity nextPlayer)
    {
		this.leftPlayer.tower = 0;
		this.StartCoroutine(this.WaitForEndGameVisuals(this.leftPlayer, this.rightPlayer, GameOverConditions.LOSE));
	}

	/// <summary>
	/// Waits briefly, then works out the result from the local human's view, which can differ from
	/// gameOverState, which is from prevPlayer's view.
	/// </summary>
	private IEnumerator WaitForEndGameVisuals(PlayerEntity prevPlayer, PlayerEntity nextPlayer, GameOverConditions gameOverState)
	{	   
		yield return new WaitForSeconds(0.1f);
		// A tie or no result skips the end-game visuals and goes straight to HandleGameFinished.
		if (gameOverState == GameOverConditions.TIE || gameOverState == GameOverConditions.NA)
        {
			yield return new WaitForSeconds(0.1f);
            this.HandleGameFinished(prevPlayer, nextPlayer, gameOverState, false);
        }
		else
        {
			bool gameDecidedOnReplay = false;
				
			GameOverConditions playerGameOver = GameOverConditions.WIN;
			if (prevPlayer.isLocalHuman)
			{                   
                gameDecidedOnReplay = false;
				if (nextPlayer.tower <= 0)
                {
					playerGameOver = GameOverConditions.WIN; // we dead enemy 1st / last card
                }
                else if (prevPlayer.tower <= 0)
                {
					playerGameOver = GameOverConditions.LOSE;
                }
                else if ((prevPlayer.playerDeck.cardsInDeck.Count + prevPlayer.playerDeck.cardsInHand.Count) == 0)
                {
					playerGameOver = GameOverConditions.LOSE;
                }
			}
			// When the non-human made the last play the game was decided on replay, so the roles
			// flip: nextPlayer is the human, and its destroyed tower or empty deck and hand means
			// LOSE.
			if (!prevPlayer.isLocalHuman)
			{                   
                gameDecidedOnReplay = true;
				if (nextPlayer.tower <= 0)
                {
					playerGameOver = GameOverConditions.LOSE; // we dead 1st turn
                }
                else if (prevPlayer.tower <= 0)
                {
					playerGameOver = GameOverConditions.WIN; // enemy dead, second winner! yay!
                }
                else if ((nextPlayer.playerDeck.cardsInDeck.Count + nextPlayer.playerDeck.cardsInHand.Count) == 0)// say boo, we lost
                {
					playerGameOver = GameOverConditions.LOSE; // we out of cards card!
                }
			}

			TitleDropdown.instance.Show(playerGameOver == GameOverConditions.WIN);
			yield return this.StartCoroutine(this.visuals.PlayEndGameVisuals(playerGameOver));
            // HandleGameFinished receives the original gameOverState, not the recomputed
            // playerGameOver.
            this.HandleGameFinished(prevPlayer, nextPlayer, gameOverState, gameDecidedOnReplay);
        }
	}

	/// <summary>
	/// Started by CardPlayedVisuals when the right player earns an extra play.
	/// </summary>
	protected abstract IEnumerator PlayRightTurnWhenReady();
	protected abstract void HandleGameFinished(PlayerEntity prevPlayer, PlayerEntity nextPlayer, GameOverConditions gameOverState, bool fromReplay = false);
     
	/// <summary>
	/// Called from EndTurn when the game continues and the turn was not an extra one.
	/// </summary>
	protected abstract void TransferControlToNextPlayer(PlayerEntity nextPlayer);
}
