/*
 * Lets the player choose how to start a multiplayer game: with a Facebook friend, by email invite,
 * by random matchmaking, or against the AI. Awake records the starting layout. When the player is
 * logged in to Facebook, Show moves mailAndRandomParent down and enlarges the background to fit
 * the Facebook button; otherwise it restores the starting layout. The friend, random and email
 * options check the network through Connected, which on failure shows a dialog, returns to the
 * asynchronous game menu and hides this panel.
 */
using UnityEngine;

public class NewChooseGameTypePanel : NewPanelParent
{
	public static NewChooseGameTypePanel instance;
	public UIButtonScale friendButtonScale;
	public UISprite friendButtonIcon;

	public UIButtonScale randomButtonScale;
	public UISprite randomButtonIcon;

	public UISprite bgSprite;
	Vector3 bgSizeStart;
	
	public GameObject fbButton;
	
	public Transform mailAndRandomParent;
	Vector3 mailAndRandomStartPos;
	
	public GameObject emailButton;

	private string errorMessage;
	private bool loading;

    void Awake()
    {
        instance = this;
		mailAndRandomStartPos = mailAndRandomParent.localPosition;
		bgSizeStart = bgSprite.transform.localScale;
    }

    public void NoShowGameSelect()
    {
        OnFbGameClicked();
    }

	public void Show()
	{
		Show( false );
		
		if(LoginManager.instance.IsLoggedInFb() || SocialManager.instance.debugConnectedFb)
		{
			fbButton.SetActive(true);
			mailAndRandomParent.localPosition = mailAndRandomStartPos + new Vector3(0, -165f, 0);
			bgSprite.transform.localScale = bgSizeStart + new Vector3(0, 160f, 0);
		}
		else
		{
			fbButton.SetActive(false);
			mailAndRandomParent.localPosition = mailAndRandomStartPos;
			bgSprite.transform.localScale = bgSizeStart;
		}
		
		// Release builds hide the email button and restore the starting layout, undoing the
		// Facebook offset even while the Facebook button is shown.
		if(!Debug.isDebugBuild)
		{
			emailButton.SetActive(false);
			bgSprite.transform.localScale = bgSizeStart;
			mailAndRandomParent.localPosition = mailAndRandomStartPos;
		}
		
		// Without a network the buttons get no press scaling, and the random button tweens its
		// icon instead of itself.
		if (!NewMainMenu.instance.IsNetworkAvail())
		{
			friendButtonScale.pressed = Vector3.one;
			
			randomButtonScale.pressed = Vector3.one;
			randomButtonScale.GetComponent<UIButton>().tweenTarget = randomButtonIcon.gameObject;
		}
		else
		{
			friendButtonScale.pressed = Vector3.one * 1.05f;
			randomButtonScale.pressed = Vector3.one * 1.05f;

			randomButtonScale.GetComponent<UIButton>().tweenTarget = randomButtonScale.gameObject;
		}
		
		NewLoadPanel.Off();	
	}

    public void OnCloseClicked()
    {
        NewAsyncGameMenu.instance.Show();
        Hide();
    }

    bool Connected()
    {
        if (!NewMainMenu.instance.IsNetworkAvail())
        {
			NewGenericDialog.instance.ShowOk( "No Internet", "You must be connected to the internet to play multiplayer games", "OK" );

            NewAsyncGameMenu.instance.Show();
            Hide();
            return false;
        }

        return true;
    }

    public void OnRandomClicked()
    {
		Debug.Log("Random game clicked");

        if (!Connected())
            return;

		NewMatchMakingHandler.instance.StartMatchmaking();
		Hide();
    }

    public void OnFbGameClicked()
    {
        // The debug Facebook flag skips both the network check and the login check.
        if (!SocialManager.instance.debugConnectedFb)
        {
            if (!Connected() || !LoginManager.instance.IsLoggedInFb())
                return;
        }

        Hide();
        FacebookOpponentsPanel.instance.Show();
    }

    public void OnEmailGameClicked()
    {
        if (!Connected() || !LoginManager.instance.IsLoggedIn())
            return;

        Hide();
        NewEmailInvitePanel.instance.Show( this );
    }

    public void OnAiClicked()
    {
		Debug.Log("AI selected");
        Hide();
        NewMainMenu.instance.SinglePlayerPressed();
    }
}
