/*
 * Lets the player pick the castle their tower is drawn with. Show builds one button per castle:
 * the Basic castle, and each island's castle and boss castle, unlocked as Avatar records of type
 * Island decide (a star on the island's fifth enemy, or all 30 of its stars for the boss castle).
 * Tapping an unlocked castle stores its atlas name under USER_CASTLEATLAS, which the menus and the
 * battle scene read. Showing the panel clears the new-castle badge; closing it destroys the buttons
 * and returns to the profile panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class UserCastleSelectionPanel : NewPanelParent
{
	public static UserCastleSelectionPanel Instance;

	private const string DefaultCastle = "Basic";

	public Transform buttonContainer;
	public UITexture selectedCastleTex;
	public AvatarButtonControl castleButton;

	private List<Avatar> castles = new List<Avatar>();
	private List<AvatarButtonControl> buttonControls = new List<AvatarButtonControl>();

	private void Awake()
	{
		Instance = this;
		base.Awake();
	}

	public void Show()
	{
		base.Show(false);
		GameEvents.ScreenVisited("Castle Select");
		if (KeychainPrefs.HasKey(DataKeys.NEW_CASTLE_WAITING))
		{
			KeychainPrefs.DeleteKey(DataKeys.NEW_CASTLE_WAITING);
		}
		BackButtonManager.Instance.OnBackButtonPressed(OnCloseClicked);
		castles = LoadCastles();
		SetupPanel();
		buttonContainer.gameObject.GetComponent<UIGrid>().repositionNow = true;
	}

	private List<Avatar> LoadCastles()
	{
		List<Avatar> list = new List<Avatar>();
		Avatar basic = new Avatar();
		basic.name = DefaultCastle;
		basic.unlockType = UnlockType.Starter;
		list.Add(basic);
		string[] islands = SinglePlayerConstants.SINGLEPLAYER_ISLAND_KEYS;
		for (int world = 0; world < islands.Length; world++)
		{
			for (int boss = 0; boss < 2; boss++)
			{
				Avatar castle = new Avatar();
				castle.isBoss = boss == 1;
				castle.name = islands[world] + (castle.isBoss ? "Boss" : string.Empty);
				castle.unlockType = UnlockType.Island;
				castle.enemyindex = world;
				castle.posID = list.Count;
				list.Add(castle);
			}
		}
		return list;
	}

	private void SetupPanel()
	{
		ClearButtons();
		string chosen = KeychainPrefs.GetString(DataKeys.USER_CASTLEATLAS, DefaultCastle);
		for (int i = 0; i < castles.Count; i++)
		{
			AvatarButtonControl button = Instantiate(castleButton) as AvatarButtonControl;
			button.transform.parent = buttonContainer;
			button.transform.localPosition = Vector3.zero;
			button.transform.localScale = Vector3.one;
			button.RefreshHitTarget(AvatarType.Castle);
			Texture2D texture = castles[i].GetCastleTexture();
			button.SetAvatar(i, texture, castles[i]);
			bool unlocked = castles[i].isUnlocked();
			button.locked = !unlocked;
			button.lockedLayer.gameObject.SetActive(!unlocked);
			button.avatarUITex.color = unlocked ? Color.white : Color.grey;
			button.newObject.SetActive(false);
			button.selectedTexture.SetActive(castles[i].name == chosen);
			if (castles[i].name == chosen && selectedCastleTex != null)
			{
				selectedCastleTex.mainTexture = texture;
			}
			buttonControls.Add(button);
		}
	}

	private void AvatarButtonHit(int btn)
	{
		if (btn < 0 || btn >= castles.Count || !castles[btn].isUnlocked())
		{
			return;
		}
		KeychainPrefs.SetString(DataKeys.USER_CASTLEATLAS, castles[btn].name);
		for (int i = 0; i < buttonControls.Count; i++)
		{
			buttonControls[i].selectedTexture.SetActive(i == btn);
		}
		if (selectedCastleTex != null)
		{
			selectedCastleTex.mainTexture = buttonControls[btn].avatarUITex.mainTexture;
		}
		KeychainPrefs.Save();
	}

	private void ClearButtons()
	{
		foreach (AvatarButtonControl button in buttonControls)
		{
			if (button != null)
			{
				Destroy(button.gameObject);
			}
		}
		buttonControls.Clear();
	}

	private void OnCloseClicked()
	{
		ClearButtons();
		Hide();
		NewProfilePanel.instance.Show();
	}
}
