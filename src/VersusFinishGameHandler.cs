/*
 * Finishes a versus game on the server and then shows a short result panel. SubmitGame serializes
 * the game state, awards energy and sends it through a self-destroying update-service component.
 * RemoveGame deletes the game through a delete-service component instead. Both success handlers
 * run the stored finishedCallback after the panel closes. Both failures return to the main menu.
 */
using UnityEngine;
using System.Collections;

public class VersusFinishGameHandler : MonoBehaviour {
	public BSGame currentGame = null;
	public GameState gameState = null;
	public System.Action finishedCallback = null;
	public bool runAds = false;
	BSUpdateGameService updateGameService = null;

	BSDeleteGameService deleteGameService = null;
	
	private string currentErrorMessage;
	private bool loading;
	
	/// <summary>
	/// Drops the cached state before the network call, so a failed upload leaves no local copy. The
	/// result string is "Win" only when the local user is player one and the round is even. Every
	/// other case sends "Lose".
	/// </summary>
	public void SubmitGame(BSGame game, GameState gameState, bool runAds, System.Action finishedCallback) {
		Debug.LogError("VersusFinishGameHandler - Submitting finished game");
		this.currentGame = game;
		this.gameState = gameState;
		this.runAds = runAds;
		this.finishedCallback = finishedCallback;

		GameStateCache.Delete(currentGame);

		currentErrorMessage = null;
		updateGameService = gameObject.AddComponent<BSUpdateGameService>();
		updateGameService.destroyWhenFinished = true;
		
		updateGameService.OnUpdateGameSuccess += UpdateGameSuccess;
		updateGameService.OnUpdateGameFailure += UpdateGameFailure;
		
		bool isPlayerOne = BSUserManager.Instance.CurrentUser.Uuid == currentGame.UuidOne;
		int rounds = GameState.instance.GetCurrentRound() % 2;

		string victoryStr = (isPlayerOne && rounds == 0) ? "Win" : "Lose";
		IGameStateSerializer serializer = GameStateSerializer.GetSerializer(gameState);
		byte[] data = serializer.Serialize(gameState);

		// get energy for victory/defeat
		Debug.Log("Energy Regen -- Victory");
		// Energy is awarded only below the stored cap, which falls back to energyMax when no value
		// is stored.
		if(SinglePlayerEnergyManager.Instance.CurrentEnergy < KeychainPrefs.GetInt(SinglePlayerEnergyManager.KEY_MAXENERGY, SinglePlayerConstants.energyMax)) {
			Debug.Log("Energy Regen -- Victory - log flurry");
			StatsTracking.logEvent("energyEarned", "Amount", SinglePlayerConstants.mulitplayerMatchCompletionEnergyAward.ToString());
			SinglePlayerEnergyManager.Instance.EarnEnergy(SinglePlayerConstants.mulitplayerMatchCompletionEnergyAward);
			GameMain.instance.dialog.ShowOk("Energy Earned", "You earned: " + SinglePlayerConstants.mulitplayerMatchCompletionEnergyAward + " Energy\n from that multiplayer game!", "Continue", null, false, false, false);
		} else {
			Debug.Log("Energy Regen -- Victory - Didn't log flurry");
		}

		Debug.LogError("VersusFinishGameHandler - Submitting finished game");
		updateGameService.UpdateGame(BSUserManager.Instance.CurrentUser, currentGame, data, victoryStr, null);
	}
	
	public void RemoveGame() {
		GameStateCache.Delete(currentGame);

		currentErrorMessage = null;
		deleteGameService = gameObject.AddComponent<BSDeleteGameService>();
		deleteGameService.destroyWhenFinished = true;
		
		deleteGameService.OnDeleteGameSuccess += DeleteGameSuccess;
		// Delete failures share the update failure handler, so they also end at the main menu.
		deleteGameService.OnDeleteGameFailure += UpdateGameFailure;
		deleteGameService.DeleteGame(BSUserManager.Instance.CurrentUser, currentGame);
	}
	
	/// <summary>
	/// Clearing both service references lets a later submit or remove create new components.
	/// </summary>
	private void UpdateGameSuccess(BSGame game) {
		updateGameService = null;
		deleteGameService = null;
		Debug.LogError("VersusFinishGameHandler - update game success");
		StartCoroutine(Finished("Submitted!", false, delegate ()
		{
			finishedCallback();
		}));
	}

	private void DeleteGameSuccess(string uuid) {
		updateGameService = null;
		deleteGameService = null;
		Debug.LogError("VersusFinishGameHandler - delete game success");
		StartCoroutine(Finished("Submitted!", false, delegate ()
		{
			finishedCallback();
		}));
	}
	
	private void UpdateGameFailure(BSError error) {
		updateGameService = null;
		deleteGameService = null;
		Debug.LogError("VersusFinishGameHandler - update game failure: " + error);
		StartCoroutine(Finished("Error: " + error.Message, true, delegate ()  {
			NewMainMenu.instance.Show(false);
			CardGameManager.instance.Hide();
		}));
	}
	
	/// <summary>
	/// Waits in real time, 4 s for errors and 1.5 s otherwise, before hiding the panel and running
	/// the callback.
	/// </summary>
	private IEnumerator Finished(string resultMessage, bool error, System.Action callback) {
		NewLoadPanel.On(resultMessage);
		float startTime = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup - startTime < (error ? 4f: 1.5f)) {
			yield return null;
		}
		NewLoadPanel.Off();
		callback();
	}
}
