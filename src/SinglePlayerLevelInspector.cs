/*
 * Drives the level-inspection panel. It shows or hides the panel through a GameObjectAnchorControl
 * and fills in the opponent's name and three per-difficulty energy costs. It also unlocks
 * difficulty slots by star count and previews the reward for the next star tier. SetDisplay takes
 * a level marker and a star count. SetStarCount draws the star row and next reward, then stores
 * the count as last viewed. The Play*Hit methods pass the chosen difficulty, 0 to 2, to
 * NewLevelSelectPanel.
 */
using UnityEngine;
using System.Collections;

public class SinglePlayerLevelInspector : MonoBehaviour {
	public OpponentContainer opponentContainer;
	
	public UILabel opponentName;
	public UILabel[] energyLabels;
	public GameObject[] energyIcons;
	public GameObject[] lockIcons;
	
	public GameObject backBtn, playButton;
	
	GameObjectAnchorControl anchorControl;
	
	public GameObject extraStar;
	public GameObject[] starRewards;
	public UISprite[] starSprites;
	
	public UILabel unlockLabel;
	public UILabel rewardLabel;
	public UITexture enemyUnlock, avatarUnlock;
	
	public UISlicedSprite ribbonSprite;
	
	string indent = "      ";
	
	void Awake () {
		anchorControl = gameObject.GetComponent<GameObjectAnchorControl>();
	}
	
	public float GetAnimDuration () {
		return anchorControl.duration;
	}
	
	public void Hide (bool anim) {
		// Stopping coroutines cancels a pending ActivateBackBtn, so the back button is not
		// re-enabled after the panel hides.
		StopAllCoroutines();
		if(anchorControl != null) {
			anchorControl.Hide(anim);
			backBtn.gameObject.SetActive(false);
		}
	}
	
	public void Show (bool anim) {
		if(anchorControl != null) {
			anchorControl.Show(anim);
			// When animated, the back button turns on only after the anchor animation's duration,
			// so it cannot be pressed while the panel is still moving.
			if(anim) {
				StartCoroutine(ActivateBackBtn());
			} else {
				backBtn.gameObject.SetActive(true);
			}
		}
	}
	
	IEnumerator ActivateBackBtn () {
		yield return new WaitForSeconds(anchorControl.duration);
		backBtn.gameObject.SetActive(true);
	}
	
	public void SetDisplay (SingleplayerLevelMarker marker, int starCount) {
		
		UpdateProgress(starCount);
		
		opponentName.text = "- " + marker.opponentName+" -";
		
		SetEnergyCosts(marker.startingEnergyCost, marker.energyCostPerDifficultyLevel);
	}
	
	/// <summary>
	/// Costs grow linearly, so cost 2 with increase 1 shows 2, 3, 4; energyLabels needs at least
	/// three entries.
	/// </summary>
	public void SetEnergyCosts (int cost, int costIncrease) {
		energyLabels[0].text = cost.ToString();
		energyLabels[1].text = (cost+costIncrease).ToString();
		energyLabels[2].text = (cost+costIncrease+costIncrease).ToString();
	}
	
	public void SetStarCount (int world, int level, int starCount) {
		int last = KeychainPrefs.GetInt("CastleWars_LastViewedStarCount"+world+"_"+level, starCount);
		
			DisplayStarReward(world, level, starCount);
		
		KeychainPrefs.SetInt("CastleWars_LastViewedStarCount"+world+"_"+level, starCount);
	}
	
	/// <summary>
	/// Difficulty slots unlock by tier: 0 or 1 star opens only the first, 2 or 3 opens two, and 4
	/// or more opens all three, with the ribbon tint changing per tier.
	/// </summary>
	void UpdateProgress (int starCount) {
		if(starCount < 2) {
			ribbonSprite.color = new Color(0.2f,0.85f,0f);
			lockIcons[0].SetActive(false);
			energyIcons[0].SetActive(true);
			lockIcons[1].SetActive(true);
			energyIcons[1].SetActive(false);
			lockIcons[2].SetActive(true);
			energyIcons[2].SetActive(false);
		} else if(starCount < 4) {
			ribbonSprite.color = new Color(0.8f,0.8f,0.8f);
			lockIcons[0].SetActive(false);
			energyIcons[0].SetActive(true);
			lockIcons[1].SetActive(false);
			energyIcons[1].SetActive(true);
			lockIcons[2].SetActive(true);
			energyIcons[2].SetActive(false);
		} else {
			ribbonSprite.color = new Color(1f,0.85f,0f);
			lockIcons[0].SetActive(false);
			energyIcons[0].SetActive(true);
			lockIcons[1].SetActive(false);
			energyIcons[1].SetActive(true);
			lockIcons[2].SetActive(false);
			energyIcons[2].SetActive(true);
		}
	}
	
	/// <summary>
	/// Stars 0, 1, 2 to 3, 4 to 5 and 6 or more each pick one starRewards entry, so that array
	/// needs at least five items, and starSprites needs six.
	/// </summary>
	void DisplayStarReward (int world, int level, int starCount) {
		extraStar.SetActive(true);
		
		for(int i = 0; i < starRewards.Length; i++) {
			starRewards[i].SetActive(false);
		}
		
		// Filled stars are bronze for the first two, silver for the next two and full for the last
		// two; 3 stars gives bronze, bronze, silver, then three empty.
		for(int i = 0; i < 6; i++) {
			if(i+1 > starCount) {
				starSprites[i].spriteName = "star_EMPTY";
			} else {
				if(i < 2) {
					starSprites[i].spriteName = "star_BRONZE";
				} else if(i < 4) {
					starSprites[i].spriteName = "star_SILVER";
				} else {
					starSprites[i].spriteName = "star_FULL";
				}
			}
		}
		
		unlockLabel.text = string.Empty;
		if(starCount == 0) {
			unlockLabel.text = "Earn 1" + indent+"\nto unlock";
			
			starRewards[0].SetActive(true);
			
			string name = string.Empty;
			
			// Levels below 4 unlock an opponent from the avatar table one slot past the level's
			// own index; later levels unlock the island's castle.
			if(level < 4) {
				name = SinglePlayerConstants.SINGLEPLAYER_AVATAR_KEYS[
					world*GameConstants.TotalNumberOfSinglePlayerWorlds+level+1
				];
				
				rewardLabel.text = "New Opponent!";
				enemyUnlock.mainTexture = (Texture2D)Resources.Load("Art/Islands/Enemies/"+name);
				
			} else {
				name = SinglePlayerConstants.SINGLEPLAYER_ISLAND_KEYS[
					world
				];
				
				rewardLabel.text = "New Castle!";
				enemyUnlock.mainTexture = (Texture2D)Resources.Load("Art/Castles/"+name);
				
			}
			enemyUnlock.MakePixelPerfect();
			
		} else if (starCount == 1) {
			unlockLabel.text = "Earn 2" + indent+"\nto unlock";
			
			rewardLabel.text = "Common Card!";
			starRewards[1].SetActive(true);
		} else if (starCount <= 3) {
			unlockLabel.text = "Earn 4" + indent+"\nto unlock";
			
			starRewards[2].SetActive(true);
			
			
			
			string name = string.Empty;
			
				// There is no +1 here, so level L's avatar is the same name that level L-1
				// unlocked as an opponent, loaded from the avatar art folder instead.
				name = SinglePlayerConstants.SINGLEPLAYER_AVATAR_KEYS[
					world*GameConstants.TotalNumberOfSinglePlayerWorlds+level
				];
			rewardLabel.text = "New Avatar!";
			avatarUnlock.mainTexture = (Texture2D)Resources.Load("Art/Avatars/"+name);
			avatarUnlock.MakePixelPerfect();
		} else if (starCount <= 5) {
			unlockLabel.text = "Earn 6" + indent+"\nto unlock";
			
			
			starRewards[3].SetActive(true);
			rewardLabel.text = "Rare Card!";
		} else if (starCount >= 6) {
			unlockLabel.text = "Chance for";
			
			
			rewardLabel.text = "Random Card!";
			starRewards[4].SetActive(true);
			extraStar.SetActive(false);
		}
		
	}
	
	/// <summary>
	/// Only the world's group is active, and inside it only the child at index sprite; an
	/// out-of-range sprite leaves every child hidden.
	/// </summary>
	public void SetCurrentOpponentSprite (int world, int sprite) {
		Debug.Log ("Setting sprite "+sprite+" in world "+world);
		for(int i = 0; i < opponentContainer.inspectorOpponentObjects.Length; i++) {
			opponentContainer.inspectorOpponentObjects[i].gameObject.SetActive(false);
		}
		opponentContainer.inspectorOpponentObjects[world].gameObject.SetActive(true);
		
		Transform group = opponentContainer.inspectorOpponentObjects[world].transform;
		for(int i = 0; i < group.childCount; i++) {
			if(i == sprite) {
				group.GetChild(i).gameObject.SetActive(true);
			} else {
				group.GetChild(i).gameObject.SetActive(false);
			}
		}
	}
	
	void Play1Hit () {
		// Difficulty 0 matches energyLabels[0] and the first slot that UpdateProgress unlocks.
		NewLevelSelectPanel.instance.StartInspectedLevelAtDifficulty(0);
	}
	
	void Play2Hit () {
		NewLevelSelectPanel.instance.StartInspectedLevelAtDifficulty(1);
	}
	
	void Play3Hit () {
		NewLevelSelectPanel.instance.StartInspectedLevelAtDifficulty(2);
	}
}
