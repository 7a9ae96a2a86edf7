/*
 * Requests a random game and routes the result to the game menu. StartMatchmaking shows a loading
 * panel, then FindGame adds a new BSMatchmakingService and wires its callbacks for the current
 * user. On success the game is marked random and either loaded, when an opponent exists, or reset
 * and started as a new challenge. On failure the error stays on screen for half a second before
 * the menu returns.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;

public class NewMatchMakingHandler : MonoBehaviour {
	public static NewMatchMakingHandler instance;

	private BSMatchmakingService matchmakingService;

	private string currentErrorMessage;

	private bool loading;

	private void Awake() {
		instance = this;
	}

	public void StartMatchmaking() {
		Debug.Log("NewMatchMakingHandler - StartMatchmaking");
		StartCoroutine(MatchmakingRoutine());
	}

	private IEnumerator MatchmakingRoutine() {
		NewLoadPanel.instance.Show("Finding random game...");
		// Waits one frame so the loading panel can draw before the request starts.
		yield return null;
		FindGame();
	}

	public void FindGame() {
		currentErrorMessage = null;
		matchmakingService = base.gameObject.AddComponent<BSMatchmakingService>();
		matchmakingService.OnMatchmakingSuccess = MatchmakingSuccess;
		matchmakingService.OnMatchmakingFailure = MatchmakingFailure;
		matchmakingService.StartMatchmaking(BSUserManager.Instance.CurrentUser);
	}

	private void MatchmakingSuccess(BSGame game, bool hasOpponent) {
		Debug.Log("NewMatchMakingHandler - MatchmakingSuccess");
		StatsTracking.logEvent("randomGameStarted");
		matchmakingService = null;
		game.RandomGame = true;
		if (hasOpponent) {
			NewAsyncGameMenu.instance.LoadGame(game);
		}
		else {
			GameState.ResetForMatchmaking(game);
			StartCoroutine(NewAsyncGameMenu.instance.StartChallenge(false));
		}
	}

	private void MatchmakingFailure(BSError error) {
		Debug.LogError("Failed to find game: " + error);
		matchmakingService = null;
		StartCoroutine(FinishedWithFailure("Error: " + error.Message));
	}

	private IEnumerator FinishedWithFailure(string resultMessage) {
		NewLoadPanel.instance.Show(resultMessage);
		// Uses unscaled real time, so the half-second wait still ends when Time.timeScale is zero.
		float waitTime = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - waitTime < 0.5f) {
			yield return null;
		}
		NewLoadPanel.Off();
		NewAsyncGameMenu.instance.Show();
	}
}
