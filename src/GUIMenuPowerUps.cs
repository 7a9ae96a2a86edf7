/*
 * Runs the pre-round power-up picker, where the player spends coins to fill up to three slots and
 * pressing a slot clears it and shifts the later slots down. The coin balance lives only in
 * coinsLabel's text, which is parsed and rewritten on each pick and refund. The price of a pick
 * depends on how many are already picked, not on which power-up it is. The handler must be set
 * through SetHandler before Show or SetPrices run. Each pick or Show restarts the ShowDescription
 * coroutine, which shows a power-up's text for five seconds before restoring the default prompt.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUIMenuPowerUps : PowerUpMenuView {
	public enum PickedPowerUps
	{
		PowerUp1,
		PowerUp2,
		PowerUp3
	};
	/// <summary>
	/// Single instance kept across scene loads; Awake destroys the GameObject of any later copy.
	/// </summary>
	private static GUIMenuPowerUps			myInstance;
	/// <summary>
	/// Slots fill in order 1, 2, 3, and ClearPowerUp keeps the filled slots packed at the front.
	/// </summary>
	public PowerUps							powerUp1 = PowerUps.None;
	/// <summary>
	/// Prices of the first, second and third pick; SetPrices replaces these inspector values.
	/// </summary>
	public int								powerUp1Cost = 10;
	public PowerUps							powerUp2 = PowerUps.None;
	public int								powerUp2Cost = 20;
	public PowerUps							powerUp3 = PowerUps.None;
	public int								powerUp3Cost = 30;
	
	public UIWidgetHelper					extraSlotButton;
	public UIButton							buySlotButton;
	public UIButton							earnSlotButton;
	public UILabel							earnDescriptionLabel;
	public UILabel							earnProgressLabel;
	public Achievement						earnSlotAchievement;
	
	public GenericDialog					dialog;
	
	public GUIIconHelper					powerUp1Icon;
	public UILabel							powerUp1Label;
	public GUIIconHelper					powerUp2Icon;
	public UILabel							powerUp2Label;
	public GUIIconHelper					powerUp3Icon;
	public UILabel							powerUp3Label;
	public UILabel							coinsLabel;
	public GameObject						coinWidget;

	public UIWidgetHelper					buckButtons;
	public UIWidgetHelper					descriptionPopup;
	public GUIIconHelper					comboBoostButton;
	public GUIIconHelper					comboStartButton;
	public ProductInAppPanel				inAppPanel;
	public UILabel							descriptionLabel;
	public AudioClip						selectSound;
	public AudioClip						deselectSound;
	
	
	/// <summary>
	/// Count of filled slots, from 0 to MAXPOWERUPS; it selects both the price of the next pick and
	/// the refund tier.
	/// </summary>
	private int 							powerUpsPicked = 0;
	
	/// <summary>
	/// Combo bonus and combo start can each sit in only one slot at a time; these flags block
	/// repeats and mark their buttons as greyed.
	/// </summary>
	private bool 							comboBonusPicked = false;
	private bool 							comboStartPicked = false;

	private PowerUpsMenuHandler 			powerUpsMenuHandler;
	private GuiMenuPowerUpCloudNames		myCloudNames;
	
	private static int MAXPOWERUPS = 3;
	/// <summary>
	/// Shared buffer returned by GetPickedPowerUps; each call overwrites it, so an array a caller
	/// holds reflects the latest call.
	/// </summary>
	private static PowerUps[] powerUpsCopy = new PowerUps[MAXPOWERUPS];
	
	public static GUIMenuPowerUps Instance{
		get {return myInstance;}
	}

	void Awake() {
		// A second instance destroys its own GameObject and stops, leaving the first one as
		// Instance.
		if(myInstance != null) {
			Destroy(this.gameObject);
			return;
		}
		
		myInstance = this;
		DontDestroyOnLoad(this.gameObject);
		
		myCloudNames = GetComponent<GuiMenuPowerUpCloudNames>();
		
		// On the Google platform the earn-slot button is kept and the buy-slot button removed; on
		// every other platform it is the reverse. extraSlotButton points at whichever button
		// survives, and the removed button's field is set to null.
		if("Google" == GameConstants.app_platform) {
			extraSlotButton = earnSlotButton.GetComponent<UIWidgetHelper>();
			NGUITools.Destroy(buySlotButton.gameObject);
			buySlotButton = null;
		} else {
			extraSlotButton = buySlotButton.GetComponent<UIWidgetHelper>();
			NGUITools.Destroy(earnSlotButton.gameObject);
			earnSlotButton = null;
		}
	}
	
	// use this for initialization
	void Start () {
		// SetPrices reads powerUpsMenuHandler, so SetHandler has to run before Start.
		SetPrices();
		descriptionPopup.ControlVisible = false;
		descriptionPopup.ActivateChildren(false);
	}
	
	private void SetPrices()
	{
		// Remote settings replace the slot prices, with 20, 40 and 40 passed as defaults.
		powerUp1Cost = FetchSettings.GetInstance.GetSetting<int>(20, "powerUp1Cost");
    	powerUp2Cost = FetchSettings.GetInstance.GetSetting<int>(40, "powerUp2Cost");
    	powerUp3Cost = FetchSettings.GetInstance.GetSetting<int>(40, "powerUp3Cost");

		// In a local multiplayer session every pick is free.
		if(GameState.multiplayerSession != null && GameState.multiplayerSession.SessionState == MultiplayerSession.State.Local)
		{
			powerUp1Cost = 0;
			powerUp2Cost = 0;
			powerUp3Cost = 0;
			
		}
		
		string boltIconText = "< ";
		
		// When the handler hides currency the price labels are blanked, but PickPowerUp still
		// charges the costs.
		bool showLabel = powerUpsMenuHandler.showCurrencyGUI;
		
		
		if(powerUp1Label)
			powerUp1Label.text = showLabel ? boltIconText + powerUp1Cost : string.Empty;
		
		if(powerUp2Label)
			powerUp2Label.text = showLabel ? boltIconText + powerUp2Cost : string.Empty;
		
		if(powerUp3Label)
			powerUp3Label.text = showLabel ? boltIconText + powerUp3Cost : string.Empty;
	}
	
	public PowerUps[] GetPickedPowerUps()
	{
		// Slots are returned in order, and empty ones hold PowerUps.None.
		powerUpsCopy[0] = powerUp1;
		powerUpsCopy[1] = powerUp2;
		powerUpsCopy[2] = powerUp3;
		return powerUpsCopy;
	}
	
	public int GetPowerUpsCount()
	{
		return powerUpsPicked;
	}
	
	#region OVERRIDES
	//Avoid using _handler_, as it's being used as a protected class variable in a parent class.  Use powerUpsMenuHandler instead
	public override void SetHandler(PowerUpsMenuHandler handler)
	{
		powerUpsMenuHandler = handler;
	}
	#endregion
	
	#region communication with menu manager
	public override void Show() {
		base.Show();
		SetPrices();
		StopAllCoroutines();
		// Resets the prompt to the default text at the larger scale.
		StartCoroutine(ShowDescription(PowerUps.None));
		
		descriptionPopup.ControlVisible = false;
		descriptionPopup.ActivateChildren(false);
		
		// refresh the localization text
		GetComponent<GuiMenuPowerUpCloudNames>().SetPowerUpNames();
	
		// Cleared from last to first without refund, so no slot shifts and no coins come back.
		// ClearPowerUp returns early on empty slots, so powerUpsPicked drops once per filled slot
		// and ends at 0 when it matched them. Clearing also whitens any combo buttons and resets
		// their flags.
		ClearPowerUp(PickedPowerUps.PowerUp3,false);
		ClearPowerUp(PickedPowerUps.PowerUp2,false);
		ClearPowerUp(PickedPowerUps.PowerUp1,false);
		
		if(powerUpsMenuHandler.showCurrencyGUI)
		{
			coinWidget.SetActive(true);
		}
		else
		{
			coinWidget.SetActive(false);
		}

		bool interactable = powerUpsMenuHandler.showCurrencyGUI;
		
		earnDescriptionLabel.text = earnSlotAchievement.unlockButtonText;
		// Shows achievement progress as count/target, such as 3/10.
		earnProgressLabel.text = string.Empty + AchievementsManager.GetInstance.GetProgressCount(earnSlotAchievement) + "/" + earnSlotAchievement.targetEventCount;
	}
	#endregion
	
	#region private helper methods
	/// <summary>
	/// Checks in order: a repeated combo pick, full slots, then whether the balance covers the
	/// price of the next tier. A shortfall offers the in-app panel through a yes/no dialog and
	/// picks nothing. Otherwise it deducts the tier price and puts the power-up in the first empty
	/// slot.
	/// </summary>
	private void PickPowerUp(PowerUps newPowerUp)
	{
		switch(newPowerUp)
		{
		case PowerUps.ComboBonus :
			if(comboBonusPicked) return;
			break;
		case PowerUps.ComboStart :
			if(comboStartPicked) return;
			break;
		}

		if(MAXPOWERUPS <= powerUpsPicked ) 
			return;

		// The balance is read back from the label text, so the label must hold a plain integer;
		// int.Parse throws otherwise.
		int playerCoins = int.Parse(coinsLabel.text);

		
		// Tier price by count: with prices 20, 40, 40 and 50 coins, the first pick leaves 30, and
		// the second is refused because 30 < 40.
		if( powerUpsPicked == 0 && playerCoins < powerUp1Cost){
			Debug.Log("Not enough coins 0");
			
			GameHud.GetInstance.dialog.ShowYesNo("Not Enough Coins", "Would you like to get more?", "yes", "no", delegate() {
				OnInAppClicked();
			});									 
			
			return;
		}
		
		if(powerUpsPicked == 1 && playerCoins < powerUp2Cost){
			Debug.Log("Not enough coins 1");
			
			GameHud.GetInstance.dialog.ShowYesNo("Not Enough Coins", "Would you like to get more?", "yes", "no", delegate() {
				OnInAppClicked();
			});									 
			
			return;
		}
		
		
		if(powerUpsPicked == 2 && playerCoins < powerUp3Cost){
			GameHud.GetInstance.dialog.ShowYesNo("Not Enough Coins", "Would you like to get more?", "yes", "no", delegate() {
				OnInAppClicked();
			});									 
			
			return;
		}
		
		
		

		Debug.Log ("PickPowerUp : " + newPowerUp.ToString());
		// The combo flags were already checked at the top, so these cases only grey the button and
		// set the flag.
		switch(newPowerUp)
		{
		case PowerUps.ComboBonus :
			if(!(comboBonusPicked)){
				comboBoostButton.frame.color = Color.grey;
				comboBoostButton.icon.color = Color.grey;
				comboBonusPicked = true;
			}
			else return;
			break;
		case PowerUps.ComboStart :
			if(!(comboStartPicked)){
				comboStartButton.frame.color = Color.grey;
				comboStartButton.icon.color = Color.grey;
				comboStartPicked = true;
			}
			else return;
			break;
		}
		
		// StopAllCoroutines stops every coroutine on this component, so only the newest
		// description timer keeps running.
		StopAllCoroutines();
		StartCoroutine(ShowDescription(newPowerUp));
		
		// take er out of the bank
		if(powerUpsPicked == 0)
		{
			playerCoins -= powerUp1Cost;
		}
		
		if(powerUpsPicked == 1)
		{
			playerCoins -= powerUp2Cost;
		}
		
		if(powerUpsPicked == 2)
		{
			playerCoins -= powerUp3Cost;
		}
		
		coinsLabel.text = string.Empty + playerCoins;
				
		powerUpsPicked++;
		
		// if it's our first power up
		if(powerUp1 == PowerUps.None)
		{
			powerUp1 = newPowerUp;
			
			if(powerUp1Icon)
			{
				powerUp1Icon.SetIcon(newPowerUp);
			}
			
		}
		// if we had a powerup before, but it's not our seconnd slot
		else if(powerUp2 == PowerUps.None)
		{
			powerUp2 = newPowerUp;
			
			if(powerUp2Icon)
			{
				powerUp2Icon.SetIcon(newPowerUp);
			}
		}
		// now for the last slot
		else if(powerUp3 == PowerUps.None)
		{
			powerUp3 = newPowerUp;
			
			if(powerUp3Icon)
			{
				powerUp3Icon.SetIcon(newPowerUp);
			}
		}
	}
	
	/// <summary>
	/// Bracketed hex prefixes are NGUI color tags. Names and descriptions come from the localized
	/// labels on GuiMenuPowerUpCloudNames. Power-up text uses scale 23, and the default prompt uses
	/// scale 42.
	/// </summary>
	IEnumerator ShowDescription(PowerUps powerUp) {
		string description = "PICK YOUR POWER-UPS\nFOR THIS ROUND!";
		descriptionLabel.transform.localScale = new Vector3(23f, 23f, 1f);
		
		switch(powerUp) {
			case PowerUps.FreeWord:
				description = "[C78BDC]" + myCloudNames.freeWordNameLabel.text + "\n";
				description += myCloudNames.freeWordDescriptionLabel.text;
				break;
			case PowerUps.Hint:
				description = "[C78BDC]" + myCloudNames.hintNameLabel.text + "\n";
				description += myCloudNames.hintDescriptionLabel.text;
				break;
			case PowerUps.ComboStart:
				description = "[13D2E6]" + myCloudNames.comboStartNameLabel.text + "\n";
				description += myCloudNames.comboStartDescriptionLabel.text;
				break;
			case PowerUps.TimeFreeze:
				description = "[13D2E6]" + myCloudNames.timeFreezeNameLabel.text + "\n";
				description += myCloudNames.timeFreezeDescriptionLabel.text;
				break;
			case PowerUps.ComboBonus:
				description = "[8DCA48]" + myCloudNames.comboBonusNameLabel.text + "\n";
				description += myCloudNames.comboBonusDescriptionLabel.text;
				break;
			case PowerUps.None:
				description = "PICK YOUR POWER-UPS\nFOR THIS ROUND!";
				descriptionLabel.transform.localScale = new Vector3(42f, 42f, 1f);
				break;
		}
		
		descriptionLabel.text = description;
		// After five seconds the default prompt returns, unless StopAllCoroutines has cut this
		// coroutine off first.
		yield return new WaitForSeconds(5f);
		
		descriptionLabel.text = "PICK YOUR POWER-UPS\nFOR THIS ROUND!";
		descriptionLabel.transform.localScale = new Vector3(42f, 42f, 1f);
	}
	
	/// <summary>
	/// Removes a slot's power-up and shifts the later slots down: clearing slot 1 of [A, B, C]
	/// gives [B, C, None].
	/// </summary>
	private void ClearPowerUp(PickedPowerUps powerup,bool refund = true)
	{
		PowerUps preVal = PowerUps.None;
		switch(powerup)
		{
			case PickedPowerUps.PowerUp1:
				preVal = powerUp1;
				powerUp1 = powerUp2;
				powerUp1Icon.SetIcon(powerUp1);
				
				powerUp2 = powerUp3;
				powerUp2Icon.SetIcon(powerUp2);

				powerUp3 = PowerUps.None;
				powerUp3Icon.SetIcon(PowerUps.None);
				break;
			case PickedPowerUps.PowerUp2:				
				preVal = powerUp2;
				powerUp2 = powerUp3;
				powerUp2Icon.SetIcon(powerUp2);
				
				powerUp3 = PowerUps.None;
				powerUp3Icon.SetIcon(PowerUps.None);
				break;
			case PickedPowerUps.PowerUp3:
				preVal = powerUp3;
				powerUp3 = PowerUps.None;
				powerUp3Icon.SetIcon(PowerUps.None);
				break;
		}
		
		// An empty slot changes nothing else. A combo power-up makes its button selectable again
		// by whitening it and clearing its flag.
		switch(preVal)
		{
			case PowerUps.None: return;
			case PowerUps.ComboBonus :
				if(comboBonusPicked){
					comboBoostButton.frame.color = Color.white;
					comboBoostButton.icon.color = Color.white;
					comboBonusPicked = false;
				}
			break;
			case PowerUps.ComboStart :
				if(comboStartPicked){
					comboStartButton.frame.color = Color.white;
					comboStartButton.icon.color = Color.white;
					comboStartPicked = false;
				}
			break;
		}
		
		// The refund follows the tier freed by the new count, not the cleared slot. For example,
		// with prices 20, 40, 40 and three picks, clearing slot 1 drops the count to 2 and refunds
		// powerUp3Cost, which is 40.
		powerUpsPicked--;
		
		if(refund)
		{
			if(powerUpsPicked == 2)
			{
				coinsLabel.text = string.Empty  + (int.Parse(coinsLabel.text) + powerUp3Cost);
			}
			
			if(powerUpsPicked == 1)
			{
				coinsLabel.text = string.Empty  + (int.Parse(coinsLabel.text) + powerUp2Cost);
			}
			
			if(powerUpsPicked == 0)
			{
				coinsLabel.text = string.Empty  + (int.Parse(coinsLabel.text) + powerUp1Cost);
			}
		}
	}
	#endregion
	
	#region public helper methods
	public void OnBoltClicked() {
	    SoundManager.GetInstance.PlaySoundNoSource(selectSound, SoundManager.GetInstance.GetGuiSoundVol(), SoundManager.SoundType.GUISounds);
		PickPowerUp(PowerUps.FreeWord);
	}
	
	public void OnBoltMagnetClicked() {
	    SoundManager.GetInstance.PlaySoundNoSource(selectSound, SoundManager.GetInstance.GetGuiSoundVol(), SoundManager.SoundType.GUISounds);
		PickPowerUp(PowerUps.Hint);
	}
	
	public void OnBoostClicked() {
	    SoundManager.GetInstance.PlaySoundNoSource(selectSound, SoundManager.GetInstance.GetGuiSoundVol(), SoundManager.SoundType.GUISounds);
		PickPowerUp(PowerUps.ComboBonus);
	}
	
	public void OnBuySlotClicked() {
		GameHud.GetInstance.PlayButtonSound();
	}
	
	public void OnExtraSlotPurchased() {
	}
	
	public void OnMegaBoostClicked() {
	    SoundManager.GetInstance.PlaySoundNoSource(selectSound, SoundManager.GetInstance.GetGuiSoundVol(), SoundManager.SoundType.GUISounds);
		PickPowerUp(PowerUps.ComboStart);
	}
	
	public void OnPlayClicked() {
		Screen.sleepTimeout = SleepTimeout.NeverSleep;//Never auto-sleep until the game is over.
		GameHud.GetInstance.PlayButtonSound();
		powerUpsMenuHandler.PlayPressed();
	}
	
	public void OnBackClicked() {
		powerUpsMenuHandler.BackPressed();
	}
	
	public void OnShieldClicked() {
	    SoundManager.GetInstance.PlaySoundNoSource(selectSound, SoundManager.GetInstance.GetGuiSoundVol(), SoundManager.SoundType.GUISounds);
		PickPowerUp(PowerUps.TimeFreeze);
	}
	
	/// <summary>
	/// The deselect sound plays only for a filled slot, and the clear refunds coins.
	/// </summary>
	public void OnPowerUp1Clicked() {
		if(powerUp1 != PowerUps.None)
		    SoundManager.GetInstance.PlaySoundNoSource(deselectSound, SoundManager.GetInstance.GetGuiSoundVol(), SoundManager.SoundType.GUISounds);
		ClearPowerUp(PickedPowerUps.PowerUp1);
	}
	
	public void OnPowerUp2Clicked() {
		if(powerUp2 != PowerUps.None)
		    SoundManager.GetInstance.PlaySoundNoSource(deselectSound, SoundManager.GetInstance.GetGuiSoundVol(), SoundManager.SoundType.GUISounds);
		ClearPowerUp(PickedPowerUps.PowerUp2);
	}
	
	public void OnPowerUp3Clicked() {
		if(powerUp3 != PowerUps.None)
		    SoundManager.GetInstance.PlaySoundNoSource(deselectSound, SoundManager.GetInstance.GetGuiSoundVol(), SoundManager.SoundType.GUISounds);
		ClearPowerUp(PickedPowerUps.PowerUp3);
	}
	
	public void OpenDescriptionPopup()
	{
		GameHud.GetInstance.PlayButtonSound();
		descriptionPopup.ControlVisible = true;
		descriptionPopup.ActivateChildren(true);
	}
	
	public void CloseDescriptionPopup()
	{
		GameHud.GetInstance.PlayButtonSound();
		descriptionPopup.ControlVisible = false;
		descriptionPopup.ActivateChildren(false);
	}
	
	public void OnInAppClicked() {
		MenuManager.Instance.OpenInAppPanel();
	}
	#endregion
}
