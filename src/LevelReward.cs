/*
 * Serializable description of one level's reward: its type, amount, and either a card rarity or a
 * specific card name. LevelRewardDisplay reads these fields.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelReward {
	public bool isUnfold;
	public string name;
	public string texID;
	public int rewardAmount;
	public int level;
	public string cardname;
	public RewardType rewardType;
	public CardRarity rewardCardRarity;

	public CardRewardType cardRewardType;
	public string specificCardName;
	/// <summary>
	/// `level`, `rewardType`, `cardRewardType` and `specificCardName` are not set here, so they
	/// keep their zero or null defaults.
	/// </summary>
	public LevelReward() {
		this.isUnfold = false;
		this.texID = string.Empty;
		this.name = string.Empty;
		this.rewardAmount = 0;
		this.cardname = string.Empty;
		this.rewardCardRarity = CardRarity.Common;
	}

	/// <summary>
	/// Builds a one-line summary for logging. It leaves out cardRewardType and specificCardName.
	/// </summary>
	public override string ToString(){
		return "lvl: " + this.level + 
			", name: " + this.name + 
			", texID: " + this.texID + 
			", rewardAmount: " + this.rewardAmount + 
			", isUnfold: " + this.isUnfold + 
			", cardname: " + this.cardname + 
			", rewardType: " + this.rewardType.ToString() + 
			", rewardCardRarity: " + this.rewardCardRarity.ToString();
	}
}
