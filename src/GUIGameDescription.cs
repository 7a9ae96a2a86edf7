/*
 * Shows one game as a list row. InitData fills the opponent name, status and last-updated labels,
 * loads a portrait, and picks which accessory button to show. At most one accessory, forfeit or
 * notify, is visible at a time: OnEnable hides both, and after that SetCurrentAccessoryButton is
 * the only place that changes them. Row clicks and both accessory buttons send the stored game to
 * targetGameObject by SendMessage, falling back to the NewAsyncGameMenu instance when no target
 * was set.
 */
using UnityEngine;

public class GUIGameDescription : MonoBehaviour {
	private enum AccessoryButton { None, Forfeit, Notify };
	private AccessoryButton currentAccessory;
	/// <summary>
	/// Set once the notify button is pressed so that swiping cannot bring it back; InitData clears
	/// it for each new game.
	/// </summary>
	private bool clickedNotifyOnThisGame = false;
	
	//Data
	public BSGame game;				//Store the game here
	public GameObject targetGameObject = null;		//Store game, sends back messages on click to this target
	
	
	//Optional field
	public UILabel playerLabel;
	public UILabel gameLabel;
	public UILabel lastUpdatedLabel;
	public UISlicedSprite backgroundDark;
	public UISlicedSprite backgroundLight;
	public UITextureHelper portraitTexture;
	public UIWidgetHelper forfeitButton;
	public UIWidgetHelper notifyButton;

	void OnEnable () {
		notifyButton.ControlVisible = false;
		notifyButton.ActivateChildren(false);
		forfeitButton.ControlVisible = false;
		forfeitButton.ActivateChildren(false);
		
		//for security sake
		if(targetGameObject == null) {
			targetGameObject = NewAsyncGameMenu.instance.gameObject;
		}
	} 
	
	/* Fills the labels and portrait from the game; returns 1 when a web picture is being loaded
	 */
	public int InitData (BSGame newGame, bool inlcudePic)
	{
		// Names longer than 22 characters are cut to 22, and a null name shows as Waiting....
		if(newGame.OtherName != null && newGame.OtherName.Length > 22)
			playerLabel.text = newGame.OtherName.Substring(0,22);
		else
			playerLabel.text = newGame.OtherName ?? "Waiting...";
		
		gameLabel.text = newGame.GetUIStatusString();
		lastUpdatedLabel.text = newGame.GetLastUpdatedString();
		
		bool loadingPicture = false;
		
		if(portraitTexture)
		{
			if(newGame.OtherUserId.HasValue && inlcudePic)
			{
				// if we have a user ID, load facebook pic
				string requestPicURL = string.Format("https://graph.facebook.com/{0}/picture?type=large", newGame.OtherUserId.Value);
				portraitTexture.LoadImageFromWeb(requestPicURL);
				loadingPicture = true;
			}
			else
			{
				// if we don't load the default avatar
				portraitTexture.LoadImageFromResources("Art/Avatars/Main_Goblin");
			}
		}

		// game has to be stored before CanShowNotify runs, because it reads this field.
		game = newGame;
		clickedNotifyOnThisGame = false;
		if(CanShowNotify())
			SetCurrentAccessoryButton(AccessoryButton.Notify);
		else
			SetCurrentAccessoryButton(AccessoryButton.None);
		
		// Returns 1 only when a web picture load was started, otherwise 0, including when no
		// portrait is assigned.
		return loadingPicture ? 1 : 0;
	}
	
	private bool CanShowNotify()
	{
		return !clickedNotifyOnThisGame && game != null && game.Notify;
	}
	
	private void SetCurrentAccessoryButton(AccessoryButton buttonType)
	{
		forfeitButton.ControlVisible = buttonType == AccessoryButton.Forfeit;
		forfeitButton.ActivateChildren(buttonType == AccessoryButton.Forfeit);
		
		notifyButton.ControlVisible = buttonType == AccessoryButton.Notify;
		notifyButton.ActivateChildren(buttonType == AccessoryButton.Notify);
		
		currentAccessory = buttonType;
	}
	
	public void OnClick()
	{
		// DontRequireReceiver means a target without this method is ignored rather than logged as
		// an error.
		targetGameObject.SendMessage("OnGameClicked", game, SendMessageOptions.DontRequireReceiver);
	}
	
	public void OnForfeitClicked()
	{
		targetGameObject.SendMessage("OnGameForfeitClicked", game, SendMessageOptions.DontRequireReceiver);
	}

	public void OnNotifyClicked()
	{
		targetGameObject.SendMessage("OnGameNotifyClicked", game, SendMessageOptions.DontRequireReceiver);
		this.clickedNotifyOnThisGame = true;
		SetCurrentAccessoryButton(AccessoryButton.None);
	}
	/// <summary>
	/// Each swipe cycles the accessory: anything but forfeit becomes forfeit, and forfeit becomes
	/// notify while notify is still allowed, otherwise none.
	/// </summary>
	public void OnSwipe(GameObject go)
	{
		if(currentAccessory != AccessoryButton.Forfeit)
		{
			SetCurrentAccessoryButton(AccessoryButton.Forfeit);
		}
		else if(CanShowNotify())
		{
			SetCurrentAccessoryButton(AccessoryButton.Notify);
		}
		else
		{
			SetCurrentAccessoryButton(AccessoryButton.None);
		}
	}
}
