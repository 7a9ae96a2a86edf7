/*
 * A serializable avatar record loaded from data. isUnlocked decides availability from unlockType,
 * using star counts that KeychainPrefs stores under world-and-level keys. The texture getters load
 * from Resources by texID or by name. Enemy lookups find enemyName's index in
 * SINGLEPLAYER_AVATAR_KEYS and split that index into a world and a level by the number of enemies
 * per world.
 */
using System;
using UnityEngine;

[Serializable]
public class Avatar
{
	public bool isUnfold;
	public string name;
	public string texID;
	public string BodyTexID;
	public string tempAchievement;
	public string enemyName;
	public int enemyindex;
	public int unlockLevel;
	public int  CurrentPosID;
	public int posID;
	public bool isBoss;
	public UnlockType unlockType;


	public Avatar()
	{
		isUnfold = false;
		texID = string.Empty;
		BodyTexID = string.Empty;
		name = string.Empty;
		enemyindex = 0;
	}

	public bool isUnlocked()
	{
		switch (unlockType){
		// Starter, Level and Achievement avatars always count as unlocked.
		case UnlockType.Starter:
			return true;
		case UnlockType.Level:
			return true;
		case UnlockType.Achievement:
			return true;
		case UnlockType.DefeatedEnemy:
			String[] leveldata = SinglePlayerConstants.SINGLEPLAYER_AVATAR_KEYS;
			int enemiesPerWorld = GameConstants.TotalNumberOfEnemiesPerWorld;
			int index = 0;
			// The last matching index wins. If no name matches, the index stays 0, so the first
			// world's first level is checked.
			for(int i = 0; i < leveldata.Length; i++){
				if(leveldata[i].Equals(this.enemyName)){
					index = i;
				}
			}
			// Example with 5 enemies per world: index 12 gives world 2, level 2. At least 4 stars
			// on that level unlock the avatar.
			int worldindex = (int)(index / enemiesPerWorld);
			int levelIndex = index % enemiesPerWorld;
			string key = SinglePlayerConstants.SINGLEPLAYER_WORLD + worldindex + SinglePlayerConstants._STARS_APPEND_LEVEL + levelIndex;
			int numClaimed = KeychainPrefs.GetInt(key);
			if(numClaimed >= 4)
				return true;
			else return false;
		case UnlockType.Island:
			int numClaimedIcon = 0;
			int numClaimedNeeded = 0;
			// A boss needs 30 stars summed over every level of world enemyindex, with each level
			// capped at 6. Any other island avatar needs at least one star on level 4 of that
			// world.
			if(isBoss){
				for(int i = 0; i < GameConstants.TotalNumberOfEnemiesPerWorld; i++){
					numClaimedIcon += Mathf.Min(KeychainPrefs.GetInt(SinglePlayerConstants.SINGLEPLAYER_WORLD + this.enemyindex + SinglePlayerConstants._STARS_APPEND_LEVEL + i),6);
				}
				numClaimedNeeded = 30;
			}
			else{
				numClaimedIcon = KeychainPrefs.GetInt(SinglePlayerConstants.SINGLEPLAYER_WORLD + this.enemyindex + SinglePlayerConstants._STARS_APPEND_LEVEL + 4, 0);
				numClaimedNeeded = 1;
			}
			if(numClaimedIcon >= numClaimedNeeded)
				return true;
			else return false;
			default:
			Debug.LogError("this avatar unlock check failed somehow.");
			return false;

		}


	}


	public Texture2D GetTexture()
	{
		// The Resources path is texID with its last four characters removed, so "Avatars/Hero.png"
		// becomes "Avatars/Hero".
		String texPath = this.texID.Substring(0,texID.Length-4);
		Texture2D tex = (Texture2D)Resources.Load(texPath,typeof(Texture2D));
		return tex;
	}

	public Texture2D GetBodyTexture()
	{
		String texPath= GameConstants.enemyTextureStoragePath+name;
		Texture2D tex = (Texture2D)Resources.Load(texPath,typeof(Texture2D));
		return tex;
	}
	public Texture2D GetCastleTexture()
	{
		String texPath= GameConstants.castleTextureStoragePath+name;
		Texture2D tex = (Texture2D)Resources.Load(texPath,typeof(Texture2D));
		return tex;
	}

	/// <summary>
	/// Uses the same enemy-index mapping as isUnlocked, then reads the opponent name from the
	/// level-select panel's marker. That panel's instance and markers must already exist.
	/// </summary>
	public string GetActualOpponentName()
	{
		String[] leveldata = SinglePlayerConstants.SINGLEPLAYER_AVATAR_KEYS;
		int enemiesPerWorld = GameConstants.TotalNumberOfEnemiesPerWorld;
		
		int index = 0;
		for(int i = 0; i < leveldata.Length; i++){
			if(leveldata[i].Equals(this.enemyName)){
				index = i;
			}
		}
		int worldindex = (int)(index / enemiesPerWorld);
		int levelIndex = index % enemiesPerWorld;
		SingleplayerLevelMarker thelevelMarker = NewLevelSelectPanel.instance.worldMarkers[worldindex].levelMarkers[levelIndex];
		return thelevelMarker.opponentName;
	}


}
