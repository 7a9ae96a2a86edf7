/*
 * Shows a loading panel while currentGame is reported to the server, then runs a follow-up action.
 * Activate picks the path: with both a game and a GameState it serializes the state and submits it
 * through an update service, with only a game it deletes that game through a delete service, and
 * with neither it returns to the game list. Both service paths first remove the game's cached
 * state and add their service as a component on this object. When a service answers, the services
 * are destroyed and a result message shows for half a second. Then success calls finishedCallback
 * and failure reopens the game list.
 */
using UnityEngine;
using System.Collections.Generic;

public class FinishGameMenuHandler : MonoBehaviour, IMenuHandler
{
    public GenericLoadingMenuView view;
    public BSGame currentGame;
    public GameState gameState;
    public System.Action finishedCallback;
    public bool runAds;

    private BSUpdateGameService updateGameService;
    private BSDeleteGameService deleteGameService;
    private string currentErrorMessage;
    
    private bool loading;
    
    public bool ShowBanners { get { return true; } }
    public bool CanUseBackButton { get { return false; } }
    public bool AddToMenuStack { get { return false; } }

    void Awake()
    {
        gameObject.SetActive(false);
    }

    public void Activate()
    {
        gameObject.active = true;

        view.UpdateMessage("Sending game data...");
        view.Show();

        // The caller must set currentGame and gameState before Activate. A null gameState with a
        // game present means removal instead of submission.
        if (currentGame != null && gameState != null)
        {
            SubmitGame();
        }
        else if (currentGame != null)
        {
            RemoveGame();
        }
        else
        {
            MenuManager.Instance.OpenGameList();
        }

    }

    public void Deactivate()
    {
        gameObject.active = false;
        view.Hide();
    }
    
    public void SubmitGame()
    {
        GameStateCache.Delete (currentGame);
        
        currentErrorMessage = null;
        updateGameService = gameObject.AddComponent<BSUpdateGameService>();
        updateGameService.OnUpdateGameSuccess += UpdateGameSuccess;
        updateGameService.OnUpdateGameFailure += UpdateGameFailure;
        
        // The outcome reads the round from the shared GameState.instance, not from the gameState
        // field. Example: the local user is player one at round 4, which gives "Win". Round 3, or
        // player two at any round, gives "Lose".
        bool isLocalUserPlayerOne = BSUserManager.Instance.CurrentUser.Uuid == currentGame.UuidOne;
        int round = GameState.instance.GetCurrentRound();
        string outcome = isLocalUserPlayerOne && round % 2 == 0 ? "Win" : "Lose";
        
        IGameStateSerializer serializer = GameStateSerializer.GetSerializer(gameState);
        byte[] gameData = serializer.Serialize(gameState);
        
        updateGameService.UpdateGame(BSUserManager.Instance.CurrentUser, currentGame, gameData, outcome, null);
    }

    public void RemoveGame()
    {
        GameStateCache.Delete (currentGame);
        
        currentErrorMessage = null;
        deleteGameService = gameObject.AddComponent<BSDeleteGameService>();
        deleteGameService.OnDeleteGameSuccess += DeleteGameSuccess;
        // Delete failures use the update failure handler, so both paths end the same way.
        deleteGameService.OnDeleteGameFailure += UpdateGameFailure;
        
        deleteGameService.DeleteGame(BSUserManager.Instance.CurrentUser, currentGame);
    }
    
    private void ReleaseServices()
    {
        if (updateGameService != null) Destroy(updateGameService);
        if (deleteGameService != null) Destroy(deleteGameService);
    }

    private void UpdateGameSuccess(BSGame game)
    {
        ReleaseServices();
        updateGameService = null;
        deleteGameService = null;
        // finishedCallback is invoked without a null check, so callers must assign it before
        // Activate.
        StartCoroutine(Finished("Submitted!", () => { finishedCallback(); }));
    }

    private void DeleteGameSuccess(string uuid)
    {
        ReleaseServices();
        updateGameService = null;
        deleteGameService = null;
        StartCoroutine(Finished("Submitted!", () => { finishedCallback(); }));
    }
    
    private void UpdateGameFailure(BSError error)
    {
        Debug.LogError("Error updating game: " + error);
        ReleaseServices();
        updateGameService = null;
        deleteGameService = null;
        StartCoroutine(Finished("Error: " + error.Message, () => { MenuManager.Instance.OpenGameList(); }));
    }
    
    private System.Collections.IEnumerator Finished(string resultMessage, System.Action callback)
    {
        view.UpdateMessage(resultMessage);
        
        // Real time is used so the half-second pause still elapses when Time.timeScale is zero.
        float startTime = Time.realtimeSinceStartup;
        while(Time.realtimeSinceStartup - startTime < 0.5f) yield return null;
        
        callback();
    }
    
}
