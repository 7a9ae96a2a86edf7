/*
 * Holds the match screen's shared UI references as a singleton and turns game calls into UI state:
 * the player panels, towers and avatars, the AI card, help text, salvage messages and the end
 * screen. Awake sets the instance. Start resets MenuEffect's static pools and initializes the
 * shared effects under their parents, so other scripts that play these effects depend on Start
 * having run. InitializeUI builds both towers once; ResetLabels clears the flag so a later call
 * can build them again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using Wf;

//--------------------------------------------------------------
// This file contains all references to members of the UI that should be taken out
// one per frame. This class should not handle the messages on the UI, but should allow the message
// to put the UI in the desired state.
// This file should also handle any animation factors.
//--------------------------------------------------------------

public class UIHandler : MonoBehaviour
{
	//----------------------------------------
	// Singleton
	public static UIHandler instance;
	
	//----------------------------------------
	// Player Info references
	public PlayerInfo player1Info;
	public PlayerInfo player2Info;
	
	//----------------------------------------
	// these are showing the round number
	public UILabel roundCount;

	//----------------------------------------
	// these are showing the turn number
	public UILabel playerTurn;
	
	//----------------------------------------
	// these are showing the help text
	public UILabel connectState;
	
	//----------------------------------------
	public AnimatedText helpText;
	/// <summary>
	/// Shows the salvage reward text next to a player's magic label.
	/// </summary>
	public MovingText salvageText;
	public VSRoundTimer timer;
	
	//----------------------------------------
	public MenuEffect castleGainParticles;
	public MenuEffect sharedBricksLostParticles;
	public MenuEffect sharedBricksGainedParticles;
	public MenuEffect sharedResourceLostParticles;
	public MenuEffect sharedResourceGainedParticles;
	public MenuEffect resourceLostTextAnim;
	public MenuEffect discardCardParticles;
	public MenuEffect playedCardParticles;
	
	/// <summary>
	/// Receives ShowVictoryDefeat and HideVictoryDefeat calls.
	/// </summary>
	public VictoryDefeat endGameScreen;
	
	//----------------------------------------------------------------------------------------------
	public Transform effectsParent;
	public Transform numberDropPool;
	public Transform discardPosition;
	/// <summary>
	/// Guards InitializeUI, and only ResetLabels clears it.
	/// </summary>
	bool alreadyInitialized;
	[HideInInspector]
	public int lastCardCount;
	
	//----------------------------------------------------------------------------------------------
	void Awake()
	{
		instance = this;
	}
	
	//----------------------------------------------------------------------------------------------
	void Start()
	{
		float ratio = ScreenSizeController.Instance.GetSizeModifier();
		Debug.Log("Screen ratio is currently " + ratio);
		// Replacing the static pools drops any effects pooled earlier before the shared effects
		// register again.
		MenuEffect.effectsPool = new Dictionary<string, List<MenuEffect>>();
		MenuEffect.effectsPoolIdx = new Dictionary<string, int>();
		// resourceLostTextAnim is initialized under numberDropPool, and the other five effects
		// here under effectsParent.
		sharedBricksLostParticles.Init(effectsParent);
		sharedBricksGainedParticles.Init(effectsParent);
		sharedResourceLostParticles.Init(effectsParent);
		sharedResourceGainedParticles.Init(effectsParent);
		resourceLostTextAnim.Init(numberDropPool);
		castleGainParticles.Init(effectsParent);
	}
	
	//----------------------------------------------------------------------------------------------
	// go through the list of cards in summary - typically called once
	public void UpdateCardsLeft(PlayerEntity p1, PlayerEntity p2)
	{
		player1Info.UpdateCardsRemaining(p1);
		player2Info.UpdateCardsRemaining(p2);
	}

	//----------------------------------------------------------------------------------------------
	// set up both towers and, if asked, the avatars - only once until the labels are reset
	public void InitializeUI(bool updateAvatars = true)
	{
		if(!alreadyInitialized) //skip if this has already been done
		{
			alreadyInitialized = true;
			// Saved castle atlas names choose each tower's art, defaulting to Basic. The second
			// argument is false for the player and true for the opponent.
			player1Info.CreateTower(KeychainPrefs.GetString(DataKeys.USER_CASTLEATLAS, "Basic"), false);
			player2Info.CreateTower(KeychainPrefs.GetString(DataKeys.CURRENT_OPPONENT_CASTLEATLAS, "Basic"), true);
			if (updateAvatars)
			{
				// Avatar names and opponent difficulty come from the same stored keys used for
				// this match.
				SetAvatars(KeychainPrefs.GetString(DataKeys.USER_AVATARID_KEY), 
					KeychainPrefs.GetString(DataKeys.CURRENT_OPPONENT_AVATAR),
					KeychainPrefs.GetInt(DataKeys.CURRENT_OPPONENT_DIFFICULTY)
				);
			}
		}
	}
	
	//----------------------------------------------------------------------------------------------
	// reset the towers
	public void ResetTowers()
	{
	}
	
	//----------------------------------------------------------------------------------------------
	public void SetAvatars(string p1TexName, string p2TexName, int difficulty)
	{
		Debug.Log("Setting Avatar " + GameConstants.avatarTextureStoragePath + p1TexName);
		Debug.Log("Setting 2nd Avatar " + GameConstants.avatarTextureStoragePath + p2TexName);
		//-----------------------------------
		// load texture from string path and use that as the Texture2D object
		Texture2D p1Tex = (Texture2D)Resources.Load(GameConstants.avatarTextureStoragePath + p1TexName);
		Texture2D p2Tex = (Texture2D)Resources.Load(GameConstants.avatarTextureStoragePath + p2TexName);

		// An unknown avatar name falls back to a default texture for each side, Main_Wizard for
		// the player and Main_Goblin for the opponent.
		if (p1Tex == null)
		{
			Debug.Log("  Avatar " + p1TexName + " not found, defaulting to Main_Wizard");
			p1Tex = (Texture2D)Resources.Load(GameConstants.avatarTextureStoragePath + "Main_Wizard");
		}

		if (p2Tex == null)
		{
			Debug.Log("  Avatar " + p2TexName + " not found, defaulting to Main_Goblin");
			p2Tex = (Texture2D)Resources.Load(GameConstants.avatarTextureStoragePath + "Main_Goblin");
		}

		player1Info.playerAvatar.mainTexture = p1Tex;
		player2Info.playerAvatar.mainTexture = p2Tex;

		Debug.Log("Opponent difficulty is " + difficulty);
		// Difficulty below 1 gives the blue frame, exactly 1 gives silver, and 2 or more gives
		// gold. Only the opponent's frame is changed.
		if (difficulty < 1)
		{
			player2Info.avatarBackground.spriteName = "avatar_FrameBlue_128";
		}
		else if (difficulty < 2)
		{
			player2Info.avatarBackground.spriteName = "avatar_FrameBlueSilver_128";
		}
		else
		{
			player2Info.avatarBackground.spriteName = "avatar_FrameBlueGold_128";
		}
	}

	//----------------------------------------------------------------------------------------------
	public void setLast(bool state)
	{
	}
	
	//----------------------------------------------------------------------------------------------
	public void SetAICard(string label, string name, string cost, Texture2D texMonster, Texture2D background, bool discarded)
	{
		// The card effect is reset before new labels and textures are applied, so the AI card
		// starts each show from its initial animation state.
		CardHandler.instance.AICard.cardEffect.Reset();
		CardHandler.instance.AICard.updateCardLabels(name, cost, label);
		CardHandler.instance.AICard.label.text = label;
		CardHandler.instance.AICard.monsterImage.mainTexture = texMonster;
		CardHandler.instance.AICard.cost.text = cost;
		CardHandler.instance.AICard.name.text = name;
		CardHandler.instance.AICard.cardRarity.mainTexture = background;
		// The sacrifice sprite is shown only for a discarded card and hidden otherwise, so a
		// reused AI card never keeps a stale mark.
		if (discarded)
		{
			CardHandler.instance.AICard.sacrificeSprite.enabled = true;
		}
		else
		{
			CardHandler.instance.AICard.sacrificeSprite.enabled = false;
		}
	}
	
	//----------------------------------------------------------------------------------------------
	public void SetAICard(Card card, bool isDiscard)
	{
		// Builds the display values from the card: labels come from the game manager, quntity
		// becomes the cost text, and the rarity background comes from CardBackHolder.
		SetAICard(GameMain.instance.manager.getCardLabels(card, 1),
			card.name,
			string.Empty + card.quntity,
			GameMain.instance.manager.getMonsterTexture(card),
			CardBackHolder.instance.GetCardRarity(card), isDiscard);
	}
	
	//----------------------------------------------------------------------------------------------
	// show the end game screen
	public void ShowVictoryDefeat(bool victory, bool leftIsCurrentPlayer, string msg, GameStateManager manager, bool showTryAgain = true, bool wasChallenge = false, bool wasAlreadyOver = false)
	{
		// Passes every option through unchanged, including the default showTryAgain of true.
		endGameScreen.Show(victory, leftIsCurrentPlayer, msg, manager, showTryAgain, wasChallenge, wasAlreadyOver);
	}
	
	//----------------------------------------------------------------------------------------------
	public void HideVictoryDefeat()
	{
		endGameScreen.Hide();
	}
	
	//----------------------------------------------------------------------------------------------
	public bool IsAnimating()
	{
		// Returns false, so CheckPlayEffects in TowerDisplay does not skip gain effects for
		// animation.
		return false;
	}
	
	//----------------------------------------------------------------------------------------------
	public float AwardSalvage(Card card, bool isRightSide)
	{
		// A positive reward shows "+n" in yellow at the left or right player's magic label and
		// returns ShowMessage's value; for example, a reward of 3 shows "+3". A reward of zero or
		// less returns 0 and shows nothing.
		int currResource = card.GetCardReward();

		if (currResource > 0)
		{
			if (!isRightSide)
			{
				return salvageText.ShowMessage("+" + currResource + "", Color.yellow, player1Info.magicLabel.transform);
			}
			else
			{
				return salvageText.ShowMessage("+" + currResource + "", Color.yellow, player2Info.magicLabel.transform);
			}
		}
		else
		{
			return 0.0f;
		}
	}
	
	//----------------------------------------------------------------------------------------------
	public bool HelpVisible()
	{
		// Reports whether the help text is currently shown.
		return helpText.visible;
	}
	
	//----------------------------------------------------------------------------------------------
	public void ShowHelp()
	{
		helpText.ShowHelp();
	}
	
	//----------------------------------------------------------------------------------------------
	public void HideHelp()
	{
		helpText.Hide();
	}
	
	//----------------------------------------------------------------------------------------------
	public void HideHelpEventually()
	{
		helpText.HideEventually();
	}
	
	//----------------------------------------------------------------------------------------------
	public void ShowOverrideHelp(string s)
	{
		helpText.ShowOverrideMessage(s);
	}
	
	//----------------------------------------------------------------------------------------------
	// reset the labels
	public void ResetLabels()
	{
		// Clearing the flag lets the next InitializeUI rebuild the towers and avatars.
		alreadyInitialized = false;
		helpText.Hide();
		salvageText.Hide();
		
		// Null checks let a scene leave out any of these labels.
		if(playerTurn != null)
			playerTurn.text = string.Empty;
		if(roundCount != null)
			roundCount.text = string.Empty;
		
		if(connectState != null)
			connectState.text = string.Empty;
	}
}
