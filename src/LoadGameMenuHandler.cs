/*
 * Loads a selected game and starts play, trying three sources in order. A game with no other
 * player yet, where it is this user's turn, is reset for matchmaking. Otherwise a cached state is
 * used if GameStateCache has one, and only when both checks fail is the data fetched from the
 * server and deserialized. Each success path resets GameState, runs the HUD play-button setup and
 * tells MenuManager the game is starting; a server failure shows the error for half a second and
 * returns to the game list.
 */
using UnityEngine;
using System.Collections;

public class LoadGameMenuHandler : MonoBehaviour, IMenuHandler {
	public GenericLoadingMenuView view;
	private BSGetGameDataService getGameDataService;
	
	// Input
	public BSGame selectedGame;
	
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
		view.UpdateMessage("Loading game data...");
		view.Show();
		
		if(selectedGame != null) {
			LoadGame();
		}
		else {
			MenuManager.Instance.OpenGameList();
		}
	}
	
	public void Deactivate()
	{
		gameObject.active = false;
		view.Hide();
	}
	
	private void LoadGame()
	{
		Debug.Log("LoadGameMenuHandler.LoadGame()");
		
		// The matchmade check comes first, so such a game never reads the cache or asks the
		// server.
		if(CheckForPendingMatchmadeGame()) {
			Debug.Log("LoadGameMenuHandler.LoadGame() - pending matched game");
		}
		else if(TryLoadFromCache()) {
			Debug.Log("LoadGameMenuHandler.LoadGame() - load from cache");
		}
		else {
			// Rest stuff
			currentErrorMessage = null;
			
			Debug.Log("LoadGameMenuHandler.LoadGame() - load game from data service");
			
			// Set up data service
			getGameDataService = gameObject.AddComponent<BSGetGameDataService>();
			getGameDataService.OnGetGameDataSuccess += GetGameDataSuccess;
			getGameDataService.OnGetGameDataFailure += GetGameDataFailure;
			getGameDataService.GetGameData(selectedGame);
		}
	}

	private bool CheckForPendingMatchmadeGame()
	{
		// A null OtherUuid means no opponent has joined yet; the game counts as pending only when
		// it is also this user's turn.
		if(selectedGame.OtherUuid == null && selectedGame.IsMyTurn()) {
			Debug.Log("LoadGameMenuHandler.CheckForPendingMatchmadeGame() ");
			
			GameState.ResetForMatchmaking(selectedGame);
			GameHud.GetInstance.DoPlayButtonStuff();
			MenuManager.Instance.GameStarting();
			
			return true;
		}

		return false;
	}
	
	private bool TryLoadFromCache()
	{
		GameState cachedGameState = GameStateCache.Read(selectedGame);
		if(cachedGameState != null) {
			Debug.Log("LoadGameMenuHandler.TryLoadFromCache() ");
			
			GameState.ResetWithActiveGame(selectedGame, cachedGameState);
			GameHud.GetInstance.DoPlayButtonStuff();
			
			MenuManager.Instance.GameStarting();
			
			return true;
		}
		return false;
	}
	
	private void GetGameDataSuccess(byte[] data)
	{
		Debug.Log("LoadGameMenuHandler.LoadGame() - load game from data service SUCCESS");
		
		getGameDataService = null;
		
		// The deserializer is chosen by inspecting the received bytes rather than the selected
		// game.
		IGameStateDeserializer deserializer = GameStateDeserializer.GetDeserializer(data);
		GameState state = deserializer.Deserialize(data);
		
		GameState.ResetWithActiveGame(selectedGame, state);
		GameHud.GetInstance.DoPlayButtonStuff();
		
		MenuManager.Instance.GameStarting();
	}
	
	private void GetGameDataFailure(BSError error)
	{
		Debug.Log("LoadGameMenuHandler.LoadGame() - load game from data service FAILURE");
		
		getGameDataService = null;
		StartCoroutine(FinishedWithFailure("Error: " + error.Message));
	}
	
	private IEnumerator FinishedWithFailure(string resultMessage)
	{
		// Finished!
		view.UpdateMessage(resultMessage);
		float startTime = Time.realtimeSinceStartup;
		// The same 0.5 s real-time pause as in the other loading handlers, so the error stays
		// readable before the game list opens.
		while(Time.realtimeSinceStartup - startTime < 0.5f) {
			yield return null;
		}
		MenuManager.Instance.OpenGameList();
	}
}
