/*
 * Provides the view half of a password login screen. It shows the user's email and forwards
 * cancel, login and forgot-password clicks to the handler given to SetHandler, each with a button
 * sound. UpdateState mirrors the handler's loading and error state into the shared load screen and
 * an error panel, and Show clears the password field each time.
 */
using UnityEngine;

public class GuiMenuPassword : PasswordMenuView
{
    public UILabel emailLabel;
    public UIInput passwordInput;
    public GuiMenuOK okPanel;
    public GuiMenuWaiting waitingPanel;

    private PasswordMenuHandler passwordMenuHandler;
    private string errorMessage;

    /// <summary>
    /// Records whether this view currently has the load screen up, so UpdateState hides it only
    /// when it was shown.
    /// </summary>
    private bool loading = false;

    private void Start()
    {
    }

    private void Update()
    {
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    public override void Show()
    {
        base.Show();
        passwordInput.text = string.Empty;
    }

    public override void SetHandler(PasswordMenuHandler handler)
    {
        passwordMenuHandler = handler;
    }

    public override void UpdateState(string userEmail, bool newLoading, string newErrorMessage)
    {
        emailLabel.text = userEmail ?? string.Empty;
        errorMessage = newErrorMessage ?? string.Empty;

        // An error takes priority over loading: the load screen is hidden if it was up and the
        // error panel opens. Without an error, a change from loading to not loading hides the
        // screen, not loading to loading shows it, and two false values in a row change nothing.
        if (errorMessage != string.Empty)
        {
            if(loading)
                GameHud.GetInstance.HideLoadScreen();
            loading = false;
            okPanel.Show("Error!", errorMessage);
        }

        else if(newLoading || loading)
        {
            if(loading && !newLoading)
                GameHud.GetInstance.HideLoadScreen();
            
            if(newLoading)
                GameHud.GetInstance.ShowLoadScreen(string.Empty);

            loading = newLoading;
        }
    }

    public void OnCancelClicked()
    {
        GameHud.GetInstance.PlayButtonSound();

        // SetHandler must have been called first, or each click handler here fails on a null
        // handler.
        passwordMenuHandler.Cancel();
    }

    public void OnLoginClicked()
    {
        GameHud.GetInstance.PlayButtonSound();

        passwordMenuHandler.DoLogin(passwordInput.text);
    }

    public void OnForgotClicked()
    {
        GameHud.GetInstance.PlayButtonSound();

        passwordMenuHandler.ForgotPassword();
    }
}
