/*
 * Loads every Achievement asset under Resources/Achievements into a dictionary keyed by code when
 * the object wakes, then tracks their progress in KeychainPrefs and drives the achievements menu
 * buttons. Progress comes in through CheckAchievement or IncrementAchievementCount, which update a
 * stored count and call ReportAchievement with a full fraction once the target is met.
 * ReportAchievement stores the percentage, and on the first crossing to 100 it grants the reward
 * item or asks the store for one, keeping it for GetLastUnlockedItem. Only one instance survives,
 * reached through GetInstance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AchievementsManager : MonoBehaviour
{
	
	public delegate void OnBackClicked();
	public OnBackClicked backClickDelegate;
    
	
	public Renderer regularTitle;
	public Renderer earnedTitle;
	public Renderer regularTitleText;
	public Renderer earnedTitleText;
	public UISprite titleText;
	
	public UILabel gemCount;
	public UIButton moreGemsButton;
	public UIButton gameCenterButton;
	public UIButton gameCircleButton;
	public UIButton leaveButton;

	// Dictionary of achievement code to Achievement
	[HideInInspector]
	public Dictionary<string, Achievement> codeToAchievement = new Dictionary<string, Achievement>();


	public GameObject panelParent;
	public static bool isForeground;
	
	
    private static AchievementsManager myInstance;
	public static AchievementsManager GetInstance
	{
		get { return myInstance; }
	}
	
	
	/// <summary>
	/// Each achievement uses three keys: the bare code holds the completion percentage as a float,
	/// code + .rs the last reported percentage as an int, and code + .c the internal event count.
	/// </summary>
	private static string reportStateSuffix = ".rs";
	private static string countSuffix = ".c";
	
    public static string newAchievementListKey = "achieve.newlist";

    bool calledFromMenu = false;
	
	/// <summary>
	/// Holds the reward from the most recent newly completed achievement until GetLastUnlockedItem
	/// reads and clears it; a second completion before that read overwrites it.
	/// </summary>
	StoreItem lastUnlockedStoreItem;
	
	private void enableGameServicesButtons()
	{
		// The Game Center button is always hidden; the GameCircle button is shown only when the
		// platform string contains Amazon.
		if (gameCenterButton)
		{
			gameCenterButton.gameObject.SetActiveRecursively(false);
		}
		if (gameCircleButton)
		{
			gameCircleButton.gameObject.SetActiveRecursively(false);
			if (GameConstants.app_platform.Contains("Amazon"))
			{
				gameCircleButton.gameObject.SetActiveRecursively(true);
			}
		}
		
	}
	
	void Awake()
    {
        // A second manager destroys its own object and skips loading, so the first instance and
        // its dictionary stay in use.
        if(null!=myInstance)
        {
            DestroyObject(gameObject);
            return;
        }

		myInstance =this;

		enableGameServicesButtons();
		LoadAchievements();
	}
	
	// Use this for initialization
	void Start () 
	{
		if (gemCount)
		{
			gemCount.text = 1.ToString();
			InventoryManager.instance.AddConsumableChangeDelegate(UpdateGems);
		}
	}
	
	public void UpdateGems()
	{
		gemCount.text = 1.ToString();
	}
	
	void LoadAchievements () {
		// Load all achievements into this thing's dictionary so we don't have to do Resources.Load everytime we want them
		UnityEngine.Object[] loadedAchievements = Resources.LoadAll("Achievements", typeof(Achievement));
		
		foreach (UnityEngine.Object loadedAchievement in loadedAchievements) 
		{
			Achievement achievement = (Achievement)loadedAchievement;
			// Dictionary.Add throws if two assets share a code, so codes must be unique.
			codeToAchievement.Add(achievement.code, achievement);
		}
	}
	
	public int GetCompletedAchievementCount()
	{
		int achievementCount = 0;
		foreach (Achievement achievement in codeToAchievement.Values) 
		{
			// Completion here is judged from the stored count, and counts passed as external are
			// never saved under that key, so they do not feed this total.
			int count = KeychainPrefs.GetInt(achievement.code + countSuffix);
			if (count >= achievement.targetEventCount)
			{
				achievementCount++;
			}
		}
		
		return achievementCount;
	}
	
	public void Activate ()
	{
		enableGameServicesButtons();
		
		isForeground = true;
	}
	
	public void Deactivate ()
	{
		// A coroutine runs synchronously up to its first yield, so the object is hidden and unused
		// assets are unloaded before this call returns.
		StartCoroutine("DeactivateWithUnload");
		isForeground = false;
	}
	
	IEnumerator DeactivateWithUnload()
	{
        NGUITools.SetActive(gameObject, false);
		Resources.UnloadUnusedAssets();
		yield return new WaitForSeconds(0.1f);
	}

	private void OnGameCircle()
	{
		GameCircle.showAchievementsOverlay();
	}

	/// <summary>
	/// Gets the achievement associated with code.
	/// </summary>
	/// <returns>
	/// Achievement associated with code.  Null if it doesn't exist
	/// </returns>
	/// <param name='code'>
	/// The type of achievement to get
	/// </param>
	public Achievement AchievementForCode(string code)
	{
		if (codeToAchievement.ContainsKey(code))
		{
			return codeToAchievement[code];
		}
		
		return null;
	}
	
	/// <summary>
	/// Gets the map of achievement codes to achievements.
	/// </summary>
	/// <returns>
	/// The achievement code to achievements dictionary.
	/// </returns>
	public Dictionary<string, Achievement> GetCodeToAchievementsDict()
	{
		return codeToAchievement;
	}

	public void CheckAchievement(Achievement details, int count, bool externalCount)
	{
		int totalCount = count;
		
		// If externalCount is false, then the count value passed in is the addition to the current internal count
		if (externalCount == false)
		{
			int savedValue = 0;
			if (KeychainPrefs.HasKey (details.code + countSuffix))
			{
				savedValue = KeychainPrefs.GetInt (details.code + countSuffix);
			}
			
			savedValue += count;
			// Example: a saved count of 3 plus a count of 2 gives 5; with a target of 5 the check
			// below reports completion and 5 is saved.
			totalCount = savedValue;
		}
		
		// Check internal counter and report if we've achieved this achievement
		if (totalCount >= details.targetEventCount)
		{
			// Reporting happens on every call once the target is met; ReportAchievement grants the
			// reward only on the first crossing to 100.
			ReportAchievement(details, 1f);
		}
		
		// Update internal count to totalCount, but only if it's internal
		if (externalCount == false)
		{
			// External counts are never stored, so the next internal call adds to the last
			// internally saved value.
			KeychainPrefs.SetInt (details.code + countSuffix, totalCount);
		}
	}

	public void CheckAchievement(string achievementCode, int count, bool externalCount)
	{
		if (codeToAchievement.ContainsKey(achievementCode))
		{
			CheckAchievement(AchievementForCode(achievementCode), count, externalCount);
		}
		else
		{
			UtilScript.LogError("Attempting to check achievement on invalid achievement code: " + achievementCode);
		}
	}
	
	/// <summary>
	/// Sets the achievement to 100% completed regardless of progress earned.
	/// </summary>
	/// <param name="achievementCode">
	/// Achievement type to set
	/// </param>
	public bool ReportAchievementComplete(string achievementCode)
	{
		float percentage = 0.0f;
		if (codeToAchievement.ContainsKey(achievementCode))
		{
			if (KeychainPrefs.HasKey(achievementCode))
			{
				percentage = KeychainPrefs.GetFloat(achievementCode);
			}
			
			// Don't report achievements that are already complete
			if (percentage >= 100.0f)
			{
				return false;
			}
			
			Achievement details = AchievementForCode(achievementCode);
			CheckAchievement(details, Mathf.Max(details.targetEventCount - GetProgressCount(details), 0), false);
			return true;
		}
		else
		{
			UtilScript.LogError("Attempting to report achievement complete on invalid achievement code: " + achievementCode);
			
			return false;
		}
	}
	
	public int GetProgressCount(Achievement achievement)
	{
		return KeychainPrefs.GetInt(achievement.code + countSuffix, 0);
	}
	
	public void IncrementAchievementCount(Achievement details, int amountToIncrement)
	{
		CheckAchievement(details, amountToIncrement, false);
	}
	
	public bool IncrementAchievementCount(string code, int amountToIncrement)
	{
		
		string achievementCode = code;
		float percentage = 0.0f;
		// Returns true only when this call moves the stored percentage to 100; it returns false
		// for an unknown code, an achievement already complete, or one still incomplete
		// afterwards.
		if (codeToAchievement.ContainsKey(achievementCode))
		{
			if (KeychainPrefs.HasKey(achievementCode))
			{
				percentage = KeychainPrefs.GetFloat(achievementCode);
			}
			
			// Don't report achievements that are already complete
			if (percentage >= 100.0f)
			{
				return false;
			}
			IncrementAchievementCount(codeToAchievement[achievementCode], amountToIncrement);
			
			if (KeychainPrefs.HasKey(achievementCode))
			{
				percentage = KeychainPrefs.GetFloat(achievementCode);
			}
			
			if (percentage >= 100.0f)
			{
				return true;
			}
		}
		else
		{
			UtilScript.LogError("Attempting to incrememnt achievement count on invalid achievement code: " + achievementCode);
		}
		return false;
	}

	public void UpdateAchievementProgress()
	{
		// Re-reports every achievement from its saved count, one every 0.1 seconds, spreading the
		// work over frames.
		StartCoroutine(UpdateGameCenterAsync());
	}
	
	IEnumerator UpdateGameCenterAsync()
	{
		foreach(Achievement achieve in codeToAchievement.Values)
		{
			ReportAchievement(achieve);
			
			// Probably a good idea to wait between submitting new achievements for no reason
			yield return new WaitForSeconds(0.1f);
		}
	}

	void ReportAchievement(Achievement details)
	{
		int currCount = KeychainPrefs.GetInt (details.code + countSuffix);
		ReportAchievement (details, (float)currCount / details.targetEventCount);
	}
	
	void ReportAchievement(Achievement achievement, float prct)
	{
		// prct is a fraction: 0.5 becomes 50 and 1 becomes 100; anything above 100 is stored as
		// 100.
		int percentCompleted = Mathf.RoundToInt(prct * 100);
		float oldPercentage = 0.0f;
		if (KeychainPrefs.HasKey(achievement.code))
		{
			oldPercentage = KeychainPrefs.GetFloat(achievement.code);
		}
		KeychainPrefs.SetFloat(achievement.code, percentCompleted >= 100 ? 100 : percentCompleted);
		
		// If old percentage is under 100%, but new percentage is 100% or over, we have a newly completed achievement
		if (oldPercentage < 100.0f && percentCompleted >= 100)
		{
			// Because the percentage is saved just above, any later call reads oldPercentage as
			// 100 and grants no second reward.
			string rewardBarText = "Achievement completed:\n" + achievement.achievementName;
			
			// Every now and then some achievements dish out an item!
			if (achievement.rewardItem != null)
			{
				rewardBarText += "\nReceived reward: ";
				rewardBarText += achievement.rewardItem.productName;
				
				UtilScript.Log("Achievement completed: " + achievement.achievementName + ", giving reward: " + achievement.rewardItem.productName);
				
				// Unlock new item
				InventoryManager.instance.AchievementComplete(achievement.rewardItem);
				
				lastUnlockedStoreItem = achievement.rewardItem;

			}
			else
			{
				// Achievements without their own reward item let the store decide whether
				// completion unlocks something; a null result leaves the previous last-unlocked
				// item in place.
				StoreItem unlockedItem = StoreManager.instance.CheckForAchievementRewards(achievement);
				if (unlockedItem)
				{
					lastUnlockedStoreItem = unlockedItem;
				}
				
			}
		}
		
		KeychainPrefs.SetInt(achievement.code + reportStateSuffix, percentCompleted >= 100 ? 100 : percentCompleted);
	}
	
	// Returns null if no item was unlocked
	/// <summary>
	/// Gets the last unlocked item.
	/// </summary>
	/// <returns>
	/// Last unlocked item.  Null if no item was unlocked.
	/// </returns>
	public StoreItem GetLastUnlockedItem()
	{
		// Read-and-clear: a second call with no new unlock in between returns null.
		StoreItem itemWeUnlocked = lastUnlockedStoreItem;
		lastUnlockedStoreItem = null;	// clear this out every time
		
		return itemWeUnlocked;
	}
	
	public void Destroy ()
	{
		// Unity does not call a method named Destroy by itself, so prefs are saved here only when
		// some caller invokes it.
		KeychainPrefs.Save (false);
	}
}
