/*
 * Handles the screen for starting a game against someone chosen by email, by random matchmaking,
 * or by sending an email invite. StartGame validates the address and rejects the user's own. It
 * then resets the shared game state for a partial user with that email and starts play without a
 * server lookup. A user lookup service, when one is held, reports through GetUserSuccess or
 * GetUserFailure, and an unknown user turns into an offer to send an email invite. Deactivate
 * unsubscribes and destroys any lookup service still held.
 */
using UnityEngine;

public class InviteListMenuHandler : MonoBehaviour, IMenuHandler
{
    public InviteListMenuView view;
    private BSGetUserService getUserService;
    
    private string currentEmail;

    public bool ShowBanners { get { return false; } }
    public bool CanUseBackButton { get { return true; } }
    public bool AddToMenuStack { get { return true; } }

    private void Awake()
    {
        view.SetHandler(this);
        gameObject.SetActive(false);
    }

    public void Activate()
    {
        currentEmail = null;
        
        gameObject.active = true;
        view.Show();
    }

    public void Deactivate()
    {
        currentEmail = null;
        
        gameObject.active = false;
        if(getUserService != null)
        {
            UnobserveGetUserService();
            Destroy(getUserService);
            getUserService = null;
        }
        view.Hide();
    }
    
    public void StartGame(string userEmail)
    {
        currentEmail = null;
        
        if(!EmailValidator.Validate(userEmail))
        {
            GameHud.GetInstance.dialog.ShowOk("Invalid Email", "Please enter a valid email address.", string.Empty, () => {}, false, false, false);
            return;
        }
        
        // The comparison with the current user's identifier is an exact, case-sensitive string
        // match.
        string currentUser = BSUserManager.Instance.CurrentUser.UserUniq;
        if(currentUser == userEmail)
        {
            GameHud.GetInstance.dialog.ShowOk("Sorry", "Sorry, you cannot challenge yourself.", string.Empty, () => {}, false, false, false);
            return;
        }

		StatsTracking.logEvent("emailFriendGameStarted");
        
		// Only the email is filled in on the partial user.
		BSUser user = BSUser.PartialUser(null, null, userEmail, null);
        GameState.ResetForInvite(user);
		GameHud.GetInstance.DoPlayButtonStuff();
        MenuManager.Instance.GameStarting();
    }
    
    public void StartRandom()
    {
		MenuManager.Instance.StartMatchmaking();
    }
    
    public void GoBack()
    {
        MenuManager.Instance.OpenGameList();
    }
    
    public void SendEmailInvite(string email)
    {
        // EscapeURL turns spaces into '+', and literal plus signs are already escaped, so the
        // replace changes only spaces to %20 for the mailto link. A null address gives an empty
        // recipient.
        string emailStr = email != null
                          ? WWW.EscapeURL(email).Replace("+", "%20")
                          : string.Empty;

        string subjectStr = WWW.EscapeURL("Snow Surfers Beta Invite").Replace("+", "%20");
        
        string bodyStr = WWW.EscapeURL("Check out the Snow Surfer's beta! Android download link: http://beta-download.example/android").Replace("+", "%20");
        
        string url = string.Format("mailto:{0}?subject={1}&body={2}", emailStr, subjectStr, bodyStr);
        Application.OpenURL(url);
    }
    
    private void RefreshView()
    {
        // The view shows loading for as long as a lookup service is held.
        view.UpdateState(getUserService != null);
    }

    private void ObserveGetUserService()
    {
        if(!getUserService) return;
        getUserService.OnGetUserSuccess = GetUserSuccess;
        getUserService.OnGetUserFailure = GetUserFailure;
    }
    
    private void UnobserveGetUserService()
    {
        if(!getUserService) return;
        getUserService.OnGetUserSuccess -= GetUserSuccess;
        getUserService.OnGetUserFailure -= GetUserFailure;
    }
    
    private void GetUserSuccess(BSUser user)
    {
        // Clearing the field ends the loading state before the game starts.
        getUserService = null;
        RefreshView();
        GameState.ResetForInvite(user);
		GameHud.GetInstance.DoPlayButtonStuff();
        MenuManager.Instance.GameStarting();
    }
    
    private void GetUserFailure(BSError error)
    {
        if(IsUnknownUserError(error))
        {
            // Answering yes opens a mail invite addressed to currentEmail.
            GameHud.GetInstance.dialog.ShowYesNo("User Not Found", GetErrorMessage(error), string.Empty, string.Empty,
                () => { SendEmailInvite(currentEmail); },
                () => {}
            );
        }
        else
        {
            GameHud.GetInstance.dialog.ShowOk("Error", GetErrorMessage(error), string.Empty, () => {}, false, false, false);
        }
        
        getUserService = null;
        RefreshView();
    }
    
    /// <summary>
    /// An application error with code 400 is treated as an unknown user.
    /// </summary>
    private bool IsUnknownUserError(BSError error)
    {
        return error.Type == BSError.ErrorType.Application && error.ErrorCode == 400;
    }
    
    private string GetErrorMessage(BSError error)
    {
        // Connection errors are checked first, so they never produce the invite prompt.
        if(error.Type == BSError.ErrorType.Connection)
        {
            return "Unable to connect to server, please check your connection and try again.";
        }
        else if(IsUnknownUserError(error))
        {
            return "User not found, would you like to email them an invite?";
        }
        else
        {
            return "An unknown error has occurred, please try again in a few minutes.";
        }
    }
}
