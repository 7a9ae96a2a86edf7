/*
 * Player profile screen that reads stored player data from KeychainPrefs and level data from
 * PlayerLevelManager into its labels, slider and avatar texture. UpdateDisplay runs on Start and
 * on every Show, first recounting discovered cards so the count it shows is current. OnSubmit
 * stores a new name of at least four characters, and the close and avatar actions hide this panel
 * before showing the next one.
 */
using UnityEngine;

public class NewProfilePanel : NewPanelParent 
{
	public static NewProfilePanel instance;
	public UIInput playerNameInput;
	public UILabel playerName;
	public UILabel adventureWins;
	public UILabel arenaWins;
	public UILabel playerLevel;
	public UILabel cardsDiscovered;
	public UILabel stars;
	public UILabel coins;
	public UILabel gems;
	
	public UILabel expLabel;
	public UISlider levelSlider;
	public UITexture avatar;
	public LevelRewardDisplay nextReward;
	
	public GameObject newAvatarBadge;
	
	public Texture2D[] characterImages;
	
	
	void Awake()
	{
		// Static handle other panels use to reach this one; it is set before base.Awake runs.
		instance = this;
		base.Awake();
	}	
	
	// Use this for initialization
	void Start () {
		UpdateDisplay ();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void Show()
	{
		PersistentParticlePanel.instance.Hide();
		// Registers the close action as the back-button handler while this panel is open.
		BackButtonManager.Instance.OnBackButtonPressed(OnCloseClicked);
		
		GameEvents.ScreenVisited("Profile");
		UpdateDisplay();
		Show(false);
	}	
	
	void UpdateNewAvatarBadge()
	{
		if (newAvatarBadge != null)
		{
			if (KeychainPrefs.HasKey(DataKeys.NEW_AVATAR_WAITING))
			{
				newAvatarBadge.SetActive(true);
			}
			else
			{
				newAvatarBadge.SetActive(false);	
			}
		}
	}
	
	public void UpdateDisplay()
	{
		RefereshDiscoveredCards();
		UpdateNewAvatarBadge();
		
		playerName.text = KeychainPrefs.GetString(DataKeys.USER_NAME_KEY);
		
		adventureWins.text = KeychainPrefs.GetInt(SinglePlayerConstants.CURRENT_ADVENTURE_WINS).ToString();
		arenaWins.text = KeychainPrefs.GetInt(SinglePlayerConstants.CURRENT_ARENA_WINS).ToString();
		// Overwrites the bare count set by RefereshDiscoveredCards with a count and total, such as
		// 12 / 80.
		cardsDiscovered.text = KeychainPrefs.GetInt(DataKeys.Discovered_Cards_Key).ToString()+" / "+GameConstants.TotalNumberOfCards;
		
		playerLevel.text = PlayerLevelManager.Instance.GetCurrentLevel().ToString();
		
		coins.text = KeychainPrefs.GetInt(SinglePlayerConstants.CURRENT_PLAYER_COINS).ToString();
		gems.text = KeychainPrefs.GetInt(SinglePlayerConstants.CURRENT_PLAYER_GEMS).ToString();
		
		stars.text = NewLevelSelectPanel.instance.GetTotalStarCount()+" / "+ NewLevelSelectPanel.instance.GetTotalGameStars();
		
		//Level Progress
		if (PlayerLevelManager.Instance.GetCurrentLevel() == GameConstants.levelCap)
		{
			levelSlider.sliderValue = 1f;
			expLabel.text = "MAX";
		}
		else
		{
			// Fraction of the way to the next level; for example, 30 XP of 120 required gives a
			// slider value of 0.25.
			levelSlider.sliderValue = ((float)PlayerLevelManager.Instance.GetCurrentXP())/((float)PlayerLevelManager.Instance.GetRequiredXPtoLevelUp()); 
			expLabel.text = PlayerLevelManager.Instance.GetCurrentXP()+"/"+PlayerLevelManager.Instance.GetRequiredXPtoLevelUp();
		}
		
		// The texture path is the storage path plus the saved avatar id, or the default avatar id
		// when none is saved.
		avatar.mainTexture = Resources.Load(GameConstants.enemyTextureStoragePath + KeychainPrefs.GetString(DataKeys.USER_AVATARID_KEY, GameConstants.defaultPlayerAvatar)) as Texture2D;
		avatar.MakePixelPerfect();
		
		// Shows the reward for the level after the current one.
		LevelReward nextXP = PlayerLevelManager.Instance.GetLevelupRewardData(PlayerLevelManager.Instance.GetCurrentLevel()+1);
		nextReward.SetupDisplay(nextXP);
	}
	
	public void OnSubmit(string val)
	{
		SoundManager.GetInstance.PlaySoundFromResources("Sounds/Arcomage/ui_tap", SoundManager.SoundType.VO);
		
		// Trims surrounding spaces before checking length, so "  Al  " becomes "Al" and is
		// rejected.
		string newName = val.Trim();
		// ensure name is at least 4 characters
		if ( newName.Length < 4 ) {
			// Restores both the input field and the label to the stored name so the rejected text
			// is not left on screen.
			playerNameInput.text = KeychainPrefs.GetString(DataKeys.USER_NAME_KEY);
			playerName.text = KeychainPrefs.GetString(DataKeys.USER_NAME_KEY);
			 NewGenericDialog.instance.ShowOk("Invalid Name","Your name must be at least 4 characters!","Ok",null,false,false,false);
			return;	
		}
		
		playerName.text = newName;
		KeychainPrefs.SetString (DataKeys.USER_NAME_KEY, newName);
		Debug.LogError("Name set to "+newName);
		KeychainPrefs.Save();		
	}
	
	public void NameTapped()
	{
		SoundManager.GetInstance.PlaySoundFromResources("Sounds/Arcomage/ui_tap", SoundManager.SoundType.VO);
	}
	
	// use this to call other panels and stuff
	public void OpenAvatarSelectPanel()
	{		
		Hide ();
		UserAvatarSelectionPanel.Instance.Show ();
	}


	public void OnCloseClicked()
	{
		Hide();
		NewMainMenu.instance.Show (true);
	}
	
	public void RefereshDiscoveredCards()
	{
		
		// Loads the main deck and then the collection in turn, checking each for cards not yet
		// marked discovered, before the stored count is read.
		DeckEditor.LoadDeck(GameConstants.MainUserDeckName);
		DeckEditor.CheckforUnDiscoveredCards();
		DeckEditor.LoadDeck(GameConstants.MainUserCollectionName);
		DeckEditor.CheckforUnDiscoveredCards();
		cardsDiscovered.text = KeychainPrefs.GetInt(DataKeys.Discovered_Cards_Key).ToString();
	}
	
	public void ResetDiscoveredCards()
	{
		KeychainPrefs.DeleteKey(DataKeys.Discovered_Cards_Key);
		KeychainPrefs.DeleteKey(DataKeys.Discovered_Cards_String_Key);
		cardsDiscovered.text = KeychainPrefs.GetInt(DataKeys.Discovered_Cards_Key,0).ToString();
	}
}
