/*
 * Handles the screen where the player picks how to start a game. Show picks the Facebook or email
 * icon from the current login type, sets the press feedback of the friend and random buttons by
 * network reachability, and hides the load screen. The friend and random handlers do nothing when
 * offline. Otherwise they clear MenuManager's pass-and-play and AI flags before starting a new
 * game or matchmaking. The AI and pass-and-play handlers call MenuManager directly.
 */
using UnityEngine;
using P31RestKit;

public class GuiMenuChooseGameType : ChooseGameView 
{
    public GameListMenuHandler gameListMenuHandler;
    public GameObject gameMenuHandler;

    private const string FACEBOOK_SPRITENAME = "fbicon";
    private const string EMAIL_SPRITENAME = "gui_email_icon";
    public UISprite fbOrEmailSprite;
    
    public GameObject wordGameGroup;
    
    public UIButtonScale friendButtonScale;
    public UISprite friendButtonIcon;
    
    public UIButtonScale randomButtonScale;
    public UISprite randomButtonIcon;
    
    private ChooseGameHandler loginMenuHandler;
    
    
    private string errorMessage;
    private bool loading;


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
        if (MenuManager.Instance.CurrentLoginType == MenuManager.LoginType.Facebook)
        {
            fbOrEmailSprite.spriteName = FACEBOOK_SPRITENAME;
        }
        else
        {
            fbOrEmailSprite.spriteName = EMAIL_SPRITENAME;
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // Offline, pressing leaves both buttons at normal scale, and the random button's tween
            // moves to its icon. Online, they grow to 1.05, and the tween targets the button
            // itself.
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
        GameHud.GetInstance.HideLoadScreen();
    }

    /// <summary>
    /// Set the given handler
    /// </summary>
    /// <param name="handler">
    /// A <see cref="ChooseGameHandler"/>
    /// </param>
    public override void SetHandler(ChooseGameHandler handler)
    {
        loginMenuHandler = handler;
    }


    /// <param name="newLoading">
    /// A <see cref="System.Boolean"/>
    /// </param>
    /// <param name="newErrorMessage">
    /// A <see cref="System.String"/>
    /// </param>
    public override void UpdateState(bool newLoading, string newErrorMessage)
    {
    }

    
    public void OnCloseClicked()
    {
        GameHud.GetInstance.PlayButtonSound();
        
        MenuManager.Instance.GoBack();
    }
    
    public void OnRandomClicked()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            //Lets not do anything
            return;
        }
        // Both flags are cleared so the coming game is not treated as pass-and-play or AI.
        MenuManager.Instance.isPassAndPlaySelected = false;
        MenuManager.Instance.isAiSelected = false;
        GameHud.GetInstance.PlayButtonSound();
        MenuManager.Instance.StartMatchmaking();
    }
    
    public void OnNewGameClicked()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            //Lets not do anything
            return;
        }
        MenuManager.Instance.isPassAndPlaySelected = false;
        MenuManager.Instance.isAiSelected = false;
        GameHud.GetInstance.PlayButtonSound();
        MenuManager.Instance.StartNewGame();
    }

    public void OnAiClicked()
    {
        Debug.Log("AI selected");
        // Unlike the online options, AI and pass-and-play start with no reachability check and no
        // button sound.
        MenuManager.Instance.StartAIGame();
    }

    public void OnPlayClicked()
    {
        MenuManager.Instance.StartPassAndPlayGame();
    }
}
