/*
 * Backs the password screen that MenuManager pushes when the user manager asks for a password,
 * after filling in emailAddress and passwordEnteredCallback. While active it listens to
 * user-manager events and repaints the view. The loading state passed to the view is true while
 * the user manager is working or a reset request is pending. Deactivate unsubscribes from those
 * events and cancels any pending reset.
 */
using UnityEngine;

public abstract class PasswordMenuView : UIPanelHelper {
    public abstract void SetHandler(PasswordMenuHandler handler);
    public abstract void UpdateState(string userEmail, bool loading, string errorMessage);
}

/// <summary>
/// The user manager's response to the entered password arrives through UserUpdated and LoginError.
/// </summary>
public class PasswordMenuHandler : MonoBehaviour, IMenuHandler {
    public PasswordMenuView view;
    private string currentErrorMessage;
    
    public string emailAddress;
    public BSUserManager.PasswordResponseDelegate passwordEnteredCallback;

    private bool loading;
    private BSResetPasswordService passwordResetService;
    
    public bool ShowBanners {
        get {
            return false;
        }
    }
    
    /// <summary>
    /// Back is blocked while a user-manager request is running.
    /// </summary>
    public bool CanUseBackButton {
        get {
            return ! BSUserManager.Instance.IsWorking;
        }
    }

    public bool AddToMenuStack {
        get {
            return true;
        }
    }
    
    /// <summary>
    /// The view is linked to this handler before the object is hidden.
    /// </summary>
    void Awake(){
        view.SetHandler(this);
        gameObject.SetActive(false);
    }
    
    /// <summary>
    /// The error is cleared on every activation. Subscriptions are made here and removed in
    /// Deactivate, so events reach this handler only while it is the shown menu.
    /// </summary>
    public void Activate() {
        gameObject.active = true;

        currentErrorMessage = null;
        view.UpdateState(emailAddress, BSUserManager.Instance.IsWorking || passwordResetService != null, null);
        view.Show();
        BSUserManager.OnCurrentUserUpdated += UserUpdated;
        BSUserManager.OnLoginError += LoginError;
        BSUserManager.OnWorkingStatusChanged += WorkingStatusChanged;
    }
    
    /// <summary>
    /// A pending reset is detached and cancelled, and its reference cleared, so reopening the
    /// screen does not show a stale loading state.
    /// </summary>
    public void Deactivate() {
        gameObject.active = false;
        view.Hide();
        BSUserManager.OnCurrentUserUpdated -= UserUpdated;
        BSUserManager.OnLoginError -= LoginError;
        BSUserManager.OnWorkingStatusChanged -= WorkingStatusChanged;
        if (passwordResetService != null) {
            passwordResetService.OnResetPasswordSuccess -= ResetPasswordSuccess;
            passwordResetService.OnResetPasswordFailure -= ResetPasswordFailure;
            passwordResetService.Cancel();
            passwordResetService = null;
        }
    }
    
    /// <summary>
    /// An empty or null password shows a dialog and the callback is not invoked. Otherwise the
    /// password goes to the user manager's callback, and the outcome returns through UserUpdated or
    /// LoginError.
    /// </summary>
    public void DoLogin(string password) {
        if (string.IsNullOrEmpty(password)) {
            GenericDialog.OnYesClicked no=new GenericDialog.OnYesClicked(
                delegate {
                    return;
                }
            );
            GameHud.GetInstance.dialog.ShowOk("Oops", "Please enter your password.", "", no, false, false, false);
			return;
		}

        currentErrorMessage = null;
        passwordEnteredCallback(password);
    }
    
    public void Cancel() {
        // Goes back to the welcome menu by resetting the stack, not by popping this screen.
        MenuManager.Instance.OpenLoginMenu();
    }
    
    public void ForgotPassword() {
        // Ignored when there is no email or a reset request is already pending, so only one
        // service component exists at a time.
        if (string.IsNullOrEmpty(emailAddress) || passwordResetService != null) {
            return;
        }

        passwordResetService = gameObject.AddComponent<BSResetPasswordService>();
        passwordResetService.OnResetPasswordSuccess += ResetPasswordSuccess;
        passwordResetService.OnResetPasswordFailure += ResetPasswordFailure;
        passwordResetService.ResetPassword(emailAddress);
        view.UpdateState(emailAddress, BSUserManager.Instance.IsWorking || passwordResetService != null, currentErrorMessage);
    }

    private void UserUpdated(bool isLoggedIn, BSUser user, bool isRefresh) {
        if (! isLoggedIn) {
            view.UpdateState(emailAddress, BSUserManager.Instance.IsWorking || passwordResetService != null, currentErrorMessage);
        }
    }

    private void LoginError(BSError error) {
        // Error code 403 is shown as a wrong password; any other error shows the server's message.
        currentErrorMessage = error.ErrorCode == 403 ? "Incorrect password. Please try again." : error.Message;
        view.UpdateState(emailAddress, BSUserManager.Instance.IsWorking || passwordResetService != null, currentErrorMessage);
    }

    private void WorkingStatusChanged(bool isWorking) {
        view.UpdateState(emailAddress, BSUserManager.Instance.IsWorking || passwordResetService != null, currentErrorMessage);
    }

    /// <summary>
    /// Clearing the reference ends the loading state and lets another reset request start.
    /// </summary>
    private void ResetPasswordSuccess() {
        GenericDialog.OnYesClicked no=new GenericDialog.OnYesClicked(
            delegate {
                return;
            }
            );
        GameHud.GetInstance.dialog.ShowOk("Email Sent", "An email has been sent to " + emailAddress + " with instructions to reset your password.", "", no, false, false, false);

        passwordResetService = null;
        view.UpdateState(emailAddress, BSUserManager.Instance.IsWorking || passwordResetService != null, currentErrorMessage);
    }

    private void ResetPasswordFailure(BSError error) {
        GenericDialog.OnYesClicked no=new GenericDialog.OnYesClicked(
            delegate {
                return;
            }
        );
        GameHud.GetInstance.dialog.ShowOk("Error", "Failed to reset password. Please check your internet connection and try again in a few minutes", "", no, false, false, false);

        passwordResetService = null;
        view.UpdateState(emailAddress, BSUserManager.Instance.IsWorking || passwordResetService != null, currentErrorMessage);
    }
}
