/*
 * Island selection screen for adventure mode. It marks each island beaten, newly unlocked, next or
 * locked from the unlocked-island count and total stars, shows star progress toward the next
 * island, and plays a one-time unlock animation with a glow. One glow object is kept in
 * rayParticle and replaced on each spawn, and the blocker covers the screen while the animation
 * runs. Hide stops all coroutines and tweens and clears the blocker. FinishedAdventureMatch
 * records results and logs stats.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NewWorldSelectPanel : NewPanelParent 
{
	public static NewWorldSelectPanel instance;
	
	public UILabel starCounter;
	
	public GameObject unlockParticle;
	public WorldSelectButton[] worldButtons;
	public GameObject blocker;
	
	private List<GameObject> particleList = new List<GameObject>();
	
	private GameObject rayParticle;
	/// <summary>
	/// Makes only the first unlock animation after this object is created wait a full second; later
	/// ones wait half a second.
	/// </summary>
	private bool hasWaited = false;

	void Awake()
	{
		instance = this;
		base.Awake();
	}	
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public int GetTotalStarCount()
	{
		int count = 0;
		for (int world = 0; world < GameConstants.TotalNumberOfSinglePlayerWorlds; world++)
		{
			for (int level = 0; level < GameConstants.TotalNumberOfEnemiesPerWorld; level++)
			{
				
				// Each level contributes at most 6 stars, so a stored value of 8 counts as 6.
				count += Mathf.Min(KeychainPrefs.GetInt(SinglePlayerConstants.SINGLEPLAYER_WORLD+world+SinglePlayerConstants._STARS_APPEND_LEVEL+level),6);
			}
		}
		
		return count;
	}
	
	public void CloseBlocker()
	{
		blocker.SetActive(false);
	}
	
	public void Show()
	{
		BackButtonManager.Instance.OnBackButtonPressed(OnCloseClicked);
		Show(false);
		SetupWorldMarkers();
		
		starCounter.text = NewLevelSelectPanel.instance.GetTotalStarCount().ToString();
		// show battle evvent if available
		EventPanel.ShowEventIfAvailable(DataKeys.EVENT_BATTLE_ID,false,false);		
		
	}
	
	/// <summary>
	/// Declared with new, so this runs only when called through a NewWorldSelectPanel reference,
	/// not through the base type.
	/// </summary>
	public new void Hide()
	{
		EventPanel.HideEvent(DataKeys.EVENT_BATTLE_ID);
		
		// Stops any running unlock animation or glow timer so they cannot act on the panel after
		// it hides.
		StopAllCoroutines();
		blocker.SetActive(false);
		TweenController.Instance.StopAll();
		base.Hide();
				
		if (rayParticle)
		{
			TweenController.Instance.TweenTextureColor(rayParticle.GetComponent<UITexture>(),Color.clear,1f);			
		}
		
	}
	
	private void SetupWorldMarkers()
	{
		int max = NewLevelSelectPanel.instance.GetMaxUnlockedIsland();
		int stars = NewLevelSelectPanel.instance.GetTotalStarCount();
		
		for (int i = 0; i < worldButtons.Length; i++)
		{
			// Islands below the unlocked count that meet their star target are beaten, the island
			// at the count is checked for a new unlock, and the rest are locked; with max 2,
			// islands 0 and 1 can be beaten and island 2 can unlock.
			if (i < max && stars >= SinglePlayerConstants.STARTARGET_NEXTISLAND[i])
			{
				worldButtons[i].SetBeaten();
			}
			else if (i == max && stars >= SinglePlayerConstants.STARTARGET_NEXTISLAND[i])
			{
				CheckForNewIslandUnlock(i);
			}
			else
			{
				worldButtons[i].SetLocked();
			}
			
			
			//determine star count text
			int starIndex = 0;
			// The star counter belongs to the next island, so starIndex is i+1; for island 4 it is
			// 0, and no progress text is displayed.
			if (i != 4)
			{
				starIndex = (i+1);	
			}
			
			// Only the last unlocked island, when stars fall short of the next target, gets a glow
			// and progress text such as 14/20 on the next island's counter.
			if (i == max -1 && stars < SinglePlayerConstants.STARTARGET_NEXTISLAND[starIndex])
			{
				SpawnGlow(i,false);
				if (starIndex != 0)
				{
					worldButtons[starIndex].starCounter.Display(stars+"/"+SinglePlayerConstants.STARTARGET_NEXTISLAND[starIndex],false);
				}
			}
			else
			{
				worldButtons[starIndex].starCounter.Hide();
			}
		}
	}
	
	private void CheckForNewIslandUnlock(int island)
	{
		worldButtons[island].SetLocked();
		// The viewed flag is stored before the animation starts, so the animation plays once per
		// island even if the panel hides midway.
		if (!KeychainPrefs.HasKey(DataKeys.HAS_VIEWED_UNLOCK_WORLD+island))
		{
			Debug.Log("You just unlocked world "+island);
			KeychainPrefs.SetInt(DataKeys.HAS_VIEWED_UNLOCK_WORLD+island,1);
			
			StartCoroutine(IslandUnlockVisuals(island));
		}
		else
		{
			worldButtons[island].SetNext();
			SpawnGlow(island,false);
		}
	}
	
	private void SpawnGlow(int island,bool isUnlock)
	{
		if (rayParticle)
		{
			Destroy(rayParticle.gameObject);	
		}
		
		rayParticle = Instantiate(unlockParticle, worldButtons[island].islandTex.gameObject.transform.position, Quaternion.identity) as GameObject;
		rayParticle.transform.parent = worldButtons[island].transform;
		rayParticle.transform.localScale = (375f*GameConstants.xVector + 375f*GameConstants.yVector);
		rayParticle.transform.localPosition += GameConstants.zVector*10f;
				
		StartCoroutine(KillGlow(isUnlock));
	}
	
	/// <summary>
	/// The glow starts shrinking after 3 seconds for an unlock or 2 otherwise, shrinks over 1.5
	/// seconds and is destroyed 2 seconds after the shrink starts.
	/// </summary>
	private IEnumerator KillGlow(bool isUnlock)
	{
		if (isUnlock)
		{
			yield return new WaitForSeconds(2f);
		}
		else
		{
			yield return new WaitForSeconds(1f);	
		}
		
		yield return new WaitForSeconds(1f);
		TweenController.Instance.TweenTransToScale(rayParticle.gameObject.transform,Vector3.zero, 1.5f, 0f);
		
		yield return new WaitForSeconds(2f);
		
		if (rayParticle)
		{
			Destroy (rayParticle.gameObject);	
		}
		
	}
	
	private IEnumerator IslandUnlockVisuals(int island)
	{
		blocker.SetActive(true);
		
		if (!hasWaited)
		{
			yield return new WaitForSeconds(1f);	
			hasWaited = true;
		}
		else
		{
			yield return new WaitForSeconds(0.5f);	
		}
		
		blocker.SetActive(true);
		WorldSelectButton marker = worldButtons[island];
		
		yield return new WaitForSeconds(1f);
		
		SpawnGlow(island,true);
		SoundManager.GetInstance.PlaySoundFromResources("Sounds/Arcomage/cannon_impact", SoundManager.SoundType.GameSounds);
		
		TweenController.Instance.TweenTextureColor(marker.islandTex,GameConstants.nextColor, 1f);
		TweenController.Instance.TweenTransToScale( rayParticle.transform,(375f*GameConstants.xVector + 375f*GameConstants.yVector), 0.5f, 0f);
		marker.islandScaleTween.Play(true);
		
		yield return new WaitForSeconds(1f);
		
		marker.islandScaleTween.Play(false);
		
		yield return new WaitForSeconds(1f);
		
		marker.isLocked = false;
		
		blocker.SetActive(false);
		
	}
	
	public void FinishedAdventureMatch(bool wonMatch)
	{
		int level = KeychainPrefs.GetInt(DataKeys.CURRENT_SINGLEPLAYER_LEVEL);
		int world = KeychainPrefs.GetInt(DataKeys.CURRENT_SINGLEPLAYER_WORLD);
		int max = KeychainPrefs.GetInt( SinglePlayerConstants.SINGLEPLAYER_WORLD+world+SinglePlayerConstants._MAXLEVEL );			

		if (wonMatch)
		{
			// currentStars is read before the increment below, and ++currentStars updates it too,
			// so the difficulty bucket uses the new count.
			int currentStars = KeychainPrefs.GetInt(SinglePlayerConstants.SINGLEPLAYER_WORLD+world+SinglePlayerConstants._STARS_APPEND_LEVEL+level);
			
			if (NewLevelSelectPanel.instance.IsNewStarWin())
			{
				// Winning a star on the furthest level reached raises the world's max level by
				// one.
				if (level == max)
				{
					max++;
					KeychainPrefs.SetInt(SinglePlayerConstants.SINGLEPLAYER_WORLD+world+SinglePlayerConstants._MAXLEVEL, max);
				}

				KeychainPrefs.SetInt(SinglePlayerConstants.SINGLEPLAYER_WORLD+world+SinglePlayerConstants._STARS_APPEND_LEVEL+level, ++currentStars);
				
				KeychainPrefs.Save();
			}
			else
			{
				Debug.LogError("NewWorldSelectPanel - is NOT new star win");
			}
			
			GameEvents.PlayerWonMatch(world, level);
			
			
			int selectedDifficultyLevelValue = 0;
			// Buckets stars into difficulty: 4 or more gives 2, 2 or 3 gives 1, and fewer gives 0;
			// for example, 3 stars raised to 4 by this win logs difficulty 2.
			if (currentStars >= 4)
			{
				selectedDifficultyLevelValue = 2;
			}
			else if (currentStars >= 2)
			{
				selectedDifficultyLevelValue = 1;
			}
			else if (currentStars < 2)
			{
				selectedDifficultyLevelValue = 0;
			}
			
			KeychainPrefs.SetInt(SinglePlayerConstants.SINGLEPLAYER_WONGAME, selectedDifficultyLevelValue);
			Debug.Log(" current world = "+ world+ " current Level = "+ level + " Maxworld  = "+ NewLevelSelectPanel.instance.GetMaxUnlockedIsland() + " current stars = "+ currentStars);
			Debug.Log("WinAdventureMode_World_"+ world+"_Level_"+ level+ " at Difficulty Level " + selectedDifficultyLevelValue.ToString());
			StatsTracking.logEvent("WinAdventureMode_World_"+ world +"_Level_"+ level , "Difficulty Level", selectedDifficultyLevelValue.ToString());
			
			// log each match
			StatsTracking.logEvent("AdventureGameCompleted", "Result", "Win");
		}
		else
		{
			// On a loss the stars are unchanged, and only the difficulty bucket, using the same
			// rules as a win, is logged.
			int currentStars = KeychainPrefs.GetInt(SinglePlayerConstants.SINGLEPLAYER_WORLD+world+SinglePlayerConstants._STARS_APPEND_LEVEL+level);
			int selectedDifficultyLevelValue = 0;
			if (currentStars >= 4)
			{
				selectedDifficultyLevelValue = 2;
			}
			else if (currentStars >= 2)
			{
				selectedDifficultyLevelValue = 1;
			}
			else if (currentStars < 2)
			{
				selectedDifficultyLevelValue = 0;
			}
			
			StatsTracking.logEvent("LoseAdventureMode_World_"+ world+"_Level_"+ level, "Difficulty Level", selectedDifficultyLevelValue.ToString());
			// log each loss
			StatsTracking.logEvent("AdventureGameCompleted", "Result", "Loss");
		}
	}
	
	public void WorldButtonHit(int world)
	{
		Hide();
		
		NewLevelSelectPanel.instance.ShowWorld(world);
	}
	
	public void ShowLockedExplanation()
	{
		NewGenericDialog.instance.ShowOk("Locked!","Play more Mines & Magic to unlock this island!","Continue",null,false,false,false);
	}
	
	public void OnCloseClicked()
	{
		NewMainMenu.instance.Show (false);
		Hide ();
	}
}
