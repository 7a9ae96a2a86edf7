/*
 * Reloads a saved game and reports the outcome through caller-supplied callbacks. LoadGame first
 * lets NewAsyncGameMenu take over a pending matchmade game or a cached state, and only otherwise
 * asks the game data service. The service is a component on this GameObject, added on demand, and
 * its success and failure events are subscribed in OnEnable and unsubscribed in OnDisable. On
 * success the bytes are deserialized and the game state is reset to the selected game before the
 * loaded callback runs; on failure only the error callback runs. The static instance is set in
 * Awake.
 */
using UnityEngine;

public class ReloadGame : MonoBehaviour {
	
	// ################################################### Delegates
	
	public delegate void OnGameLoaded();
	public delegate void OnError();
	
	
	// ################################################## Variables
	
	private OnError onErrorDel = null;
	private OnGameLoaded onGameLoadedDel = null;
	
	private BSGetGameDataService getGameDataService = null;
	
	public BSGame selectedGame = null;
	private string currentErrorMessage = null;
	private bool loading = false;
	
	public static ReloadGame instance;
	
	// ################################################### MonoBehaviour Messages
	
	void Awake()
	{
		instance = this;
	}
	
	void OnEnable()
	{
		getGameDataService = GetGetGameService();
		getGameDataService.OnGetGameDataSuccess += this.GetGameDataSuccess;
		getGameDataService.OnGetGameDataFailure += this.GetGameDataFailure;
	}
	
	void OnDisable()
	{
		getGameDataService = GetGetGameService();
		getGameDataService.OnGetGameDataSuccess -= this.GetGameDataSuccess;
		getGameDataService.OnGetGameDataFailure -= this.GetGameDataFailure;
	}
	
	
	// ################################################### Private
	
	private BSGetGameDataService GetGetGameService()
	{
		// Adds the service component only if absent, so every call returns the same component and
		// the handlers subscribed in OnEnable stay attached to it.
		if(this.gameObject.GetComponent(typeof(BSGetGameDataService)) == null)
        	this.gameObject.AddComponent(typeof(BSGetGameDataService));

        return this.gameObject.GetComponent(typeof(BSGetGameDataService)) as BSGetGameDataService;
	}
	
	
	// ################################################### Public
	
	public void LoadGame(BSGame gameToReload, OnGameLoaded del, OnError errorDel)
	{
		this.onGameLoadedDel = del;
		onErrorDel = errorDel;
		selectedGame = gameToReload;

		Debug.Log("ReloadGame.LoadGame()");
		
		// In this path and the cache path below, this class invokes neither stored callback.
		if(NewAsyncGameMenu.instance.CheckForPendingMatchmadeGame(selectedGame))
		{
			Debug.Log("ReloadGame.LoadGame() - pending matched game");
			return;
		}
		
		if(NewAsyncGameMenu.instance.TryLoadFromCache(selectedGame))
		{
			Debug.Log("ReloadGame.LoadGame() - load from cache");
			return;
		}

		currentErrorMessage = null;
		
		Debug.Log("ReloadGame.LoadGame() - load game from data service");
		// Fetches the component again because the field is cleared to null after each completed
		// request.
		GetGetGameService().GetGameData(selectedGame);
	}
	

	private void GetGameDataSuccess(byte[] data)
	{
		Debug.Log ("LoadGameMenuHandler.LoadGame() - load game from data service SUCCESS");
		// Only the reference is cleared; the component and its event subscriptions remain on the
		// GameObject until OnDisable.
		getGameDataService = null;
		
		// The deserializer is chosen from the received bytes themselves, then applied to those
		// same bytes.
		IGameStateDeserializer deserializer = GameStateDeserializer.GetDeserializer(data);
		GameState gameState = deserializer.Deserialize(data);
		
		Debug.Log("LoadGameMenuHandler.LoadGame() - GameState = " + gameState + ", raw data byte count= " + gameState.GetByteData().Length);
		
		GameState.ResetWithActiveGame(selectedGame, gameState);
		
		if(onGameLoadedDel != null)
			onGameLoadedDel();
	}
	
	private void GetGameDataFailure(BSError error)
	{
		Debug.Log ("LoadGameMenuHandler.LoadGame() - load game from data service FAILURE");
		getGameDataService = null;
		
		// The BSError details are not passed on; the callback takes no arguments.
		if(onErrorDel != null)
			onErrorDel();
	}
	
}
