/*
 * Holds the shared state of the current card match: a GameState singleton with the round number,
 * the game-over flag and a raw byte payload, plus a MultiplayerSession describing the opponent and
 * server game. Each Reset method replaces both statics together and picks the session state for
 * local, invited, inviting or matchmaking play. GameStateStrings adds extension builders for
 * dialog titles and messages.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Which of Opponent, ChallengeGame or Game is filled depends on the Reset method that built the
/// session, and local sessions set none of them.
/// </summary>
public class MultiplayerSession
{
	public enum State { Inviting, Invited, Local }
	public BSUser Opponent;
	
	public BSGame ChallengeGame;
	
	public BSGame Game;
	
	public State SessionState;
	public bool IsMatchmaking = false;
	
	/// <summary>
	/// Reads Game, so the session must come from ResetForMatchmaking or ResetWithActiveGame, the
	/// only paths here that set it.
	/// </summary>
	public DateTime GetLastTurnAt()
	{
		return Game.LastTurnAt;
	}
}

public class GameState
{
	public const int TOTAL_TURNS = 3;
		
	public int currentRound;
	
	// Track multiplayer session information.
	static GameState sharedInstance = null;
	public static GameState instance {
		get {
			if (GameState.sharedInstance == null) {
				sharedInstance = new GameState();
			}
			
			return sharedInstance;
		}
	}
	
	static MultiplayerSession sharedSession = null;
	/// <summary>
	/// Unlike instance, this is not created on demand: it stays null until a Reset method other
	/// than Reset runs, and Reset sets it back to null.
	/// </summary>
	public static MultiplayerSession multiplayerSession {
		get {
			return GameState.sharedSession;
		}
	}
	
	public static void Reset() {
		sharedInstance = new GameState();
		sharedSession = null;
	}
	
	public static void ResetForLocalPlay() {
		sharedInstance = new GameState();
		// An empty array rather than null, so GetByteData on a fresh local game returns zero
		// bytes.
		sharedInstance.SaveByteData(new byte[0]);
		sharedSession = new MultiplayerSession();
		sharedSession.SessionState = MultiplayerSession.State.Local;
	}
	
	public static void ResetCachedLocalGame(GameState gameState)
	{
		sharedInstance = gameState;
		sharedSession = new MultiplayerSession();
		sharedSession.SessionState = MultiplayerSession.State.Local;
	}
	
	public static void ResetForInvite(BSUser opponent) {
		sharedInstance = new GameState();
		sharedSession = new MultiplayerSession();
		sharedSession.Opponent = opponent;
		sharedSession.SessionState = MultiplayerSession.State.Inviting;
	}
	
	public static void ResetForMatchmaking(BSGame game) {
		InGamePortraits.Reset();
		sharedInstance = new GameState();
		sharedSession = new MultiplayerSession();
		sharedSession.Game = game;
		sharedSession.SessionState = MultiplayerSession.State.Inviting;
		sharedSession.IsMatchmaking = true;
	}
	
	public static void ResetForRechallenge(BSGame challengeGame)
	{
		sharedInstance = new GameState();
		sharedSession = new MultiplayerSession();
		sharedSession.ChallengeGame = challengeGame;
		sharedSession.SessionState = MultiplayerSession.State.Inviting;
	}
	
	
	public static void ResetWithActiveGame(BSGame game, GameState gameState) {
		UnityEngine.Debug.Log("Resetting With Active game");
		// Adopts the caller's GameState instead of a new one, so the round and payload of the
		// resumed game carry over.
		sharedInstance = gameState;
		sharedSession = new MultiplayerSession();
		sharedSession.Game = game;
		sharedSession.SessionState = MultiplayerSession.State.Invited;
	}
	
	/*
	 * Individual state.
	 */
	short gameOver;
	
	byte[] rawBytes;
	
	// Helper for in-game opponent display.
	List<float> opponentCheckpointTimes;
	
	/* Some functions about the game */
	public GameState() {}
	
	public GameState(short currRound, byte[] rawData, short gameOverBit) {
		currentRound = currRound;
		gameOver = gameOverBit;
		rawBytes = rawData;
	}
	
	public void SaveByteData(byte[] rawData) {
		rawBytes = rawData;
	}
	
	public byte[] GetByteData() {
		return rawBytes;
	}
	
	public int GetCurrentRound() {
		return currentRound;
	}
	
	public int GetGameOver() {
		return gameOver;
	}
	
	public void SetGameOver() {
		gameOver = 1;	
	}
	
	public void SetCurrentRound(int currRound) {
		currentRound = currRound;
	}
	
	/// <summary>
	/// Rounds 0 and 2 are player one's turn, and round 1 is player two's.
	/// </summary>
	public Player GetTurn() {
		int round = GetCurrentRound() % 2;
		return round == 0 ? Player.One : Player.Two;
	}
	
	// Recall: GameState has turns. Not calcultating... yet.
	public short GetTotalScore(Player player) {
		short score = 0;
		
		return score;
	}
	
	/* Takes current state of the variables and determines if the current player won, lost, or tied */
	public WinState GetWinState(Player player) {
		
		// A result exists only once the flag is set. Player one wins on an even round such as 2,
		// and every other case, including each call for Player.Two, reports Lost.
		if (gameOver > 0) {
			bool isFirst = (player == Player.One);
			int round = GetCurrentRound() % 2;
			
			if (isFirst && round == 0) {
				return WinState.Won;
			}
			
			return WinState.Lost;
		}
		
		return WinState.Incomplete;
	}
	
	public enum WinState { Lost, Won, Tied, Incomplete};
}

public static class GameStateStrings {
	private static readonly string[] ROUND_MESSAGES = new string[] { 
		"<never shown>", "Get ready for round two!", "Get ready for the third and final round!" };

	/// <summary>
	/// All five builders set the title to "Nice run" and the message to empty, whatever their
	/// input.
	/// </summary>
	public static void BuildRunFinishedStrings(
		this GameState gameState, out string title, out string message) {
		title = "Nice run";
		message = string.Empty;
	}

	public static void BuildPreviousRoundResultStrings(
		this GameState gameState, out string title, out string message) {
		title = "Nice run";
		message = string.Empty;
	}

	public static void BuildNextRoundStrings(
		this GameState gameState, out string title, out string message) {
		title = "Nice run";
		message = string.Empty;
	}

	public static void BuildGameOverStrings(
		this GameState gameState,
		out string title, out string message) {
		title = "Nice run";
		message = string.Empty;
	}
	
	public static void BuildGameOverStrings(
		BSGame game, float timeDiff, out string title, out string message) {
		title = "Nice run";
		message = string.Empty;
	}
}
