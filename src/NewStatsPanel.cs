/*
 * Stats panel. Show fills the combo, score and friends labels from KeychainPrefs and zeroes the
 * win and loss labels. A BSGetUserService component then fetches the logged-in user, and the
 * success handler fills wins, losses and their sum. The load panel covers the request. Hide
 * cancels a pending request and returns to the main menu.
 */
using UnityEngine;

public class NewStatsPanel : NewPanelParent
{
	public static NewStatsPanel instance;
	
	public UILabel victories;
	public UILabel losses;
	public UILabel gamesCompleted;
	public UILabel highestCombo;
	public UILabel highestScore;
	public UILabel friendsPlayed;
	
	BSGetUserService getUserService;
	
	
	void Awake()
	{
		instance = this;
		base.Awake();
	}
	
	public void Show()
	{
		// Registers OnCloseClicked as the back-button action each time the panel opens.
		BackButtonManager.Instance.OnBackButtonPressed(OnCloseClicked);
		
		NewLoadPanel.instance.Show();
		// A new service component is added on every Show; Hide only detaches and cancels it.
		getUserService = gameObject.AddComponent<BSGetUserService>();
		getUserService.OnGetUserSuccess += OnGetUserSuccess;
		getUserService.OnGetUserFailure += OnGetUserFailure;

		// Without a logged-in current user, no request is made and the labels keep their local
		// values.
		if(BSUserManager.Instance != null &&
			BSUserManager.Instance.LoggedIn && BSUserManager.Instance.CurrentUser != null)
		{
			getUserService.GetUserByUuid(BSUserManager.Instance.CurrentUser.Uuid);
		}
		else
		{
			Debug.LogError ("Ruh roh, couldn't get user, can't load stats");
			NewLoadPanel.instance.Hide();
		}

		// Placeholders until the server response fills wins and losses.
		victories.text = "0";
		losses.text = "0";
		gamesCompleted.text = "0";
		if(highestCombo)
			highestCombo.text = KeychainPrefs.GetInt(SinglePlayerConstants.LIFE_HIGHEST_SCORE_ROUND_KEY, 0).ToString();
		if(highestScore)
			highestScore.text = KeychainPrefs.GetInt(SinglePlayerConstants.LIFE_HIGHEST_SCORE_KEY, 0).ToString();
		if(friendsPlayed)
			friendsPlayed.text = KeychainPrefs.GetInt(SinglePlayerConstants.LIFE_FRIENDS_PLAYED_KEY, 0).ToString();
		
		Show(false);
	}
	
	public void Hide()
	{
		if(getUserService != null)
		{
			getUserService.OnGetUserFailure -= OnGetUserFailure;
			getUserService.OnGetUserSuccess -= OnGetUserSuccess;
			getUserService.Cancel();
			getUserService = null;
			NewLoadPanel.instance.Hide();
		}
		NewMainMenu.instance.Show(false);
		
		base.Hide ();
		
	}
	
	void OnGetUserSuccess(BSUser user)
	{
		NewLoadPanel.instance.Hide();
		
		victories.text = user.Wins.ToString();
		losses.text = user.Losses.ToString();
		// Games completed is wins plus losses, e.g. 7 + 3 shows 10.
		gamesCompleted.text = (user.Wins + user.Losses).ToString();
	}
	
	void OnGetUserFailure(BSError error)
	{
		NewGenericDialog.instance.ShowOk("Network Error","Unable to retrieve stats from server at this time", "Yes");
		
		NewLoadPanel.instance.Hide();
	}

	public void OnCloseClicked()
	{
		Hide();
	}
}
