/*
 * Tracks player level and experience in KeychainPrefs and hands out the rewards listed for each
 * level. Rewards load from a streaming-assets file in Awake. GainExperience moves up at most one
 * level per call, scales the next XP threshold and calls GiveLevelUpReward. That call gives coins,
 * gems, a card or more energy, and records the last card so VisualyDisplayRewardCard can show it
 * later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class PlayerLevelManager : MonoBehaviour
{
    public static PlayerLevelManager Instance;

	private string PP_LEVEL = DataKeys.LEVEL_KEY;

	private string PP_XP = DataKeys.XP_KEY;

	private string PP_XPToLevel = DataKeys.XP_TO_LEVELUP_KEY;

	/// <summary>
	/// Null after any non-card reward; it holds the card name only when the latest reward was a
	/// card.
	/// </summary>
	private string lastCardRewardedName = null;

	private int lastCardRewardedCount = 1;

	private List<LevelReward> rewards = null;

	private void Awake()
	{
		PlayerLevelManager.Instance = this;
		this.LoadRewards();
	}

	/// <summary>
	/// Waits one second before writing the first-time defaults: level 1, 0 XP and 100 XP needed for
	/// the next level.
	/// </summary>
	private IEnumerator Start()
	{
		yield return new WaitForSeconds(1f);
		UnityEngine.Debug.Log("PlayerLevelManager - check to start level progress reporting");
		if (!KeychainPrefs.HasKey(this.PP_LEVEL))
		{
			KeychainPrefs.SetInt(this.PP_LEVEL, 1);
			KeychainPrefs.SetInt(this.PP_XP, 0);
			KeychainPrefs.SetInt(this.PP_XPToLevel, 100);
		}
		yield break;
	}

	/// <summary>
	/// Puts stored progress at level 49 with 90 XP needed, one step below the cap.
	/// </summary>
	private void DebugLevelUps(int level)
	{
		KeychainPrefs.SetInt(this.PP_LEVEL, 49);
		KeychainPrefs.SetInt(this.PP_XP, 0);
		KeychainPrefs.SetInt(this.PP_XPToLevel, 90);
	}

	public void GainExperience(int xp)
	{
		int currentXP = this.GetCurrentXP();
		int num = currentXP + xp;
		int requiredXPtoLevelUp = this.GetRequiredXPtoLevelUp();
		// A threshold of 0, as stored at the cap, also enters this branch so the level-50 check
		// below can stop the gain.
		if (num >= requiredXPtoLevelUp || requiredXPtoLevelUp == 0)
		{
			// Overflow carries over. With 80 XP plus 50 gained against a threshold of 100, the
			// player moves up with 30 XP, and the next threshold becomes ceil(100 × 1.3) = 130.
			// Overflow beyond one threshold is not turned into a second level.
			int num2 = num - requiredXPtoLevelUp;
			int currentLevel = this.GetCurrentLevel();
			if (currentLevel == 50)
			{
				UnityEngine.Debug.LogError("You are already max level! No xp gained!");
				return;
			}
			currentLevel++;
			// At the cap, XP and threshold are both stored as 0, and every later call exits
			// through the check above.
			if (currentLevel == 50)
			{
				UnityEngine.Debug.LogError("You just hit max level! No more xp will be gained!");
				KeychainPrefs.SetInt(this.PP_LEVEL, 50);
				KeychainPrefs.SetInt(this.PP_XP, 0);
				KeychainPrefs.SetInt(this.PP_XPToLevel, 0);
				this.GiveLevelUpReward();
				return;
			}
			KeychainPrefs.SetInt(this.PP_LEVEL, currentLevel);
			KeychainPrefs.SetInt(this.PP_XP, num2);
			KeychainPrefs.SetInt(this.PP_XPToLevel, Mathf.CeilToInt((float)requiredXPtoLevelUp * 1.3f));
			this.GiveLevelUpReward();
		}
		else
		{
			KeychainPrefs.SetInt(this.PP_XP, num);
		}
	}

	public int GetCurrentXP()
	{
		return KeychainPrefs.GetInt(this.PP_XP);
	}

	public int GetCurrentLevel()
	{
		return KeychainPrefs.GetInt(this.PP_LEVEL);
	}

	public int GetRequiredXPtoLevelUp()
	{
		return KeychainPrefs.GetInt(this.PP_XPToLevel);
	}

	public string GetLastCardRewardedName()
	{
		return this.lastCardRewardedName;
	}

	/// <summary>
	/// Reads the level just saved, so it must run after GainExperience stores the new level.
	/// </summary>
	public void GiveLevelUpReward()
	{
		int @int = KeychainPrefs.GetInt(this.PP_LEVEL);
		UnityEngine.Debug.Log("GIVING LEVEL REWARD " + @int);
		if (this.rewards == null)
		{
			return;
		}
		foreach (LevelReward levelReward in this.rewards)
		{
			if (levelReward.level == @int)
			{
				switch (levelReward.rewardType)
				{
				case RewardType.Coins:
					UnityEngine.Debug.Log("REWARDED COINS ");
					InventoryManager.Instance.AwardCurrency(CurrencyType.Coins, InventoryManager.CurrencyAwardType.Earned, levelReward.rewardAmount);
					this.lastCardRewardedName = null;
					break;
				case RewardType.Gems:
					UnityEngine.Debug.Log("REWARDED GEMS ");
					InventoryManager.Instance.AwardCurrency(CurrencyType.Gems, InventoryManager.CurrencyAwardType.Earned, levelReward.rewardAmount);
					this.lastCardRewardedName = null;
					break;
				case RewardType.Card:
				{
					if (levelReward.cardRewardType == CardRewardType.RandomAnyRarity)
					{
						float num = UnityEngine.Random.Range(0f, 1f);
						CardRarity rarity = CardRarity.Common;
						// The rarity ends as the highest index whose threshold is above the roll,
						// or Common if none is. With thresholds 1, 0.3 and 0.05, a roll of 0.2
						// passes indices 0 and 1 and ends at 1.
						for (int i = 0; i < GameConstants.awardChancesRare.Length; i++)
						{
							if (num < GameConstants.awardChancesRare[i])
							{
								rarity = (CardRarity)i;
							}
						}
						Card randomCard = CardUtil.GetRandomCard(rarity);
						DeckEditor.LoadDeck(GameConstants.MainUserCollectionName);
						DeckEditor.AddCardToDeck(randomCard.name, ((levelReward.rewardAmount == 0) ? 1 : levelReward.rewardAmount), true);
						UnityEngine.Debug.Log("REWARDED CARD ");
						this.lastCardRewardedName = randomCard.name;
						// A reward amount of 0 shows as a count of 1. The deck gets the same number
						// of copies as the count shown.
						this.lastCardRewardedCount = ((levelReward.rewardAmount == 0) ? 1 : levelReward.rewardAmount);
						NewPackRewardPanel.Instance.newCardAddedPref(randomCard.name);
						DeckEditor.SaveDeckChanges();
						UnityEngine.Debug.Log("CARD REWARDED " + this.lastCardRewardedName);
					}
					else if (levelReward.cardRewardType == CardRewardType.RandomSpecificRarity)
					{
						Card randomCard2 = CardUtil.GetRandomCard(levelReward.rewardCardRarity);
						DeckEditor.LoadDeck(GameConstants.MainUserCollectionName);
						DeckEditor.AddCardToDeck(randomCard2.name, ((levelReward.rewardAmount == 0) ? 1 : levelReward.rewardAmount), true);
						UnityEngine.Debug.Log("REWARDED CARD ");
						this.lastCardRewardedName = randomCard2.name;
						this.lastCardRewardedCount = ((levelReward.rewardAmount == 0) ? 1 : levelReward.rewardAmount);
						NewPackRewardPanel.Instance.newCardAddedPref(randomCard2.name);
						DeckEditor.SaveDeckChanges();
						UnityEngine.Debug.Log("CARD REWARDED " + this.lastCardRewardedName);
					}
					else if (levelReward.cardRewardType == CardRewardType.Specific)
					{
						Card cardForName = CardUtil.GetCardForName(levelReward.specificCardName);
						DeckEditor.LoadDeck(GameConstants.MainUserCollectionName);
						DeckEditor.AddCardToDeck(cardForName.name, ((levelReward.rewardAmount == 0) ? 1 : levelReward.rewardAmount), true);
						UnityEngine.Debug.Log("REWARDED CARD ");
						this.lastCardRewardedName = cardForName.name;
						this.lastCardRewardedCount = ((levelReward.rewardAmount == 0) ? 1 : levelReward.rewardAmount);
						NewPackRewardPanel.Instance.newCardAddedPref(cardForName.name);
						DeckEditor.SaveDeckChanges();
						UnityEngine.Debug.Log("CARD REWARDED " + this.lastCardRewardedName);
					}
					break;
				}
				case RewardType.Energy:
					UnityEngine.Debug.Log("REWARDED ENERGY ");
					SinglePlayerEnergyManager.Instance.IncreaseMaxEnergy();
					this.lastCardRewardedName = null;
					break;
				}
				// Energy is refilled for every reward entry that matches the level, whatever its
				// type.
				SinglePlayerEnergyManager.Instance.SetEnergyToMax();
			}
		}
	}

	/// <summary>
	/// If several entries share a level, the last one in the list wins.
	/// </summary>
	public RewardType GetLevelupRewardType(int level)
	{
		RewardType result = RewardType.Invalid;
		if (this.rewards != null)
		{
			foreach (LevelReward levelReward in this.rewards)
			{
				if (levelReward.level == level)
				{
					result = levelReward.rewardType;
				}
			}
		}
		return result;
	}

	public LevelReward GetLevelupRewardData(int currentLevel)
	{
		LevelReward result = null;
		if (this.rewards != null)
		{
			foreach (LevelReward levelReward in this.rewards)
			{
				if (levelReward.level == currentLevel)
				{
					result = levelReward;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Gives one random card of the rarity set for the level-6 entry, outside normal levelling.
	/// </summary>
	public void DebugAwardCard()
	{
		foreach (LevelReward levelReward in this.rewards)
		{
			if (levelReward.level == 6)
			{
				UnityEngine.Debug.LogError("DEBUG CARD REWARDED");
				Card randomCard = CardUtil.GetRandomCard(levelReward.rewardCardRarity);
				DeckEditor.LoadDeck(GameConstants.MainUserCollectionName);
				DeckEditor.AddCardToDeck(randomCard.name, 1, true);
				this.lastCardRewardedName = randomCard.name;
				NewPackRewardPanel.Instance.newCardAddedPref(randomCard.name);
				DeckEditor.SaveDeckChanges();
			}
		}
	}

	/// <summary>
	/// Relies on an earlier card reward having set lastCardRewardedName.
	/// </summary>
	public void VisualyDisplayRewardCard()
	{
		Card cardForName = CardUtil.GetCardForName(this.lastCardRewardedName);
		NewPackRewardPanel.Instance.RewardCard("Reward!", cardForName, this.lastCardRewardedCount, null);
	}

	private void LoadRewards()
	{
		LevelReward[] collection = StorageConstants.DeserializeObjectFromStore<LevelReward[]>(Application.streamingAssetsPath + StorageConstants.relativePathLevelUpRewards + "LevelUpRewards" + StorageConstants.storageExtension, false);
		this.rewards = new List<LevelReward>(collection);
	}
}
