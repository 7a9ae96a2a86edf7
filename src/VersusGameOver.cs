/*
 * Sends the local player's versus-round result to the game server and then tells the opponent over
 * the realtime channel. OnRoundOver routes either to an invite path or to an existing-game path.
 * The invite path creates a new server game through an attached VersusInviteHandler. The
 * existing-game path uploads serialized state through a VersusFinishGameHandler or a
 * BSUpdateGameService. Every upload path shows a loading panel. The existing-game path ends in
 * DoAfterUploadGameState, which sends the end-turn message, may show the victory screen and raises
 * OnGameSubmitted.
 */
using System;
using Frameworks.Yerdy;
using UnityEngine;
using System.Collections;
using RalroVex.StatsTracking;
using void_main;

public class VersusGameOver : MonoBehaviour
{
	public delegate void GameSubmitted();

	private const string Round3CompleteCountKey = "CrossAppEvent_Round3CompleteCount";

	private const int Round3sRequired = 10;

	/// <summary>
	/// Assigned in Awake, so it holds the most recently awakened instance.
	/// </summary>
	public static VersusGameOver instance;

	private BSUpdateGameService updateGameService;

	private VersusInviteHandler inviteHandler;

	private VersusFinishGameHandler gameFinishedHandler;

	/// <summary>
	/// Starts as an empty delegate, so the Invoke in DoAfterUploadGameState needs no null check
	/// even with no subscribers, as long as nothing assigns null.
	/// </summary>
	public static GameSubmitted OnGameSubmitted = delegate
	{
	};

	/// <summary>
	/// Stored by SubmitGame and called when the update service replies with success or failure. A
	/// second SubmitGame before that reply replaces it.
	/// </summary>
	public System.Action finishedCallback;

	private void Awake()
	{
		instance = this;
	}

	public void OnRoundOver(bool gameFinished, bool localPlayerWon)
	{
		HandleSubmission(gameFinished, localPlayerWon);
	}

	private void HandleSubmission(bool gameFinished, bool localPlayerWon)
	{
		// A session state whose numeric value is 0, with no matchmaking in progress, is treated as
		// a fresh invite. Any other case is a move in a game that already exists on the server.
		if ((int)GameState.multiplayerSession.SessionState == 0 && !GameState.multiplayerSession.IsMatchmaking)
		{
			HandleInviteSubmission();
		}
		else
		{
			HandleExistingGameSubmission(gameFinished, localPlayerWon);
		}
	}

	private void HandleInviteSubmission()
	{
		Debug.Log("GameOverScript. is inviting, show ads?");
		// Runs after the server creates the game. It records the new uuid in the mode and the
		// session, so CheckIfPhotonConnected can create the Photon room under that uuid.
		System.Action<BSGame, GameState> finishCallback = delegate(BSGame game, GameState gameState)
		{
			Debug.Log("GameOverScript - SendInvite callback called, uuid = '" + game.Uuid + "'");
			VersusGameMode.instance.newMultiSessionUUID = game.Uuid;
			GameState.multiplayerSession.Game = game;
			VersusPhotonManager.instance.CheckIfPhotonConnected(game.Uuid);
		};
		// A challenge game carries its own other user, so the opponent is passed as null.
		// Otherwise the session's opponent is invited with no challenge game.
		if (GameState.multiplayerSession.ChallengeGame != null)
		{
			SubmitChallengeGame(null, GameState.multiplayerSession.ChallengeGame, GameState.instance, finishCallback);
		}
		else
		{
			SubmitChallengeGame(GameState.multiplayerSession.Opponent, null, GameState.instance, finishCallback);
		}
	}

	private void HandleExistingGameSubmission(bool gameFinished, bool localPlayerWon)
	{
		BSGame game = GameState.multiplayerSession.Game;
		if (game != null)
		{
			// Measures the time since the opponent's last turn for a bucketed stats event. The
			// cast truncates, so 7.9 minutes is passed as 7.
			TimeSpan timeSpan = DateTime.Now - game.LastTurnAt;
			float minutes = (float)timeSpan.TotalMinutes;
			int[] ranges = new int[8] { 5, 10, 15, 30, 60, 120, 360, 600 };
			StatsTracking.logEvent("responseTime", "time (mins)", StatsTracking.ToRange((int)minutes, ranges));
		}
		bool isPlayerOne = game != null && game.UuidOne == BSUserManager.Instance.CurrentUser.Uuid;
		// A finished game goes through VersusFinishGameHandler with runAds set to true. Stats and
		// the cross-app counter are recorded before that upload starts.
		if (gameFinished)
		{
			Debug.LogError("HandleExistingGameSubmission - Game is finished and lost, submit as finish game");
			RecordStats(game);
			IncrementCrossAppEvent();
			SubmitFinishedGame(GameState.multiplayerSession.Game, GameState.instance, true, delegate
			{
				DoAfterUploadGameState(gameFinished, localPlayerWon);
			});
		}
		else
		{
			if (gameFinished && localPlayerWon)
			{
				Debug.Log("HandleExistingGameSubmission - Game is finished, but local player won, submit as unfinished and let other client mark as finished");
			}
			Player player = ((!isPlayerOne) ? Player.Two : Player.One);
			if (gameFinished)
			{
				RecordStats(game);
				IncrementCrossAppEvent();
			}
			// Unfinished turns upload through SubmitGame. Its callback leads into the same
			// DoAfterUploadGameState as the finished path.
			SubmitGame(GameState.multiplayerSession.Game, GameState.instance, delegate
			{
				DoAfterUploadGameState(gameFinished, localPlayerWon);
			});
		}
	}

	public void SubmitGame(BSGame currentGame, GameState gameState, System.Action aFinishedCallback)
	{
		NewLoadPanel.On("Sending game data...");
		finishedCallback = aFinishedCallback;
		GameStateCache.Delete(currentGame);
		// A new service component is added for each submission, and its success and failure events
		// are wired before the request starts.
		updateGameService = base.gameObject.AddComponent<BSUpdateGameService>();
		updateGameService.OnUpdateGameSuccess += UpdateGameSuccess;
		updateGameService.OnUpdateGameFailure += UpdateGameFailure;
		IGameStateSerializer serializer = GameStateSerializer.GetSerializer(gameState);
		byte[] data = serializer.Serialize(gameState);
		updateGameService.UpdateGame(BSUserManager.Instance.CurrentUser, currentGame, data, null, null);
		// Requests the games list right after starting the upload, without waiting for the
		// upload's reply.
		BSGamesManager.Instance.GetGames(false);
	}

	/// <summary>
	/// Success and failure both end in the same stored callback, so the caller continues whether or
	/// not the server accepted the state. Only the panel text differs.
	/// </summary>
	private void UpdateGameSuccess(BSGame game)
	{
		updateGameService = null;
		StartCoroutine(Finished("Submitted!", delegate
		{
			finishedCallback();
		}));
	}

	private void UpdateGameFailure(BSError error)
	{
		updateGameService = null;
		StartCoroutine(Finished("Error: " + error.Message, delegate
		{
			finishedCallback();
		}));
	}

	/// <summary>
	/// Holds the result text for 0.6 seconds of real time, which keeps counting even when
	/// Time.timeScale is zero. It then hides the panel and runs the callback.
	/// </summary>
	private IEnumerator Finished(string resultMessage, System.Action callback)
	{
		NewLoadPanel.On(resultMessage);
		float startTime = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - startTime < 0.6f)
		{
			yield return null;
		}
		NewLoadPanel.Off();
		callback();
	}

	private void SubmitChallengeGame(BSUser opponent, BSGame challengeGame, GameState gameState, Action<BSGame, GameState> finishedCallback)
	{
		NewLoadPanel.On("Sending game invite...");
		// Created on first use and reused for later invites on this GameObject; the finish handler
		// at SubmitFinishedGame follows the same pattern.
		if (inviteHandler == null)
		{
			inviteHandler = base.gameObject.AddComponent<VersusInviteHandler>();
		}
		inviteHandler.SubmitInviteGame(opponent, challengeGame, gameState, finishedCallback);
	}

	private void SubmitFinishedGame(BSGame game, GameState gameState, bool runAds, System.Action finishedCallback)
	{
		NewLoadPanel.On("Sending game data...");
		if (gameFinishedHandler == null)
		{
			gameFinishedHandler = base.gameObject.AddComponent<VersusFinishGameHandler>();
		}
		gameFinishedHandler.SubmitGame(game, gameState, runAds, finishedCallback);
	}

	/// <summary>
	/// Sends the end-turn message first. It shows the victory or defeat screen only for a finished
	/// game, then hides the panel and notifies OnGameSubmitted listeners.
	/// </summary>
	private void DoAfterUploadGameState(bool gameFinished = false, bool localPlayerWon = false)
	{
		Debug.LogError("VersusGameOver - DoAfterUploadGameState, game finished: " + gameFinished + ", local player won: " + localPlayerWon);
		VersusPhotonManager.instance.SendEndTurnMessage();
		if (gameFinished)
		{
			YerdyHandler.Instance.YerdyLogMultiWin(localPlayerWon);
			UIHandler.instance.ShowVictoryDefeat(localPlayerWon, true, string.Empty, VersusGameMode.instance.gameState, true, false, false);
		}
		NewLoadPanel.Off();
		OnGameSubmitted.Invoke();
	}

	/// <summary>
	/// Keeps a comma-separated list of opponent uuids. A new opponent is appended and the lifetime
	/// friends-played count goes up by one. Starting from an empty list, opponent abc gives ",abc",
	/// and RemoveEmptyEntries drops the leading empty entry on the next split.
	/// </summary>
	private void RecordStats(BSGame currentGame)
	{
		string friendsList = KeychainPrefs.GetString(GuiMenuStats.FRIENDS_LIST, string.Empty);
		string[] friendUuids = friendsList.Split(new string[1] { "," }, StringSplitOptions.RemoveEmptyEntries);
		bool alreadyPlayed = false;
		string opponentUuid = (currentGame.UuidOne == BSUserManager.Instance.CurrentUser.Uuid) ? currentGame.UuidTwo : currentGame.UuidOne;
		foreach (string uuid in friendUuids)
		{
			if (uuid == opponentUuid)
			{
				alreadyPlayed = true;
			}
		}
		if (!alreadyPlayed)
		{
			friendsList += ",";
			friendsList += opponentUuid;
			KeychainPrefs.SetString(GuiMenuStats.FRIENDS_LIST, friendsList);
			KeychainPrefs.SetInt(GuiMenuStats.LIFE_FRIENDS_PLAYED_KEY, KeychainPrefs.GetInt(GuiMenuStats.LIFE_FRIENDS_PLAYED_KEY) + 1);
		}
		KeychainPrefs.Save();
	}

	/// <summary>
	/// Read-modify-write of a stored counter that adds one. It does not call KeychainPrefs.Save
	/// itself.
	/// </summary>
	private void IncrementCrossAppEvent()
	{
		int count = KeychainPrefs.GetInt("CrossAppEvent_Round3CompleteCount");
		count++;
		KeychainPrefs.SetInt("CrossAppEvent_Round3CompleteCount", count);
	}
}
