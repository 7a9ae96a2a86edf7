/*
 * Menu that uploads a game's state and then reports the result. Activate shows the loading view
 * and, when both currentGame and gameState are set, SubmitGame deletes the cached copy, serializes
 * gameState and sends it through a newly added update service component; otherwise it returns to
 * the game list. Either outcome shows a result message for half a second before continuing to
 * finishedCallback on success or to the HUD's menu transition on failure.
 */
using UnityEngine;
using System.Collections;

public class UpdateGameMenuHandler : MonoBehaviour, IMenuHandler 
{
	public GenericLoadingMenuView view;
	
	public BSGame currentGame = null;
	public GameState gameState = null;
	
	public System.Action<BSGame, GameState> finishedCallback = null;

	private BSUpdateGameService updateGameService = null;
	private string currentErrorMessage = null;
	private bool loading = false;
	
	#region IMenuHandler
	public bool ShowBanners { get { return true; } }
	public bool CanUseBackButton { get { return false; } }
	public bool AddToMenuStack { get { return false; } }
	#endregion
	
	void Awake()
	{
		gameObject.SetActive(false);
	}
	
	public void Activate()
	{
		gameObject.active = true;
		view.UpdateMessage("Sending game data...");
		view.Show();
		
		if (currentGame != null && gameState != null)
			SubmitGame();
		else
			MenuManager.Instance.OpenGameList();
	}
	
	public void Deactivate()
	{
		gameObject.active = false;
		view.Hide();
	}

	public void SubmitGame()
	{	
		// The cached copy is deleted before the upload, so it is gone even if the upload then
		// fails.
		GameStateCache.Delete(currentGame);

		currentErrorMessage = null;
		
		// Each submission adds a new service component and subscribes this handler to it.
		updateGameService = gameObject.AddComponent(typeof(BSUpdateGameService)) as BSUpdateGameService;
		
		updateGameService.OnUpdateGameSuccess += UpdateGameSuccess;
		updateGameService.OnUpdateGameFailure += UpdateGameFailure;
		
		IGameStateSerializer serializer = GameStateSerializer.GetSerializer(gameState);
		byte[] gameData = serializer.Serialize(gameState);
		
		updateGameService.UpdateGame(	
			BSUserManager.Instance.CurrentUser,
			currentGame,
			gameData,
			null,
			null
		);
	}

	private void UpdateGameSuccess(BSGame game)
	{
		updateGameService = null;
		
		StartCoroutine(
			Finished("Submitted!", () => finishedCallback(game, gameState))
		);
	}
	
	private void UpdateGameFailure(BSError error)
	{
		updateGameService = null;
		
		StartCoroutine(
			Finished(
				"Error: " + error.Message,
				() => GameHud.GetInstance.AfterGameOverGoToMenu()
			)
		);
		
	}
	
	private IEnumerator Finished(string resultMessage, System.Action callback)
	{	
		view.UpdateMessage(resultMessage);
		
		float startTime = Time.realtimeSinceStartup;
		// Uses real time, so the half-second pause is unaffected by Time.timeScale.
		while (Time.realtimeSinceStartup - startTime < .5f) // Wait half a second.
			yield return null;
		
		callback();
	}
}
