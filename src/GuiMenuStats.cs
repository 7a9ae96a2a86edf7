/*
 * Runs the stats screen. On each enable it shows the load screen, adds a BSGetUserService
 * component and asks it for the current user. Wins, losses and their sum come from the success
 * callback, while highest combo, highest score and friends played are read from KeychainPrefs at
 * once. OnDisable unsubscribes, cancels and destroys the service, so every enable starts with a
 * new request.
 */
using UnityEngine;

public class GuiMenuStats : UIPanelHelper 
{
    /// <summary>
    /// Keys for KeychainPrefs values; they are public, static and not readonly, so any code can
    /// reassign them.
    /// </summary>
    public static string LIFE_VICTORIES_KEY = "lifeWins";
    public static string LIFE_LOSSES_KEY = "lifeLosses";
    public static string LIFE_GAMES_COMPLETE_KEY = "lifeGamesC";
    public static string LIFE_HIGHEST_SCORE_ROUND_KEY = "lifeHighScoreRound";
    public static string LIFE_HIGHEST_SCORE_KEY = "lifeHighScore";
    public static string LIFE_FRIENDS_PLAYED_KEY = "lifeFriendsPlayed";
    public static string LIFE_COINS_KEY = "lifeCoins";
    public static string LAST_OUTCOME_KEY = "lastOutcome";
    public static string FRIENDS_LIST = "friendList";

    //HUD fields
    public UILabel victories;
    public UILabel losses;
    public UILabel gamesCompleted;
    public UILabel highestCombo;
    public UILabel highestScore;
    public UILabel friendsPlayed;


    private BSGetUserService getUserService;


    private void Start()
	{
	}	
	
	protected override void OnEnable()
	{
		base.OnEnable();

        GameHud.GetInstance.ShowLoadScreen(string.Empty);

        // A new service component is added on every enable; OnDisable destroys it, so only one
        // exists per visible period.
        getUserService = gameObject.AddComponent<BSGetUserService>();
        getUserService.OnGetUserSuccess += OnGetUserSuccess;
        getUserService.OnGetUserFailure += OnGetUserFailure;

        // Without a logged-in user there is no request, the load screen is hidden at once, and the
        // server counts stay "0".
        if (BSUserManager.Instance != null && BSUserManager.Instance.LoggedIn && BSUserManager.Instance.CurrentUser != null)
            getUserService.GetUserByUuid (BSUserManager.Instance.CurrentUser.Uuid);

        else
        {
            Debug.LogError("Ruh roh");
            GameHud.GetInstance.HideLoadScreen();
        }

        // These placeholders overwrite any counts already set during the call above, so they only
        // hold if the service answers later.
        victories.text = "0";
        losses.text = "0";
        gamesCompleted.text = "0";

        if(highestCombo)
            highestCombo.text = KeychainPrefs.GetInt(LIFE_HIGHEST_SCORE_ROUND_KEY, 0).ToString();

        if(highestScore)
		    highestScore.text = KeychainPrefs.GetInt(LIFE_HIGHEST_SCORE_KEY, 0).ToString();

        if(friendsPlayed)
    		friendsPlayed.text = KeychainPrefs.GetInt(LIFE_FRIENDS_PLAYED_KEY, 0).ToString();
    }

    private void OnDisable()
    {
        if (getUserService != null)
        {
            // Handlers are removed before Cancel and Destroy so the service cannot call back into
            // this disabled panel.
            getUserService.OnGetUserFailure -= OnGetUserFailure;
            getUserService.OnGetUserSuccess -= OnGetUserSuccess;
            getUserService.Cancel();
            Destroy(getUserService);
            getUserService = null;
        }
    }

    private void OnGetUserSuccess(BSUser user)
    {
        GameHud.GetInstance.HideLoadScreen();

        victories.text = user.Wins.ToString();
        losses.text = user.Losses.ToString();
        // Games completed is the sum of wins and losses; for example, 7 wins and 3 losses show
        // "10".
        gamesCompleted.text = (user.Wins + user.Losses).ToString();
    }

    private void OnGetUserFailure(BSError error)
    {
        GameHud.GetInstance.HideLoadScreen();
        // On failure the counts stay at "0" and an error dialog with no delegate is shown.
        GameHud.GetInstance.dialog.ShowOk("Network Error", "Unable to retrieve stats from server at this time", "Yes", null);
    }

    // handle close clicked
	public void OnCloseClicked()
	{
		GameHud.GetInstance.PlayButtonSound();
		
		Hide();
	}
}
