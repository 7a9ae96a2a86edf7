/*
 * Runs a turn-by-turn versus game against a remote opponent. StartGame either resumes from saved
 * game bytes or loads defaults. It maps the local user to the left player by comparing the user
 * UUID with the game's UuidOne. Then it decides from round parity whether to replay the opponent's
 * moves or wait. Turns passing to the right player submit the state to the server.
 * HandleGameFinished either submits a locally decided end or shows the result of an
 * already-finished game.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VersusGameMode : NewAbstractGameHandler {

	/// <summary>
	/// While true, GameSubmitted returns early, so OnRightPlayersTurn is not raised for a game with
	/// no saved bytes.
	/// </summary>
	protected bool isFreshGameForRandom = true;
	/// <summary>
	/// Set in Awake; the most recently woken instance wins.
	/// </summary>
	public static VersusGameMode instance = null;

	public string newMultiSessionUUID;
	void Awake()
	{
	   instance = this;
	}
	
	void Start () {
		base.Start();
		// Each Start adds another subscription to this static event.
		VersusGameOver.OnGameSubmitted += GameSubmitted;
	}
	public delegate void RightPlayersTurn(BSGame game, PlayerEntity rightPlayer, PlayerEntity leftHuman, GameStateManager state);
	/// <summary>
	/// Starts as an empty handler so GameSubmitted can invoke it with no null check.
	/// </summary>
	public static VersusGameMode.RightPlayersTurn OnRightPlayersTurn = delegate(BSGame a, PlayerEntity b, PlayerEntity c, GameStateManager d)
		{
			return;
		};
	

		/// <summary>
		/// Order matters: the UI and state are loaded first, then players are named, then a
		/// finished game exits early. Visuals play after that. Last comes the turn decision and the
		/// Photon start.
		/// </summary>
		public override void StartGame()
		{
			newMultiSessionUUID = null;
			base.StartGame();

			Debug.LogError("VersusGameMode - set default avatar");

			
			uiHandler.InitializeUI(true);
			
			// Non-null bytes mean a resumed game, so both fresh flags are cleared.
			byte[] bytes = GameState.instance.GetByteData();
			if (bytes != null)
			{
				Debug.Log("Found game bytes:" +bytes.Length);
				gameState.bytesNew = bytes;
				isFreshGame = false;
				isFreshGameForRandom = false;
			}
			else
			{
				Debug.Log("Bytes is null, must be new game");
				//if the game is new, we dont need to "replay" opponent move from bytes given to us.
				//because that IS the game we want.
				isFreshGame = true;
				isFreshGameForRandom = true;
				gameState.loadDefaults();

				// The event name follows the login kind, checked as Facebook, email, then guest.
				// If none match, nothing is logged.
				if(NewMainMenu.instance != null) {
					if(LoginManager.instance.IsLoggedInFb()) {
						StatsTracking.logEvent("facebookGameStarted");
					} else if(LoginManager.instance.IsLoggedInEmail()) {
						StatsTracking.logEvent("emailGameStarted");
					} else if(LoginManager.instance.IsLoggedInGuest()) {
						StatsTracking.logEvent("guestGameStarted");
					}
				} else {
					if(LoginManager.instance.IsLoggedInFb()) {
						StatsTracking.logEvent("facebookGameStarted");
					} else if(LoginManager.instance.IsLoggedInEmail()) {
						StatsTracking.logEvent("emailGameStarted");
					} else if(LoginManager.instance.IsLoggedInGuest()) {
						StatsTracking.logEvent("guestGameStarted");
				}
			}
			}
			uiHandler.player1Info.UpdateName(KeychainPrefs.GetString(DataKeys.USER_NAME_KEY));
			// The right player is always the remote side. With an existing game only its name is
			// known, so both GUIDs get a placeholder.
			rightPlayer = GetRightPlayer();
			rightPlayer.startOfTurnState.isLocalHuman = false;
			rightPlayer.playerId = "Opponent";
		if (GameState.multiplayerSession != null && GameState.multiplayerSession.Game != null)
		{
			rightPlayer.playerId = GameState.multiplayerSession.Game.OtherName;
			rightPlayer.startOfTurnState.playerId = GameState.multiplayerSession.Game.OtherName;
			rightPlayer.playerGUID = "notsetyet";
			rightPlayer.startOfTurnState.playerGUID = "notsetyet";
		}
		else if (GameState.multiplayerSession != null && GameState.multiplayerSession.Opponent != null)
		{
			rightPlayer.playerId = GameState.multiplayerSession.Opponent.Name;
			rightPlayer.startOfTurnState.playerId = GameState.multiplayerSession.Opponent.Name;
			// With only an opponent record, the live GUID is the opponent's Uuid while the
			// start-of-turn copy keeps the placeholder.
			rightPlayer.playerGUID = GameState.multiplayerSession.Opponent.Uuid;
			rightPlayer.startOfTurnState.playerGUID = "notsetyet";
		}
			uiHandler.player2Info.UpdateName(KeychainPrefs.GetString(DataKeys.CURRENT_OPPONENT_NAME));
			
			leftPlayer = GetLeftPlayer();
			
			// The left player and its start-of-turn copy both get the local name, Uuid and human
			// flag.
			leftPlayer.playerId = KeychainPrefs.GetString(DataKeys.USER_NAME_KEY);
			leftPlayer.playerGUID = BSUserManager.Instance.CurrentUser.Uuid;
			
		    leftPlayer.isLocalHuman = true;
			leftPlayer.startOfTurnState.isLocalHuman = true;
			leftPlayer.startOfTurnState.playerId = KeychainPrefs.GetString(DataKeys.USER_NAME_KEY);
			leftPlayer.startOfTurnState.playerGUID = BSUserManager.Instance.CurrentUser.Uuid;
			
			if (GameState.multiplayerSession != null && GameState.multiplayerSession.Game != null) //from an existing game
			{
				// For a game already over or marked finished, the result is shown with fromReplay
				// true, so nothing is submitted again.
				if (GameState.multiplayerSession.Game.IsGameOver() || GameState.multiplayerSession.Game.tempMarkedFinished)
				{
					Debug.Log("Game state status = " + GameState.multiplayerSession.Game.Status + ", thus game over");
					GameOverConditions condition = PlayerWon(leftPlayer, rightPlayer);
					HandleGameFinished(leftPlayer, rightPlayer, condition, true);
					
					return;
					
				}
			}
			
			// gameState.round counts single turns, so integer division shows full rounds: round 5
			// displays "Round: 2".
			uiHandler.roundCount.text = "Round: " + gameState.round/2;
			
			Debug.LogError("VersusGameMode - UpdateCardVisualStates");
			visuals.UpdateCardVisualStates(cardHandler.playerHandCards, leftPlayer.playerDeck.handCards, leftPlayer, gameState);
			
			// Dereferences GameState.multiplayerSession without a null check, so a session must
			// exist here. Starting visuals play only for a new game or on the local turn.
			if(GameState.multiplayerSession.Game == null ||  GameState.multiplayerSession.Game.IsMyTurn()) {
				visuals.PlayStartingVisuals(cardHandler.playerHandCards, leftPlayer.playerDeck.handCards, leftPlayer, gameState, GameState.multiplayerSession.Game == null);
			}
			GameMain.HideWaiting();

			base.Start();
			visuals.PlayResourceUpdateEffects(leftPlayer, gameState.winCond, false, true, true);
			visuals.PlayResourceUpdateEffects(rightPlayer, gameState.winCond, false, true, true);
			
			if(!isFreshGame) {
				bool isUUIDOne = BSUserManager.Instance.CurrentUser.Uuid == GameState.multiplayerSession.Game.UuidOne;
				bool isEvenRound = GameState.instance.GetCurrentRound() % 2 == 0;
				
				// Player one moves on even rounds and player two on odd ones. For the UuidOne
				// user, round 4 is their turn and round 5 is not.
				bool isMyTurn = (isUUIDOne && isEvenRound) || (!isUUIDOne && !isEvenRound);				
				
				if(isMyTurn) {
					// The start-of-turn state is shown first; DoReplay then animates the
					// opponent's moves after OK is pressed.
					visuals.PlayResourceUpdateEffects(leftPlayer.startOfTurnState, gameState.winCond, false, true, true);
					visuals.PlayResourceUpdateEffects(rightPlayer.startOfTurnState, gameState.winCond, false, true, true);
					
					Debug.Log("Show 'opponent played' dialog, called on start game");
					GenericDialog.OnYesClicked callback = new GenericDialog.OnYesClicked(DoReplay);

					dialog.ShowOk("Opponent Played!",
						"Your opponent has played their cards!",
						"Ok", callback, false, false, false);
					
					SoundManager.GetInstance.PlaySoundFromResources("Sounds/Arcomage/harp", SoundManager.SoundType.GUISounds);
					
				}
				else {
					
					GameMain.ShowWaiting();
					Debug.LogError("VersusGameMode - set curr player " + (currentPlayerEntity == null ? null : currentPlayerEntity.LogIds())  + " to right player " + rightPlayer.LogIds());
					
					// The opponent is still to move, so control goes to the right player and
					// GameSubmitted may raise OnRightPlayersTurn.
					currentPlayerEntity = rightPlayer;
					GameSubmitted();
					currentPlayerEntity = rightPlayer;
				}
			}
			else {
				// In a new game the local player moves first.
				StartOfRoundRefresh(leftPlayer, false);
			}
			VersusPhotonManager.instance.StartPhoton(this);
		}

	public override bool HumanTurn()
	{
		// False while no current player is set; comparison is by GUID, not by object.
		return (currentPlayerEntity != null && currentPlayerEntity.playerGUID == leftPlayer.playerGUID);
	}

	protected override void StartOfThisPlayersTurn(PlayerEntity currentPlayer)
	{
	}

	private void PlayerTimerRanOut()
	{
		Debug.LogError("Player timer ran out!!");
	}

	private void OpponentTimerRanOut()
	{
		Debug.LogError("Opponent timer ran out!!");
	}

	protected override void HumanPlayMade(Card c, bool isDiscard)
	{
		
	}
	
	protected override void OpponentPlayMade(Card c, bool isDiscard)
	{
		// Only random games hide the opponent's timer.
		if (GameState.multiplayerSession == null || GameState.multiplayerSession.Game == null || !GameState.multiplayerSession.Game.RandomGame) { return; }
		Debug.LogError("opponent played, hide timer!");
		RoundTimerDisplay.opponentTimer.HideTimer(true, true);
	}
	
	private IEnumerator TimerOutGameOver(GameOverConditions gameStatus)
	{
		Debug.LogError("Force a game over to be submitted!!");
		yield return null;
	}

	/// <summary>
	/// Stores the received bytes and names the player slots from CurrPlayerIsP1. On the local turn
	/// it hides the opponent timer and offers the replay dialog; otherwise it shows the waiting
	/// screen.
	/// </summary>
	public void SetupPlayers(bool localHumansTurn, byte[] gameStateData)
	{		
		gameState.bytesNew = gameStateData;
		Debug.Log("VersusGameMode.SetupPlayer - local players turn? " + localHumansTurn);
		if (CurrPlayerIsP1())
		{
			gameState.playerEntity1.playerId = BSUserManager.Instance.CurrentUser.Name;
			gameState.playerEntity1.isLocalHuman = true;
			
			if (GameState.multiplayerSession != null && GameState.multiplayerSession.Game != null)
			{
				gameState.playerEntity2.playerId = GameState.multiplayerSession.Game.OtherName;
			}
			else
			{
				gameState.playerEntity2.playerId = "Opponent";
			}
		}
		else
		{
			gameState.playerEntity2.playerId = BSUserManager.Instance.CurrentUser.Name;
			gameState.playerEntity2.isLocalHuman = true;
			
			if (GameState.multiplayerSession != null && GameState.multiplayerSession.Game != null)
			{
				gameState.playerEntity1.playerId = GameState.multiplayerSession.Game.OtherName;
			}
			else
			{
				gameState.playerEntity1.playerId = "Opponent";
			}
		}
		
		if(localHumansTurn) {
			OpponentPlayMade(null, false);
			
			Debug.Log("Show 'opponent played' dialog on SetupPlayer (called from photon update)");
			GenericDialog.OnYesClicked callback = new GenericDialog.OnYesClicked(DoReplay);

			dialog.ShowOk("Opponent Played!",
						"Your opponent has played their cards!",
						"Ok", callback, false, false, false);
			SoundManager.GetInstance.PlaySoundFromResources("Sounds/Arcomage/harp", SoundManager.SoundType.GUISounds);
		}
		else {
			GameMain.ShowWaiting();
		}
	}

	private bool CurrPlayerIsP1()
	{
		bool returnBool = true;
		// With no game yet the local user is treated as player one. multiplayerSession itself must
		// be non-null.
		if (GameState.multiplayerSession.Game != null)
		{
			//if player one is me.
			returnBool = BSUserManager.Instance.CurrentUser.Uuid == GameState.multiplayerSession.Game.UuidOne;
		}
		
		return returnBool;
	}
	
	/// <summary>
	/// Mirrors GetRightPlayer, so the two always return different entities.
	/// </summary>
	protected override PlayerEntity GetLeftPlayer()
	{
		if (CurrPlayerIsP1())
		{
			return gameState.playerEntity1;
		}
		else
		{
			return gameState.playerEntity2;
		}
	}
	
	protected override PlayerEntity GetRightPlayer()
	{
		if (CurrPlayerIsP1())
		{
			return gameState.playerEntity2;
		}
		else
		{
			return gameState.playerEntity1;
		}
	}
	
	private void DoReplay()
	{
		StartCoroutine(DoOpponentReplay());
	}

	/// <summary>
	/// Both wait only until visuals finish, checking once per frame.
	/// </summary>
	protected override IEnumerator PlayRightTurnWhenReady() {
		while(visualsPlaying) {
			yield return null;
		}
	}
	
	protected override IEnumerator PlayLeftTurnWhenReady() {
		while(visualsPlaying) {
			yield return null;
		}
	}
	
	/// <summary>
	/// Matches by reference and returns the first index, or -1 if absent: card at hand[2] gives 2.
	/// </summary>
	private int GetCardIDFromArr(Card[] hand, Card card) {
		int counter = -1;
		for(int i = 0; i < hand.Length; i++) {
			if(hand[i] == card) {
				counter = i;
				break;
			}
		}
		return counter;
	}
	
	protected override void HandleGameFinished(PlayerEntity prevPlayer, PlayerEntity nextPlayer, GameOverConditions gameOverState, bool fromReplay = false)
	{
		Debug.LogError("VersusGameMode.HandleGameFinished - game state = " + gameOverState);

		// Read before SetGameOver, so it reflects the server's status.
		bool gameIsOver = GameState.multiplayerSession.Game.IsGameOver();

		GameState.instance.SetGameOver();
		if (!fromReplay && !gameIsOver)
		{
			// A locally decided end is submitted; localPlayerWon is true when the left player made
			// the final move.
			SubmitGameToServer(true, prevPlayer == leftPlayer);
		}
		else {
			Debug.Log("No submission, was game already over? " + gameIsOver + ", or from replay? " + fromReplay);

			// get energy for victory/defeat
			if (!gameIsOver) { // only show prize for the loser
				Debug.Log("Energy Regen -- Loss");
				if (SinglePlayerEnergyManager.Instance.CurrentEnergy < KeychainPrefs.GetInt(SinglePlayerEnergyManager.KEY_MAXENERGY, SinglePlayerConstants.energyMax)) {
					Debug.LogError("Energy Regen -- log flurry stat");
					StatsTracking.logEvent("energyEarned", "Amount", SinglePlayerConstants.mulitplayerMatchCompletionEnergyAward.ToString());
					SinglePlayerEnergyManager.Instance.EarnEnergy(SinglePlayerConstants.mulitplayerMatchCompletionEnergyAward);
					GameMain.instance.dialog.ShowOk("Energy Earned", "You earned: " + SinglePlayerConstants.mulitplayerMatchCompletionEnergyAward + " Energy\n from that multiplayer game!", "Continue", null, false, false, false);
				}
				else {
					Debug.Log("Energy Regen -- no flurry stat");
				}
			}
			// gameOverState is from the mover's side, so it is inverted when the right player
			// moved last: WIN for them shows defeat locally.
			if(prevPlayer == leftPlayer) {
				YerdyHandler.Instance.YerdyLogMultiWin((gameOverState == GameOverConditions.WIN));
				uiHandler.ShowVictoryDefeat(gameOverState == GameOverConditions.WIN, true, string.Empty, gameState, true, true, gameIsOver);
			} 
			else {
				YerdyHandler.Instance.YerdyLogMultiWin(!(gameOverState == GameOverConditions.WIN));
				uiHandler.ShowVictoryDefeat(!(gameOverState == GameOverConditions.WIN), true, string.Empty, gameState, true, true, gameIsOver);
			}
		}
	}
	
	private void SubmitGameToServer(bool gameOver, bool localPlayerWon)
	{
		Debug.LogError("Submit game to server....");
		
		// The bytes are cached as a string under the game UUID, the round is advanced and saved,
		// then VersusGameOver is told and the game list is refreshed.
		byte[] bytes = gameState.bytesNew;
		
		if (GameState.multiplayerSession != null && GameState.multiplayerSession.Game != null)
		{
			KeychainPrefs.SetString("" + GameState.multiplayerSession.Game.Uuid, gameState.GetString(bytes));
		}
		
		GameState.instance.SetCurrentRound(GameState.instance.GetCurrentRound() + 1);
		uiHandler.roundCount.text = "Round: " + ((gameState.round) / 2);
		GameState.instance.SaveByteData(bytes);
		VersusGameOver.instance.OnRoundOver(gameOver, localPlayerWon);
		
		BSGamesManager.Instance.GetGames(true);
	}
	
	protected override void TransferControlToNextPlayer(PlayerEntity nextPlayer)
	{
		Debug.Log("[VS GAME MODE]: VersusGameMode.TransferControlToNextPlayer, transfered to local human? " + (nextPlayer != rightPlayer));
		
		nextPlayer.ClearLastPlayed();

		// Passing to the right player submits the state before the turn changes.
		if(nextPlayer == rightPlayer) {
			SubmitGameToServer(false, false);
			StartOfThisPlayersTurn(rightPlayer);
		}
		
		Debug.LogError("VersusGameMode - set prev curr player (" + currentPlayerEntity.LogIds() + ") to next player " + nextPlayer.LogIds());
		currentPlayerEntity = nextPlayer;
		
		SoundManager.GetInstance.PlaySoundFromResources("Sounds/Arcomage/harp", SoundManager.SoundType.GUISounds);
		// The first transfer of a new game refreshes with false and clears isFreshGame; later
		// transfers pass true.
		StartOfRoundRefresh(currentPlayerEntity, !isFreshGame);
		if(isFreshGame) {
			isFreshGame = false;
		}
		
		visuals.UpdateCardVisualStates(cardHandler.playerHandCards, leftPlayer.playerDeck.handCards, leftPlayer, gameState);
		
		if(nextPlayer == rightPlayer) {
			GameMain.ShowWaiting();
		}
		else {
			StartCoroutine(PlayLeftTurnWhenReady());
		}
	}
	
	private void GameSubmitted()
	{
		// Raised only for resumed random games, handing the right player and state to
		// OnRightPlayersTurn subscribers.
		if(isFreshGameForRandom) {
			return;
		}
		if(GameState.multiplayerSession.Game != null && GameState.multiplayerSession.Game.RandomGame) {
			OnRightPlayersTurn(GameState.multiplayerSession.Game, rightPlayer, leftPlayer, gameState);
		}
	}
}
