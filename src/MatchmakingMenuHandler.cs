/*
 * Starts matchmaking as soon as it is activated and routes the result. On success, a game that
 * already has an opponent is loaded through MenuManager, while a game still waiting for one has
 * GameState reset and starts locally. On failure, the error shows for half a second before the
 * game list opens.
 */
using UnityEngine;
using System.Collections;

public class MatchmakingMenuHandler : MonoBehaviour, IMenuHandler {
	public GenericLoadingMenuView view;
	private BSMatchmakingService matchmakingService;
	
	private string currentErrorMessage;
	private bool loading;
	
	public bool ShowBanners {
		get { return true; }
	}
	
	public bool CanUseBackButton {
		get { return false; }
	}

	public bool AddToMenuStack {
		get { return false; }
	}
	
	private void Awake()
	{
		gameObject.SetActive(false);
	}
	
	public void Activate()
	{
		gameObject.active = true;
		view.UpdateMessage("Finding match...");
		view.Show();
		
		FindGame();
	}

	public void Deactivate()
	{
		gameObject.active = false;
		view.Hide();
	}
	
	public void FindGame()
	{
		// Rest stuff
		currentErrorMessage = null;
		
		// Set up service
		matchmakingService = gameObject.AddComponent<BSMatchmakingService>();
		// The handlers are assigned with = rather than +=, so this service reports only to these
		// two methods.
		matchmakingService.OnMatchmakingSuccess = MatchmakingSuccess;
		matchmakingService.OnMatchmakingFailure = MatchmakingFailure;
		matchmakingService.StartMatchmaking(BSUserManager.Instance.CurrentUser);
	}
	
	private void MatchmakingSuccess(BSGame game, bool hasOpponent)
	{
		StatsTracking.logEvent( "randomGameStarted" );
		
		matchmakingService = null;
		// A game without an opponent starts locally, the same way LoadGameMenuHandler treats a
		// pending matchmade game.
		if(hasOpponent) {
			MenuManager.Instance.LoadGame(game);
		}
		else {
			GameState.ResetForMatchmaking(game);
			GameHud.GetInstance.DoPlayButtonStuff();
			MenuManager.Instance.GameStarting();
		}
	}
	
	private void MatchmakingFailure(BSError error)
	{
		Debug.LogError("Failed to find game: " + error);
		matchmakingService = null;
		StartCoroutine(FinishedWithFailure("Error: " + error.Message));
	}

	private IEnumerator FinishedWithFailure(string resultMessage)
	{
		// Finished!
		view.UpdateMessage(resultMessage);
		float startTime = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup - startTime < 0.5f) {
			yield return null;
		}
		MenuManager.Instance.OpenGameList();
	}
}
