/*
 * One achievement asset from Resources/Achievements: its code, display name, how many events
 * complete it, the text on the item it unlocks and the store item it rewards, if any.
 * AchievementsManager keeps its progress in KeychainPrefs; the bare code holds the completion
 * percentage, which reaches 100 once the achievement is done.
 */
using UnityEngine;

public class Achievement : ScriptableObject
{
	public string code;
	public string achievementName;
	public int targetEventCount = 1;
	public string unlockButtonText;
	public StoreItem rewardItem;

	public bool IsCompleted()
	{
		return KeychainPrefs.GetFloat(code, 0f) >= 100f;
	}
}
