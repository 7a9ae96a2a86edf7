/*
 * Holds one map level's opponent settings and drives its marker's look. OpponentDifficultyLevel is
 * a serializable per-difficulty block with deck, starting castle, wall, magic and gems, and
 * rewards. SetLocked, SetBeaten and SetNext set the button's unlocked flag, the tints and the star
 * display for the three map states.
 */
using UnityEngine;

[System.Serializable]
public class OpponentDifficultyLevel {
	public string opponentDeck;
	public int startingCastle = 15, startingWall = 10, startingMagic = 3, startingGems = 10;
	public int rewardExp = 10;
	public int rewardCoins = 10;
}

public class SingleplayerLevelMarker : MonoBehaviour {
	
	public OpponentDifficultyLevel[] difficultyLevels;
	
	public string opponentName = string.Empty;
	
	/// <summary>
	/// This is the first difficulty's cost, and each further difficulty adds
	/// energyCostPerDifficultyLevel, as the inspector's SetEnergyCosts shows.
	/// </summary>
	public int startingEnergyCost = 1;
	
	public int energyCostPerDifficultyLevel = 1;
	
	
	//UI pointers
	public UITexture character, road;
	public CounterObject starCounter;
	public TweenScale characterTween;
	public LevelSelectButton button;
	
	public void SetLocked () {
		button.isUnlocked = false;
		character.color = GameConstants.lockColor;
		starCounter.SetupStarCountDisplay(0);
		// The road is optional, and this check skips tinting when none is assigned.
		if(road) {
			road.color = GameConstants.darkColor;
		}
	}
	
	public void SetBeaten (int starCount = 6) {
		button.isUnlocked = true;
		character.color = Color.white;
		starCounter.SetupStarCountDisplay(starCount);
		if(road) {
			road.color = Color.white;
		}
	}
	
	public void SetNext () {
		button.isUnlocked = true;
		character.color = GameConstants.nextColor;
		starCounter.SetupStarCountDisplay(0);
		if(road) {
			road.color = Color.white;
		}
	}
}
