/*
 * Shows a grid of avatar buttons built from an Avatar array that is deserialized from streaming
 * assets. Show loads the avatars, sizes the button and texture arrays to match, builds one button
 * per slot in SetupPanel, then asks the grid to lay them out. Slot i is bound to the avatar whose
 * posID equals i. Unlocked avatars are revealed, and a non-starter avatar that is unlocked for the
 * first time gets a one-time "new" marker that is recorded in KeychainPrefs. Picking a slot saves
 * its texture name as the user's avatar id and re-marks the selection. Update toggles the scroll
 * arrows, and closing destroys the buttons and returns to the profile panel.
 */
using UnityEngine;
using System.Xml.Serialization;

public class UserAvatarSelectionPanel : NewPanelParent
{
	public static UserAvatarSelectionPanel Instance;

	private bool setup = false;

	public Transform buttonContainer;
	public UITexture selectedAvatarTex;
	public AvatarButtonControl avatarbutton;
	public Texture2D[] selectableTextures;
	public AvatarButtonControl[] buttonControls;

	public GameObject[] arrows;
	private string previousAvatar;
	
	/// <summary>
	/// Reloaded on every Show. Array positions in buttonControls and selectableTextures are slot
	/// indices that are matched against Avatar.posID, not positions in this array.
	/// </summary>
	private Avatar[] avatars;
	 

	private void Awake() 
	{

		Instance = this;
	}
	
	public void Show()
	{
		base.Show(false);
		GameEvents.ScreenVisited("Avatar Select");
		if(KeychainPrefs.HasKey(DataKeys.NEW_AVATAR_WAITING))
		{
			KeychainPrefs.DeleteKey(DataKeys.NEW_AVATAR_WAITING);
		}
		
		BackButtonManager.Instance.OnBackButtonPressed(OnCloseClicked);
		PersistentParticlePanel.instance.Hide();
		avatars = LoadAvatars();
		// Both arrays are recreated on every Show with one entry per avatar. A slot whose index
		// matches no posID keeps a null texture and an unconfigured button.
		this.buttonControls = new AvatarButtonControl [avatars.Length];
		this.selectableTextures = new Texture2D [avatars.Length];
		SetupPanel();
		// Set after every button is parented, so NGUI's UIGrid positions all of them on its next
		// update.
		buttonContainer.gameObject.GetComponent <UIGrid>().repositionNow = true;


	}
	void Update()
	{
		if(!isShowing)
		{
			return;
		}
		UpdateArrows();
	}

	private void SetupPanel()
	{
		for (int i = 0; i < avatars.Length; i++) 
		{
			// Each copy is parented to the container and reset to zero position and unit scale, so
			// only the grid decides where it appears.
			var button = Instantiate(avatarbutton) as AvatarButtonControl;
			button.transform.parent = buttonContainer;
			button.transform.localPosition = Vector3.zero;
			button.transform.localScale = Vector3.one;
			button.RefreshHitTarget(AvatarType.Character);
			this.buttonControls [i] = button;

			foreach(var enemyAvatar in avatars)
			{ 
				// Every avatar is scanned for each slot. If two avatars share a posID, the later
				// one's texture and SetAvatar call overwrite the earlier one.
				if(i == enemyAvatar.posID)
				{
					if(enemyAvatar.isUnlocked())
					{
						buttonControls[i].locked = false;
						buttonControls[i].lockedLayer.gameObject.SetActive(false);
						buttonControls[i].avatarUITex.color = Color.white;
						// The viewed key is written as soon as the marker is shown, so the marker
						// appears on one Show only. Starter avatars never get it.
						if(!KeychainPrefs.HasKey(DataKeys.VIEWED_AVATAR_+ enemyAvatar.name) && (enemyAvatar.unlockType != UnlockType.Starter)){
							//start blinking new button
							buttonControls[i].newObject.SetActive(true);
							KeychainPrefs.SetInt(DataKeys.VIEWED_AVATAR_+ enemyAvatar.name,1);
						} else {
							buttonControls[i].newObject.SetActive(false);
						}
					}
					// Locked avatars still get their textures and data. Only unlocked ones have
					// their lock layer and tint changed above.
					selectableTextures[i] = enemyAvatar.GetTexture();
					buttonControls[i].SetAvatar(i, enemyAvatar.GetBodyTexture(), enemyAvatar);
					string avatarID = KeychainPrefs.GetString(DataKeys.USER_AVATARID_KEY,GameConstants.defaultPlayerAvatar);
					if(buttonControls[i].GetComponent<UIButton>()!=null)
					{
						
						// This is an equality test on the texture name, so only the texture whose
						// name is the stored id counts as selected.
						if(buttonControls[i].avatar.GetTexture().name == avatarID)
						{
							selectedAvatarTex.mainTexture = buttonControls[i].avatar.GetTexture();
							// Deactivating and then reactivating the object makes Unity run its
							// OnDisable and OnEnable again, which refreshes the button's state.
							buttonControls[i].gameObject.SetActive(false);
							buttonControls[i].gameObject.SetActive(true);	
							
							buttonControls[i].selectedTexture.SetActive(true);
						}
						else
						{
							buttonControls[i].GetComponent<UIButton>().isEnabled = true;
						}	
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Saves slot btn's texture name as the avatar id. It then walks every button, clears each
	/// selection mark, re-marks the buttons whose texture name equals that id and hides their new
	/// marker, and finally flushes KeychainPrefs.
	/// </summary>
	private void AvatarButtonHit(int btn)
	{
		KeychainPrefs.SetString(DataKeys.USER_AVATARID_KEY, selectableTextures[btn].name);
		for(int i =0; i< buttonControls.Length; i++)
		{	
			buttonControls[i].selectedTexture.SetActive(false);
			// Reading the key here returns the value written at the top of the method.
			string avatarID = KeychainPrefs.GetString(DataKeys.USER_AVATARID_KEY,GameConstants.defaultPlayerAvatar);
			if(buttonControls[i].GetComponent<UIButton>()!=null){
			
			if(selectableTextures[i].name == avatarID)	
			{
				// The preview always shows the clicked slot's texture, even when a different slot
				// passes the match.
				selectedAvatarTex.mainTexture = buttonControls[btn].avatar.GetTexture();
				buttonControls[i].gameObject.SetActive(false);
				buttonControls[i].gameObject.SetActive(true);	

				buttonControls[i].selectedTexture.SetActive(true);
				buttonControls[i].newObject.SetActive(false);
			}
			else
			{
				buttonControls[i].GetComponent<UIButton>().isEnabled = true;
			}	}	
		}
		KeychainPrefs.Save();
	}


	/// <summary>
	/// Rebinds every slot to its selectableTextures entry (the head texture, where SetupPanel used
	/// the body texture) and re-enables it. It then ends with slot 0's texture in the preview,
	/// whatever the loop set.
	/// </summary>
	private void ResetPlayerAvatar()
	{
		for(int i =0; i < buttonControls.Length; i++)
		{
			if(i < selectableTextures.Length)
			{
				foreach(var enemyAvatar in avatars)
				{ 
					if(i == enemyAvatar.posID)
					{
						buttonControls[i].SetAvatar(i, selectableTextures[i], enemyAvatar);
						if(buttonControls[i].GetComponent<UIButton>()!=null){
							selectedAvatarTex.mainTexture = selectableTextures[i];
							buttonControls[i].GetComponent<UIButton>().isEnabled = true;
							buttonControls[i].gameObject.SetActive(false);
							buttonControls[i].gameObject.SetActive(true);
						}
					}
				}
			}
		}
		selectedAvatarTex.mainTexture = selectableTextures[0];
	}

	#region arrows
	/// <summary>
	/// Shows each arrow only while some non-empty button lies beyond it, so an arrow appears only
	/// when there is more content in that direction.
	/// </summary>
	public void UpdateArrows()
	{
		if(ArrowVisibility(buttonContainer, arrows[0].transform, true))
		{
			arrows[0].SetActive(true);
		}
		else
		{
			arrows[0].SetActive(false);
		}
		if(ArrowVisibility(buttonContainer, arrows[1].transform, false))
		{
			arrows[1].SetActive(true);		
		}
		else
		{
			arrows[1].SetActive(false);
		}
	}


	/// <summary>
	/// Compares world x positions. Returns true at the first container child that lies left of the
	/// edge (leftOf) or right of it (otherwise) and has children of its own. Children with no
	/// children never count.
	/// </summary>
	public bool ArrowVisibility(Transform container, Transform edge, bool leftOf)
	{
		for(int i =0; i < container.childCount;i++)
		{
			if(leftOf)
			{
				if(container.GetChild(i).position.x < edge.position.x)
				{
					if(container.GetChild(i).childCount > 0)
					{
						return true;
					}
				}
			}
			else
			{
				if(container.GetChild(i).position.x > edge.position.x)
				{
					if(container.GetChild(i).childCount > 0)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	#endregion

	#region hit handler functions
	
	/// <summary>
	/// Destroys every button, hides the panel and shows the profile panel. The next Show builds a
	/// fresh set of buttons.
	/// </summary>
	private void OnCloseClicked()
	{
		//Destroy all the buttons
		string avatarID = KeychainPrefs.GetString(DataKeys.USER_AVATARID_KEY,GameConstants.defaultPlayerAvatar);
		// Destroy takes effect at the end of the frame, so childCount and the GetChild indices
		// stay stable while this loop runs.
		int length = buttonContainer.childCount;
		for(int i =0; i < length; i++)
		{
			Destroy(buttonContainer.GetChild(i).gameObject);
		}
		this.Hide();
		NewProfilePanel.instance.Show();		



	}
	#endregion


	/// <summary>
	/// The file path is the streaming-assets folder, then relativePathAvatars, then "Avatars", then
	/// storageExtension.
	/// </summary>
	Avatar[] LoadAvatars()
	{
		Avatar[] enemyAvatars = null;
		enemyAvatars = StorageConstants.DeserializeObjectFromStore<Avatar[]>(Application.streamingAssetsPath 
						+StorageConstants.relativePathAvatars+"Avatars"+ StorageConstants.storageExtension);
		return enemyAvatars;
	}
}
