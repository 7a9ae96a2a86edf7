/*
 * Records, per badge category, a comma-joined list of item codes in KeychainPrefs under the key
 * "bdg" plus the enum name. Callers add codes as items become new, query the count or membership
 * to draw badges, and delete the whole key to clear the category.
 */
using System.Collections.Generic;
using P31RestKit;


public static class BadgeUtility
{
	public enum BadgeableItem
	{
		StoreItems,
		Achievement,
		CollectionItem
	}
	
	private static string badgePrefix = "bdg";
	
	/// <summary>
	/// Counts the comma-separated entries stored for the category; a category with no key gives 0.
	/// </summary>
	public static int GetNewItemCount(BadgeableItem badgeable)
	{
		if (KeychainPrefs.HasKey(badgePrefix+badgeable.ToString()))
		{
			string badgeList = KeychainPrefs.GetString(badgePrefix+badgeable.ToString());
			string[] badgeObjectArray = badgeList.Split(new char[]{','});
			return badgeObjectArray.Length;
		}
		else
		{
			return 0;
		}
	}
	
	/// <summary>
	/// Appends without checking for duplicates, so adding the same code twice makes GetNewItemCount
	/// count it twice.
	/// </summary>
	public static void AddNewAchievement(BadgeableItem badgeable, string specificCode)
	{
		List<string> currentList = new List<string>();
		if (KeychainPrefs.HasKey(badgePrefix+badgeable.ToString()))
		{
			string badgeList = KeychainPrefs.GetString(badgePrefix+badgeable.ToString());
			string[] badgeObjectArray = badgeList.Split(new char[]{','});
			currentList = new List<string>(badgeObjectArray);
		}
		
		currentList.Add(specificCode);
	
		KeychainPrefs.SetString(badgePrefix+badgeable.ToString(), string.Join(",", currentList.ToArray()));
	}
	
	public static bool IsNewAchievement(BadgeableItem badgeable, string specificItemCode)
	{
		if (KeychainPrefs.HasKey(badgePrefix+badgeable.ToString()))
		{
			string badgeList = KeychainPrefs.GetString(badgePrefix+badgeable.ToString());
			string[] badgeObjectArray = badgeList.Split(new char[]{','});
			List<string> currentList = new List<string>(badgeObjectArray);
		
			// Match is on whole entries, so "ab" does not match a stored "abc".
			return currentList.Contains(specificItemCode);
		}
		else
		{
			return false;
		}
	}
	
	public static void ResetNewAchievementCount(BadgeableItem badgeable)
	{
		// Removes every code for the category at once; there is no per-item removal.
		KeychainPrefs.DeleteKey(badgePrefix+badgeable.ToString());
		KeychainPrefs.Save(false);
	}
	
}
