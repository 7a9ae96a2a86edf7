/*
 * Each test builds its own state, and Dispose calls CollectionTests.Clean so the next one starts
 * from a fresh user.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Achievements and badges. Nothing in the game reports progress to AchievementsManager: the menu
// lists the achievements with the progress the saved game holds, and the manager's own rules count,
// complete and reward when called.
public class AchievementsTests : IDisposable
{
	public void Dispose()
	{
		CollectionTests.Clean();
	}

	[Fact]
	public void TheAchievementsMenuListsEveryAchievement()
	{
		CollectionTests.NewUser(1);
		MenuManager.Instance.SendMessage("OpenAchievement");
		EngineHost.Frames(10);
		Assert.True(AchievementsManager.isForeground);
		AchievementView[] rows = GameObject.Find("AchievementsManager/List").GetComponentsInChildren<AchievementView>();
		// The list holds one AchievementView per achievement, so its six rows match the six codes
		// the manager knows.
		Assert.Equal(6, rows.Length);
		Assert.Equal(6, AchievementsManager.GetInstance.GetCodeToAchievementsDict().Count);
	}

	[Fact]
	public void AnAchievementCompletesAtItsTargetAndRewardsOnce()
	{
		CollectionTests.NewUser(1);
		AchievementsManager m = AchievementsManager.GetInstance;
		Achievement a = ScriptableObject.CreateInstance<Achievement>();
		a.code = "WIN_3";
		a.targetEventCount = 3;
		a.rewardItem = (StoreItem)Resources.Load("Products/Coins1000", typeof(StoreItem));
		// The achievement is put straight into the manager's dictionary, so the calls below find
		// it by code.
		m.codeToAchievement[a.code] = a;
		Func<int> coins = () => InventoryManager.instance.GetItemCount(InventoryManager.ComsumableType.Coins);
		int start = coins();
		// With a target of 3, adding 2 returns false and pays nothing. Adding 1 more reaches 3,
		// returns true and pays the 1000 coins. A later increment returns false, and a check at 5
		// pays nothing, so the reward is given once.
		Assert.False(m.IncrementAchievementCount("WIN_3", 2));
		Assert.False(a.IsCompleted());
		Assert.Equal(start, coins());
		Assert.True(m.IncrementAchievementCount("WIN_3", 1));
		Assert.True(a.IsCompleted());
		Assert.Equal(start + 1000, coins());
		Assert.Same(a.rewardItem, m.GetLastUnlockedItem());
		Assert.False(m.IncrementAchievementCount("WIN_3", 1));
		m.CheckAchievement("WIN_3", 5, false);
		Assert.Equal(start + 1000, coins());
		Assert.Equal(1, m.GetCompletedAchievementCount());
		// A count kept elsewhere completes an achievement without becoming its own count.
		m.CheckAchievement("ARENA_WIN_5", 5, true);
		Assert.True(m.AchievementForCode("ARENA_WIN_5").IsCompleted());
		Assert.Equal(0, m.GetProgressCount(m.AchievementForCode("ARENA_WIN_5")));
		Assert.Null(m.GetLastUnlockedItem());
	}

	[Fact]
	public void TheBadgeCountsNewItemsUntilReset()
	{
		// Keychain prefs are cleared first so badges left by earlier tests do not count. Each
		// distinct code added raises the Achievement count by one, giving two.
		KeychainPrefs.DeleteAll();
		BadgeUtility.AddNewAchievement(BadgeUtility.BadgeableItem.Achievement, "ARENA_WIN_1");
		BadgeUtility.AddNewAchievement(BadgeUtility.BadgeableItem.Achievement, "ADVENTURE_WIN_1");
		Assert.Equal(2, BadgeUtility.GetNewItemCount(BadgeUtility.BadgeableItem.Achievement));
		Assert.Equal(0, BadgeUtility.GetNewItemCount(BadgeUtility.BadgeableItem.StoreItems));
		Assert.True(BadgeUtility.IsNewAchievement(BadgeUtility.BadgeableItem.Achievement, "ARENA_WIN_1"));
		Assert.False(BadgeUtility.IsNewAchievement(BadgeUtility.BadgeableItem.Achievement, "ARENA_WIN_5"));
		BadgeUtility.ResetNewAchievementCount(BadgeUtility.BadgeableItem.Achievement);
		Assert.Equal(0, BadgeUtility.GetNewItemCount(BadgeUtility.BadgeableItem.Achievement));
	}
}
