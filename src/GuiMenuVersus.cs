/*
 * Fills the versus screen shown between turns. UpdateDisplay resets every round row, works out
 * both players' names and portraits (pass-and-play, passed-in opponent, game record, or defaults),
 * then writes the turn or game-over text, the next button caption and the winner frames, and
 * finally hands the portraits to InGamePortraits and clears the HUD's earned money. The button
 * callbacks play the click sound and forward to the handler stored by SetHandler, so SetHandler
 * must run before any button is pressed. In roundTimeObjects the last element is always the total
 * row and the others are rounds 1 to n-1.
 */
using UnityEngine;





public class GuiMenuVersus  : VersusMenuView{
	public UIButton backButton;
	public GameObject gameMenuHandler;

	public UILabel playerLabel;
	public UITextureHelper playerPortrait;
	public UIWidgetHelper playerWinGroup;

	public UILabel opponentLable;
	public UITextureHelper opponentPortrait;
	public UIWidgetHelper opponentWinGroup;

	public GameObject ScrollListPanel;
	public GameObject TabPrefab;

	public UIWidgetHelper testWidget;

	public GameObject[] roundTimeObjects;

	public GameObject nextTurnObject;

	public GameObject nextButtonObject;

	public UIWidgetHelper resetPNPButtonObject;

	public UILabel turnLabel;
	public UILabel moneyLabel;
	
	private string playerName = string.Empty;
	private string oppName = string.Empty;
	
	private bool playerWinVisible;
	private bool oppWinVisible;
	
	/// <summary>
	/// Rows created by AddItem; ClearList destroys them all and starts a new list.
	/// </summary>
	private System.Collections.Generic.List<GameObject> scrollListItems = new System.Collections.Generic.List<GameObject>();
	
	
	private bool openedMultiplayerMenuSinceLastPnP; // Don't allow reopening the multiplayer menu for Pass 'n Play, though use this to warn before reopening!
	
	
	
	
	// Use this for initialization
	void Start () {
	}

	/// <summary>
	/// Running counter used only to prefix row names in AddItem; ClearList sets it back to 0.
	/// </summary>
	int rowIndex = 0;
	
	private VersusMenuHandler versusHandler;

	// Update is called once per frame
	void Update () {
	}
	
	protected override void  OnEnable(){
	    base.OnEnable();
	}
	public override void SetHandler(VersusMenuHandler handler){
		versusHandler = handler;
	}
	
	/// <summary>
	/// Recomputed by UpdateDisplay and copied into every GUIRoundDescription by the row helpers, so
	/// a row takes the values current at the moment it is written.
	/// </summary>
	bool isLocal = false,isMyTurn = false;
	
	public override void UpdateDisplay(BSGame game, GameState gameState, BSUser oppUser){
		
		// The reset button starts hidden on every call and is shown again only for a local session
		// with no game record.
		isLocal = false;
		resetPNPButtonObject.ControlVisible = false;
		resetPNPButtonObject.ActivateChildren (false);
		
		// If GameHud instance is up
		// then read the money earned for the coins display
		int moneyEarned = 0;
		// Read here, before the reset to 0 near the end of this method, so coins earned are shown
		// on one display only.
		if (GameHud.GetInstance != null)
		{
			moneyEarned = GameHud.GetInstance.moneyEarned;
		}
		
		string playerImageUrl;
		GameState.WinState winState = GameState.WinState.Incomplete;
		
		// flag to determine if this is not my turn aka this is to let someone else know its their turn.
		bool explainstraight = true;
		// Leaves before any labels or rows are touched, but after the reset button has been
		// hidden.
		if (gameState == null)
		{
			Debug.LogError ("GuiMenuVersus : gameState null!");
			return;
		}
		// Stays true when there is no game record, as in pass-and-play or while searching for an
		// opponent.
		isMyTurn = true;
		if (game != null) {
			// The current user is player one when its Uuid matches game.UuidOne and player two
			// otherwise.
			bool isUuidOne = BSUserManager.Instance.CurrentUser.Uuid == game.UuidOne;
			Player player = isUuidOne ? Player.One : Player.Two;
			isMyTurn = player == gameState.GetTurn ();
		}
		
		// set up win labels
		playerWinVisible = false;
		oppWinVisible = false;
		
		// This runs before the local session check below, so the rows it resets are given isLocal
		// false.
		ClearRounds(gameState);
		
		bool gameOverByForfeit = false;
		bool localPlayerLeftGame = false;
		if (game != null && game.IsGameOver ()) {
			string status = game.Status;
			// Case-insensitive substring test, so a status such as "Forfeited" or "FORFEIT"
			// counts; only finished games are checked.
			if (status.ToLower ().IndexOf ("forfeit") != -1) {
				gameOverByForfeit = true;
			}
		}
		
		// Set Players name;
		if (BSUserManager.Instance.CurrentUser != null) {
			playerName = BSUserManager.Instance.CurrentUser.Name;
		} else {
			playerName = "Player 1";
		}
		
		playerPortrait.gameObject.active = true;
		// In a pass-and-play session both sides get fixed names and bundled portraits instead of
		// account data.
		if (GameState.multiplayerSession != null && GameState.multiplayerSession.SessionState == MultiplayerSession.State.Local) {
			isLocal = true;
			playerName = "Player 1";
			playerPortrait.LoadImageFromResources("gui_sprite_defaultportrait");
		} else {
			if (BSUserManager.Instance.CurrentUser != null && BSUserManager.Instance.CurrentUser.UserId != null) {
				// Builds the Facebook Graph picture URL from the nullable user id; users without
				// an id get the default portrait.
				playerImageUrl = string.Format("https://graph.facebook.com/{0}/picture?type=large",
				                               BSUserManager.Instance.CurrentUser.UserId.Value);
				playerPortrait.LoadImageFromWeb(playerImageUrl);
			} else {
				playerPortrait.LoadImageFromResources("gui_sprite_defaultportrait");
			}
		}
		if (playerLabel){
			playerLabel.text = playerName;
		}// End of set players name
		
		// get user info for opponent
		// if we're already waiting for an opponent the use what was passed in 
		// else check if we're in the middle of a game so we can get that information
		
		if (GameState.multiplayerSession != null && GameState.multiplayerSession.SessionState == MultiplayerSession.State.Local) {
			// Opponent data is taken in priority order: local session, then the passed-in user,
			// then the game record, then a fixed default.
			oppName = "Player 2";
			opponentPortrait.gameObject.active = true;
			opponentPortrait.LoadImageFromResources("gui_sprite_defaultportrait_passnplay");
		} else if (oppUser != null) {
			oppName = oppUser.Name;
			opponentPortrait.gameObject.active = true;
			if (oppUser.UserId != null) {
				string imageUrl = string.Format ("https://graph.facebook.com/{0}/picture?type=large", oppUser.UserId.Value);
				opponentPortrait.LoadImageFromWeb (imageUrl);
			} else {
				opponentPortrait.LoadImageFromResources ("gui_sprite_defaultportrait");
			}
		} else if (game != null) {
			oppName = game.OtherName;
			opponentPortrait.gameObject.active = true;
			if (game.OtherUserId != null) {
				string imageUrl = string.Format ("https://graph.facebook.com/{0}/picture?type=large", game.OtherUserId.Value);
				opponentPortrait.LoadImageFromWeb (imageUrl);
			} else {
				opponentPortrait.LoadImageFromResources ("gui_sprite_defaultportrait");
			}
		} else {
			oppName = "Player 2";
			opponentPortrait.LoadImageFromResources ("gui_sprite_defaultportrait");
		}
		if (opponentLable){
			// A null name, from oppUser.Name or game.OtherName, shows "Searching..." on the label.
			if (oppName != null){
				opponentLable.text = oppName;
			} else {
				opponentLable.text = "Searching...";
			}
		}// End of lookup opponent
		
		// Both totals stay 0 in this method, so the comparison below sets neither win flag and
		// both win groups stay hidden.
		float totalPlayerTime = 0f;
		float totalOppTime = 0f;
		
		if (game != null) {
			totalPlayerTime = 0;
			totalOppTime = 0;
			bool IsPlayerOne = BSUserManager.Instance.CurrentUser.Uuid == game.UuidOne;
			// Overwrites the -1 placeholders that ClearRounds put in the total row with the 0
			// totals.
			AddRoundTotal ("Total", totalPlayerTime, totalOppTime);
			winState = gameState.GetWinState (IsPlayerOne ? Player.One : Player.Two);
			Debug.LogError ("GameWinState : " + winState);
			// This fallback only affects the turn text built below; the opponent label has already
			// been written.
			if (oppName == null) {
				oppName = "your opponent";
			}
			
			// Finished states go to AddGameOver, which writes its own text and plays a sound; an
			// incomplete game gets turn text instead.
			switch (winState) {
			case GameState.WinState.Lost:
			case GameState.WinState.Won:
			case GameState.WinState.Tied:
				AddGameOver (winState);
				break;
			case GameState.WinState.Incomplete:
				string turnDescript = string.Empty;
				string strMoneyEarned = string.Empty;
				
				// If the money earned is greater than zero;
				// show the coins and add to the turn text.
				if (moneyEarned > 0)
				{
					// NGUI colour markup: the "<" glyph is drawn white and "[-]" restores the
					// previous colour; for 25 coins this gives "[FFFFFF]<[-] + 25 Coins".
					strMoneyEarned+="[FFFFFF]<[-] + " + moneyEarned + " Coins";
				}
				// End of showing and adding coins.
				
				Player thisPlayer = IsPlayerOne ? Player.One : Player.Two;
				// explainstraight goes false on the opponent's turn, which makes AddNextButtons
				// caption the button "NEXT".
				if (thisPlayer == gameState.GetTurn ()) {
					turnDescript += "It's your turn!";
					explainstraight = true;
				} else {
					turnDescript += "It's " + oppName + "'s turn!";
					explainstraight = false;
				}
				
				// A forfeit replaces the turn text built above.
				if (gameOverByForfeit) {
					if (localPlayerLeftGame) {
						turnDescript = "You have forfeited.";
					} else {
						turnDescript = string.Empty + oppName + " has forfeited.";
					}
				}
				
				AddNextTurn (turnDescript, strMoneyEarned);
				break;
			}
			if (totalPlayerTime > totalOppTime) {
				playerWinVisible = true;
				oppWinVisible = false;
			} else if (totalPlayerTime < totalOppTime) {
				playerWinVisible = false;
				oppWinVisible = true;
			}
		} else if (GameState.multiplayerSession != null && GameState.multiplayerSession.SessionState == MultiplayerSession.State.Local) {
			Debug.Log ("Versus menu, local game");
			resetPNPButtonObject.ControlVisible = true;
			resetPNPButtonObject.ActivateChildren (true);
		}
		
		// A forfeit passes forceRematch, so the button reads "REMATCH" even while the win state is
		// still Incomplete.
		AddNextButtons (winState,explainstraight,gameOverByForfeit);
		
		
		string winnerBox = string.Empty;
		
		// With no game record winState stays Incomplete, so the in-progress frame is used.
		if (winState == GameState.WinState.Incomplete) {
			winnerBox = "gui_winning_frame"; 
		} else {
			winnerBox = "gui_winner_frame"; 
		}
		
		// Each win group must carry a GuiMenuVersusWinnerSprite, since the cast result is used
		// without a null check.
		if (playerWinGroup) {
			playerWinGroup.ActivateChildren (playerWinVisible);
			
			((GuiMenuVersusWinnerSprite)playerWinGroup.GetComponent (typeof(GuiMenuVersusWinnerSprite))).winnerSprite.spriteName = winnerBox;
		}
		if (opponentWinGroup) {
			opponentWinGroup.ActivateChildren (oppWinVisible);
			((GuiMenuVersusWinnerSprite)opponentWinGroup.GetComponent (typeof(GuiMenuVersusWinnerSprite))).winnerSprite.spriteName = winnerBox;
		}
		
		
		if (GameHud.GetInstance != null)
		{
			// Clears the earned money after it has been shown, so the next display starts from 0
			// unless the HUD adds more.
			GameHud.GetInstance.moneyEarned = 0;
		}
		
		// Portraits are handed over only after they were loaded above, so the in-game HUD shows
		// the same images as this screen.
		InGamePortraits.Reset();
		InGamePortraits.SetPlayerTexture(playerPortrait, null);
		InGamePortraits.SetOpponentTexture(opponentPortrait, null);
	}
	
	/// <summary>
	/// Called from UpdateDisplay before the HUD money is cleared, so it reads the same coin count.
	/// </summary>
	void AddGameOver(GameState.WinState winState){
		string turnDescript  = string.Empty;
		string strMoneyEarned  = string.Empty;
		
		// If the money earned is greater than zero;
		// show the coins and add to the turn text.
		int moneyEarned = 0;
		if (GameHud.GetInstance != null)
		{
			moneyEarned = GameHud.GetInstance.moneyEarned;
		}
		
		if (moneyEarned > 0)
		{
			strMoneyEarned += "[FFFFFF]<[-]    + " + moneyEarned + " Coins";
		}
		// End of showing and adding coins.
		
		var session = GameState.multiplayerSession;
		bool localPlay = session != null && session.SessionState == MultiplayerSession.State.Local;
		// In pass-and-play the result is seen from player one: Won means Player 1 won and Lost
		// means Player 2 won, and both play the victory sound.
		if (localPlay) {
			switch (winState) {
			case GameState.WinState.Won:
				SoundManager.GetInstance.PlaySoundFromResources("Sounds/Game/SndGame_Victory", SoundManager.SoundType.GameSounds);
				turnDescript = "Player 1 Wins!";
				break;   
			case GameState.WinState.Lost:
				SoundManager.GetInstance.PlaySoundFromResources("Sounds/Game/SndGame_Victory", SoundManager.SoundType.GameSounds);
				turnDescript = "Player 2 Wins!";
				break;   
			case GameState.WinState.Tied:
				SoundManager.GetInstance.PlaySoundFromResources("Sounds/Game/SndGame_GameOver", SoundManager.SoundType.GameSounds);
				turnDescript = "You Tied!";
				break;   
			}
		} else {
			// Online the loss plays the defeat sound and the text speaks to the local player.
			switch (winState) {
			case GameState.WinState.Won:
				SoundManager.GetInstance.PlaySoundFromResources("Sounds/Game/SndGame_Victory", SoundManager.SoundType.GameSounds);
				turnDescript += "You Win!";
				break;   
			case GameState.WinState.Lost:
				SoundManager.GetInstance.PlaySoundFromResources("Sounds/Game/SndGame_Defeat", SoundManager.SoundType.GameSounds);
				turnDescript += "You Lost!";
				break;   
			case GameState.WinState.Tied:
				SoundManager.GetInstance.PlaySoundFromResources("Sounds/Game/SndGame_GameOver", SoundManager.SoundType.GameSounds);
				turnDescript += "You Tied!";
				break;   
			}
		}
		
		// Since turnLabel is higher up from the moneyLabel when placed in seperate labels on the VersusMenu game object
		// we need to move the turnLabel up depending if there are coins to display
		Vector3 turnLabelPos = turnLabel.transform.localPosition;
		// Lifts the turn label when a coin line is shown: 25 coins puts it at y 18, no coins puts
		// it at y 0.
		turnLabelPos.y = (strMoneyEarned.Length > 0) ? 18 : 0;
		turnLabel.transform.localPosition = turnLabelPos;
		turnLabel.text = turnDescript;
		moneyLabel.text = strMoneyEarned;
	}
	
	/// <summary>
	/// Adds a prefab instance under ScrollListPanel and asks its UIGridOffset, which must be
	/// present, to reposition on its next update.
	/// </summary>
	GameObject AddItem(GameObject prefab) {
		GameObject listItem = NGUITools.AddChild (ScrollListPanel, prefab);
		
		// The zero-padded counter makes name order match insertion order: row 7 is named "00007 -
		// " plus its current name.
		listItem.name = string.Format ("{0:00000} - {1}", rowIndex, listItem.name);
		++rowIndex;
		
		scrollListItems.Add(listItem);
		
		UIGridOffset gridOffset = ScrollListPanel.gameObject.GetComponent<UIGridOffset>();
		gridOffset.repositionNow = true;
		return listItem;
	}
	
	/// <summary>
	/// The caption is "REMATCH" for any finished or forfeited game, "NEXT" when it is not the
	/// player's turn, and "PLAY" otherwise; a local session turns "NEXT" back into "PLAY".
	/// </summary>
	void AddNextButtons(GameState.WinState winState, bool myTurn, bool forceRematch = false) {
		string strNextButtonText = "PLAY";
		
		GameObject NextItemObject = nextButtonObject;
		
		
		if (winState == GameState.WinState.Won ||
		    winState == GameState.WinState.Lost ||
		    winState == GameState.WinState.Tied || forceRematch) {
			strNextButtonText = "REMATCH";
		} else {
			if (!myTurn) {
				strNextButtonText = "NEXT";
			}
		}
		if (GameState.multiplayerSession != null && GameState.multiplayerSession.SessionState == MultiplayerSession.State.Local && strNextButtonText != "REMATCH") {
			strNextButtonText = "PLAY";
		}
		
		// nextButtonObject must carry a GUIButtonGroupData, since the cast result is used without
		// a null check.
		GUIButtonGroupData theControlData = ((GUIButtonGroupData)NextItemObject.GetComponent (typeof(GUIButtonGroupData)));
		theControlData.SetPlayButtonText (strNextButtonText);
		
		
	}
	
	void AddNextTurn(string turnDescript, string moneyEarned) {
		
		// Since turnLabel is higher up from the moneyLabel when placed in seperate labels on the VersusMenu game object
		// we need to move the turnLabel up depending if there are coins to display
		Vector3 turnLabelPos = turnLabel.transform.localPosition;
		// Same label shift as in AddGameOver: a non-empty coin string puts the turn label at y 18.
		turnLabelPos.y = (moneyEarned.Length > 0) ? 18 : 0;
		turnLabel.transform.localPosition = turnLabelPos;
		turnLabel.text = turnDescript;
		moneyLabel.text = moneyEarned;
		
	}
	
	/// <summary>
	/// Resets every round row except the last, then the total row, all with -1 for both times.
	/// </summary>
	void ClearRounds(GameState gameState) {
		for (int i = 0; i < roundTimeObjects.Length - 1; i++) {
			GameObject item = roundTimeObjects [i];
			GUIRoundDescription sctDescript = (GUIRoundDescription)item.GetComponent (typeof(GUIRoundDescription));
			sctDescript.isLocalGame = isLocal;
			sctDescript.isMyTurn = isMyTurn;
			bool isCurrentRound = false;
			if (gameState != null) {
				// Rounds are numbered from 1, so with four row objects rows 0 to 2 are rounds 1 to
				// 3 and the row for i+1 equal to the current round is marked.
				isCurrentRound = (i + 1) == gameState.GetCurrentRound ();
			}
			sctDescript.SetRound ("Round " + (i + 1), -1, -1, GameState.WinState.Incomplete, null, isCurrentRound);
		}
		AddRoundTotal ("Total", -1, -1);
	}
	
	void AddRound(string roundString, int roundNum, bool isCurrentRound) {
		// roundNum is 1-based and must stay below roundTimeObjects.Length, which would otherwise
		// reach the total row or run past the array.
		GameObject item = roundTimeObjects [roundNum - 1];
		GUIRoundDescription sctDescript = (GUIRoundDescription)item.GetComponent (typeof(GUIRoundDescription));
		sctDescript.isLocalGame = isLocal;
		sctDescript.isMyTurn = isMyTurn;
		sctDescript.SetRound (roundString, -1, -1, GameState.WinState.Incomplete, null, isCurrentRound);
	}
	
	void AddRoundPlayersTurn(string roundString, float newPlayerTime, int roundNum) {
		GameObject item = roundTimeObjects [roundNum - 1];
		GUIRoundDescription sctDescript = (GUIRoundDescription)item.GetComponent (typeof(GUIRoundDescription));
		sctDescript.isLocalGame = isLocal;
		sctDescript.isMyTurn = isMyTurn;
		sctDescript.SetRound (roundString, newPlayerTime, -1,
		                      GameState.WinState.Incomplete, null, false);
	}
	
	void AddRoundOppsTurn(string roundString, float newOppTime, int roundNum) {
		GameObject item = roundTimeObjects [roundNum - 1];
		GUIRoundDescription sctDescript = (GUIRoundDescription)item.GetComponent (typeof(GUIRoundDescription));
		sctDescript.isLocalGame = isLocal;
		sctDescript.isMyTurn = isMyTurn;
		sctDescript.SetRound (roundString, -1, newOppTime,
		                      GameState.WinState.Incomplete, null, false);
	}
	
	void AddRound(string roundString, float newPlayerTime, float newOppTime, int roundNum, bool isCurrentRound) {
		GameObject item = roundTimeObjects [roundNum - 1];
		GUIRoundDescription sctDescript = (GUIRoundDescription)item.GetComponent (typeof(GUIRoundDescription));
		sctDescript.isLocalGame = isLocal;
		sctDescript.isMyTurn = isMyTurn;
		// A tie goes to the player: 12.5 against 12.5 is shown as Won with the player portrait.
		if (newPlayerTime >= newOppTime) {
			sctDescript.SetRound (roundString, newPlayerTime, newOppTime,
			                      GameState.WinState.Won, playerPortrait, false);
		} else {
			sctDescript.SetRound (roundString, newPlayerTime, newOppTime,
			                      GameState.WinState.Lost, opponentPortrait, false);
		}
		
	}
	void AddRoundTotal(string roundString, float newPlayerTime, float newOppTime) {
		// The total row is always the last element, so the array must hold at least one object.
		GameObject item = roundTimeObjects [roundTimeObjects.Length - 1];
		GUIRoundDescription sctDescript = (GUIRoundDescription)item.GetComponent (typeof(GUIRoundDescription));
		sctDescript.isLocalGame = isLocal;
		sctDescript.isMyTurn = isMyTurn;
		sctDescript.SetRound (roundString, newPlayerTime, newOppTime,
		                      GameState.WinState.Incomplete, null, false);
	}
	
	void ClearList() {
		rowIndex = 0;
		foreach(GameObject item in scrollListItems) {
			Destroy (item);
		}
		// A new list replaces the old one; the destroyed objects are not reused.
		scrollListItems = new System.Collections.Generic.List<GameObject>();
	}
	
	public void OnAchieveClicked() {
	}
	
	public void OnNextClicked() {
		GameHud.GetInstance.PlayButtonSound ();
		Debug.Log ("closing window");
		// The view is hidden before the handler is told, so the handler can show the next view
		// without this one on top.
		Hide();
		versusHandler.NextPressed ();
	}
	
	public void OnBackClicked() {
		GameHud.GetInstance.PlayButtonSound ();
		versusHandler.BackPressed ();
	}
	
	public void OnResetPNPClicked(){
		GameHud.GetInstance.PlayButtonSound ();
		// Show Confirmation popup
		GameHud.GetInstance.dialog.ShowYesNo("START OVER?", "Do you want to start a new game of Pass 'N Play?  Current progress will be lost!", string.Empty, string.Empty, 
		 	new GenericDialog.OnYesClicked(this.DoResetPNP), null);
		
	}
	
	public void DoResetPNP(){
		versusHandler.ResetPNP(); // Now actually reset pnp
	}
	
	
}// End of GuiMenuVersus Class
