/*
 * Runs the single-player island screen. One world's island is shown at a time, and each enemy
 * marker on it is set as beaten, next or locked from per-enemy star counts stored in
 * KeychainPrefs. Those star values, stored under keys built from a world prefix, the world index,
 * a stars suffix and the enemy index, drive every other decision: the highest reached level,
 * island and game totals, arrow locks, ship state and which rewards unlock. When the screen opens
 * or the island changes, PresentRewards reads the last world and enemy fought, asks QueueRewards
 * to fill a shared reward list, and plays each reward in a fixed order, waiting for RewardsClosed
 * between popups. Starting a match stores the opponent, difficulty and payout data in
 * KeychainPrefs, spends energy and hands off to the game scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Sets the static instance in Awake and uses isShowing, Show(bool) and Hide from NewPanelParent.
/// </summary>
public class NewLevelSelectPanel : NewPanelParent{

	/// <summary>
	/// Assigned in Awake, so it refers to the most recently awakened panel.
	/// </summary>
	public static NewLevelSelectPanel instance;

	public GuiMenuOK okPanel;

	public WorldMarkers[] worldMarkers;

	public SinglePlayerLevelInspector levelInspector;

	public GameObjectAnchorControl selectContainer;

	public UILabel energyTotal;
	public UILabel energyTimeLeft;

	/// <summary>
	/// A value of -1 means nothing is selected. A level of -1 makes the name, difficulty-data and
	/// energy-cost lookups return fallbacks, and makes StartInspectedLevel take the tutorial path.
	/// </summary>
	[HideInInspector]
	public int currentInspectedWorld = -1, currentInspectedLevel = -1;

	public int gamesCompleted = 0;

	public GameObject leftArrow, rightArrow;
	public UISprite rightArrowSprite;

	public Transform visibleAnchor, leftHiddenAnchor, rightHiddenAnchor;

	public TweenScale bonusLabelTween;

	public GameObject blocker;

	public string levelName = string.Empty;

	public GameObject unlockParticle;
	public CounterObject islandCount;

	public GameObject rewardPanel;
	/// <summary>
	/// Filled by QueueRewards and drained by PresentRewards. An Island entry can be added once per
	/// qualifying island, and List.Remove takes out only one matching entry per call.
	/// </summary>
	private List<PopupRewardType> queudRewardList = new List<PopupRewardType>();
	/// <summary>
	/// While true, PresentRewards skips every reward step except Bundle. It is set back to false
	/// when PresentRewards finishes.
	/// </summary>
	public bool stopRewards = false;

	/// <summary>
	/// Set true by WaitForReward and cleared by RewardsClosed. The coroutine polls it once per
	/// frame.
	/// </summary>
	private bool rewardShowing = false;

	/// <summary>
	/// Written by UpdateArrows. When it is true, RightArrowHit shows the ship explanation instead
	/// of moving to the next island.
	/// </summary>
	private bool arrowDisabled = false;

	/// <summary>
	/// Holds the one current glow instance. SpawnGlow destroys the previous glow before it creates
	/// a new one.
	/// </summary>
	private GameObject rayParticle;

	/// <summary>
	/// Set only by StartInspectedLevelAtDifficulty. It keeps its last value, 0 by default, for
	/// energy cost, StartSinglePlayerGame and IsNewStarWin.
	/// </summary>
	private int chosenDifficulty;

	void Awake()
	{
		// The instance is assigned before base.Awake runs, so it is already set when the parent's
		// Awake code executes.
		instance = this;
		base.Awake();
	}

	// Use this for initialization
	void Start () {
		// Clearing the reward flag here means a flag left over before this component's first Start
		// is never turned into queued rewards.
		KeychainPrefs.DeleteKey(DataKeys.REWARD_EARNED);
		energyTotal.text = GetEnergyTotal().ToString();
	}
	
	void Update()
	{
		// Runs every frame so the energy count and recharge timer keep ticking while the panel is
		// open.
		if(energyTotal != null)
		{
			energyTotal.text = GetEnergyTotal().ToString();
		}
		if(energyTimeLeft.text != null)
		{
			energyTimeLeft.text = SinglePlayerEnergyManager.Instance.GetTimeRemainingString();
		}
	}

	public void Show()
	{
		// Registers the back button before opening. Callers must set currentInspectedWorld first,
		// as ShowWorld does; a value of -1 is turned into 0 by StartProgress inside
		// SetupLevelMarkers.
		BackButtonManager.Instance.OnBackButtonPressed(OnCloseClicked);

		Show(false);
		currentInspectedLevel = -1;

		selectContainer.Show(false);
		levelInspector.Hide(false);

		// Shows the star total across all islands, with each enemy's stars capped at 6.
		islandCount.Display(GetTotalStarCount(), false);

		SetupLevelMarkers();
	}

	public void Hide()
	{
		base.Hide();
		// Fades the glow to clear over 0.1s instead of destroying it. KillGlow handles destroying
		// it later.
		if(rayParticle)
		{
			TweenController.Instance.TweenTextureColor(rayParticle.GetComponent<UITexture>(), Color.clear, 0.1f);
		}
	}

	public void HideAndKillCoroutines()
	{
		// Stops every tween in TweenController so no island, road or glow animation keeps running
		// on the hidden panel.
		TweenController.Instance.StopAll();
		Hide();
	}

	/// <summary>
	/// Writes a stored max level of 5 for every world except index 4, which gets 4. It marks each
	/// world's boss castle, island message and visit as already seen, and gives each enemy 6 stars,
	/// except the last enemy of world 4, which gets 5. GetIslandMaxLevel derives levels from the
	/// star keys, not from the _MAXLEVEL key.
	/// </summary>
	public void DebugUnlockAll()
	{
		for(int i = 0; i < GameConstants.TotalNumberOfSinglePlayerWorlds; i++)
		{
			if(i == 4)
			{
				KeychainPrefs.SetInt(SinglePlayerConstants.SINGLEPLAYER_WORLD + i + SinglePlayerConstants._MAXLEVEL, 4);
			}
			else
			{
				KeychainPrefs.SetInt(SinglePlayerConstants.SINGLEPLAYER_WORLD + i + SinglePlayerConstants._MAXLEVEL, 5);
			}
			KeychainPrefs.SetInt(DataKeys.HAS_VIEWED_BOSS_CASTLE_UNLOCK + i, 1);
			KeychainPrefs.SetInt(DataKeys.ISLAND_UNLOCK_MESSAGE + i, 1);
			KeychainPrefs.SetInt(DataKeys.VISITED_WORLD + i, 1);
			for(int j = 0; j < GameConstants.TotalNumberOfEnemiesPerWorld; j++)
			{
				if(i == 4 && j == GameConstants.TotalNumberOfEnemiesPerWorld - 1)
				{
					Debug.LogError("Only unlock 5 stars on last enemy of last world...");
					KeychainPrefs.SetInt(SinglePlayerConstants.SINGLEPLAYER_WORLD + i + SinglePlayerConstants._STARS_APPEND_LEVEL + j, 5);
				}
				else
				KeychainPrefs.SetInt(SinglePlayerConstants.SINGLEPLAYER_WORLD + i + SinglePlayerConstants._STARS_APPEND_LEVEL + j, 6);
			}
		}
	}


	/// <summary>
	/// Deletes the same per-world and per-enemy keys that DebugUnlockAll writes, so GetInt reads on
	/// them fall back to their defaults.
	/// </summary>
	public void DebugClearSinglePlayer()
	{
		for(int i = 0; i < GameConstants.TotalNumberOfSinglePlayerWorlds; i++)
		{
			KeychainPrefs.DeleteKey(SinglePlayerConstants.SINGLEPLAYER_WORLD + i + SinglePlayerConstants._MAXLEVEL);
			KeychainPrefs.DeleteKey(DataKeys.HAS_VIEWED_BOSS_CASTLE_UNLOCK + i);
			KeychainPrefs.DeleteKey(DataKeys.ISLAND_UNLOCK_MESSAGE + i);
			KeychainPrefs.DeleteKey(DataKeys.VISITED_WORLD + i);
			for(int j = 0; j < GameConstants.TotalNumberOfEnemiesPerWorld; j++)
			{
				KeychainPrefs.DeleteKey(SinglePlayerConstants.SINGLEPLAYER_WORLD + i + SinglePlayerConstants._STARS_APPEND_LEVEL + j);
			}
		}
	}

	/// <summary>
	/// Finds the first world whose stored max level is below 5, fills that world with 6 stars per
	/// enemy and the seen flags, then breaks. Each call therefore advances at most one world.
	/// </summary>
	public void DebugUnlockNextWorld()
	{
		for(int i = 0; i < GameConstants.TotalNumberOfSinglePlayerWorlds; i++)
		{
			if(KeychainPrefs.GetInt(SinglePlayerConstants.SINGLEPLAYER_WORLD + i + SinglePlayerConstants._MAXLEVEL) < 5)
			{
				KeychainPrefs.SetInt(SinglePlayerConstants.SINGLEPLAYER_WORLD + i + SinglePlayerConstants._MAXLEVEL, 5);
				KeychainPrefs.SetInt(DataKeys.HAS_VIEWED_BOSS_CASTLE_UNLOCK + i, 1);
				KeychainPrefs.SetInt(DataKeys.ISLAND_UNLOCK_MESSAGE + i, 1);
				KeychainPrefs.SetInt(DataKeys.VISITED_WORLD + i, 1);
				for(int j = 0; j < GameConstants.TotalNumberOfEnemiesPerWorld; j++)
				{
					KeychainPrefs.SetInt(SinglePlayerConstants.SINGLEPLAYER_WORLD + i + SinglePlayerConstants._STARS_APPEND_LEVEL + j, 6);
				}
				break;
			}
		}
	}

	//called when currentLevel is unset - no selection made
	public void ShowIntoGame()
	{
		// With both indices at -1, StartInspectedLevel takes its tutorial branch.
		currentInspectedWorld = -1;
		currentInspectedLevel = -1;
		StartInspectedLevel();
	}

	//called when world has been selected - currentLevel is unset
	public void ShowWorld(int world)
	{
		currentInspectedWorld = world;
		Show();
	}

	//called from world marker
	public void FocusLevel(int level)
	{
		// Opens the inspector without animation, unlike LevelButtonHit, and makes the back button
		// close the inspector rather than the panel.
		BackButtonManager.Instance.OnPopupBackButtonPressed(CloseInspector);
		SetupLevelInspector(level);

		selectContainer.Hide(false);
		levelInspector.Show(false);
	}

	//only for DEBUG
	private void ResetSinglePlayer()
	{
		// Clears the current match keys and all per-enemy stars, energy-cost and reward keys, then
		// rebuilds the markers. If an enemy was being inspected, the inspector is refreshed too.
		KeychainPrefs.DeleteKey(DataKeys.CURRENT_OPPONENT_NAME);
		KeychainPrefs.DeleteKey(DataKeys.CURRENT_SINGLEPLAYER_WORLD);
		KeychainPrefs.DeleteKey(DataKeys.CURRENT_SINGLEPLAYER_LEVEL);
		for(int i = 0; i < GameConstants.TotalNumberOfSinglePlayerWorlds; i++)
		{
			//World Progress
			KeychainPrefs.DeleteKey(SinglePlayerConstants.SINGLEPLAYER_WORLD + i + SinglePlayerConstants._MAXLEVEL);
			for(int j = 0; j < GameConstants.TotalNumberOfEnemiesPerWorld; j++)
			{
				//enemy progress
				KeychainPrefs.DeleteKey(SinglePlayerConstants.SINGLEPLAYER_WORLD + i + SinglePlayerConstants._STARS_APPEND_LEVEL + j);
				KeychainPrefs.DeleteKey(SinglePlayerConstants.SINGLEPLAYER_WORLD + i + SinglePlayerConstants._ENERGYCOST_APPEND_LEVEL + j);
				KeychainPrefs.DeleteKey(SinglePlayerConstants.SINGLEPLAYER_WORLD + i + SinglePlayerConstants._GOTTENREWARD_APPEND_LEVEL + j);
			}
		}
		SetupLevelMarkers();
		if(currentInspectedLevel != -1)
		{
			SetupLevelInspector(currentInspectedLevel);
		}
	}

	/// <summary>
	/// Defaults the world to 0. If world 0 has no max-level key, it seeds a 0 max level and 0 stars
	/// for every world marker, so later reads find keys that exist. Seeding loops over
	/// worldMarkers.Length rather than the constant world count.
	/// </summary>
	private void StartProgress()
	{
		//start progress
		if(currentInspectedWorld < 0)
		{
			currentInspectedWorld = 0;
		}
		if(!KeychainPrefs.HasKey(SinglePlayerConstants.SINGLEPLAYER_WORLD + "0" + SinglePlayerConstants._MAXLEVEL))
		{
			for(int i = 0; i < worldMarkers.Length; i++)
			{
				//World Progress
				KeychainPrefs.SetInt(SinglePlayerConstants.SINGLEPLAYER_WORLD + i + SinglePlayerConstants._MAXLEVEL, 0);
				for(int j = 0; j < GameConstants.TotalNumberOfEnemiesPerWorld; j++)
				{
					//enemy progress
					KeychainPrefs.SetInt(SinglePlayerConstants.SINGLEPLAYER_WORLD + i + SinglePlayerConstants._STARS_APPEND_LEVEL + j, 0);
				}
			}
		}
	}

	/// <summary>
	/// Performs the full refresh: progress seeding, showing only the current island, marker states,
	/// ship state, snapping the island into place, updating the arrows, first-visit setup and then
	/// the reward sequence.
	/// </summary>
	private void SetupLevelMarkers()
	{
		StartProgress();
		int maxLevel = GetIslandMaxLevel(currentInspectedWorld);
		for(int i = 0; i < worldMarkers.Length; i++)
		{
			// Only the inspected island stays active; every other island object is turned off.
			worldMarkers[i].gameObject.SetActive(i == currentInspectedWorld);
		}

		for(int i = 0; i < worldMarkers[currentInspectedWorld].levelMarkers.Length; i++)
		{
			// 0 1 2 3
			// 1 2 3 4 5
			if(i == maxLevel)
			{
				worldMarkers[currentInspectedWorld].levelMarkers[i].SetNext();
			}
			else if(i < maxLevel)
			{
				worldMarkers[currentInspectedWorld].levelMarkers[i].SetBeaten(GetEnemyStarCount(currentInspectedWorld, i));
			}
			else
			{
				worldMarkers[currentInspectedWorld].levelMarkers[i].SetLocked();
			}
		}

		// For worlds 0 to 3, the ship gets two flags: whether every enemy has at least one star,
		// and whether the total reaches the next island's star target at index world+1.
		if(currentInspectedWorld < 4)
		{
			//only show full if you're ready to move on to the next level AND have enough stars
			worldMarkers[currentInspectedWorld].SetupShip(maxLevel >= GameConstants.TotalNumberOfEnemiesPerWorld,
			                                              GetTotalStarCount() >= SinglePlayerConstants.STARTARGET_NEXTISLAND[currentInspectedWorld + 1]);
		}

		// World 4 is treated as the last island. Its second flag compares the total against 30
		// stars per world across all worlds.
		if(currentInspectedWorld == 4)
		{
			//if its the last world, just show full if you're done with the level
			worldMarkers[currentInspectedWorld].SetupShip(maxLevel >= GameConstants.TotalNumberOfEnemiesPerWorld,
			                                              GetTotalStarCount() >= GameConstants.TotalNumberOfSinglePlayerWorlds * 30);
		}

		// Snaps the island to the visible anchor with no animation and leaves it active.
		TweenIsland(currentInspectedWorld, IslandPosition.Visible, false, false);
		UpdateArrows();

		// Must run before the reward coroutine reads the last-fought keys. On a first visit it
		// points them at this world with enemy -1, so PresentRewards unlocks marker -1+1 = 0.
		SetNewView();

		StartCoroutine(PresentRewards(KeychainPrefs.GetInt(DataKeys.LAST_WORLD_FOUGHT), KeychainPrefs.GetInt(DataKeys.LAST_ENEMY_FOUGHT)));
	}

	/// <summary>
	/// Refreshes markers and ship state like SetupLevelMarkers, but without seeding or positioning,
	/// because the arrow handlers already slid the island in. HideArrows then waits for the slide
	/// before running rewards.
	/// </summary>
	public void SetMarkers()
	{
		int maxLevel = GetIslandMaxLevel(currentInspectedWorld);
		bool doStarCountUp = false;
		for(int i = 0; i < worldMarkers[currentInspectedWorld].levelMarkers.Length; i++)
		{
			// 0 1 2 3
			// 1 2 3 4 5
			if(i == maxLevel)
			{

				worldMarkers[currentInspectedWorld].levelMarkers[i].SetNext();
			}
			else if(i < maxLevel)
			{
				worldMarkers[currentInspectedWorld].levelMarkers[i].SetBeaten(GetEnemyStarCount(currentInspectedWorld, i));
			}
			else
			{
				worldMarkers[currentInspectedWorld].levelMarkers[i].SetLocked();
			}
		}

		if(currentInspectedWorld < 4)
		{
			//only show full if you're ready to move on to the next level AND have enough stars
			worldMarkers[currentInspectedWorld].SetupShip(maxLevel >= GameConstants.TotalNumberOfEnemiesPerWorld,
			                                              GetTotalStarCount() >= SinglePlayerConstants.STARTARGET_NEXTISLAND[currentInspectedWorld + 1]);
		}

		if(currentInspectedWorld == 4)
		{
			//if its the last world, just show full if you're done with the level
			worldMarkers[currentInspectedWorld].SetupShip(maxLevel >= GameConstants.TotalNumberOfEnemiesPerWorld,
			                                              GetTotalStarCount() >= GameConstants.TotalNumberOfSinglePlayerWorlds * 30);
		}

		SetNewView();
		// HideArrows waits one second, matching the island slide duration, and then starts
		// PresentRewards.
		StartCoroutine(HideArrows());
	}

	/// <summary>
	/// Plays queued rewards in this order: enemy unlock or idle glow, ship, avatar, castle, boss
	/// castle, bundle, silver card, gold card, island messages and random card. Each popup step
	/// waits in WaitForReward until RewardsClosed is called.
	/// </summary>
	private IEnumerator PresentRewards(int world, int level)
	{
		// After a tutorial match, LAST_WORLD_FOUGHT is -1, so the world is clamped to 0. The level
		// is left as it is.
		if(world < 0)
		{
			world = 0;
		}
		QueueRewards(world, level);
		StartCoroutine(BlockerTimeOut());
		yield return new WaitForSeconds(.4f);
		// The next marker is set locked first so the unlock animation starts from the locked look.
		// Example: the first star on enemy 1 animates marker 2. On a first visit, the level is -1,
		// so marker 0 is animated.
		if(queudRewardList.Contains(PopupRewardType.Enemy) && !stopRewards)
		{
			int nextLevel = (level + 1);

			worldMarkers[world].levelMarkers[nextLevel].SetLocked();

			yield return StartCoroutine(EnemyUnlockVisuals(world, nextLevel));
			queudRewardList.Remove(PopupRewardType.Enemy);
			yield return new WaitForSeconds(0.5f);
		}
		else
		{
			//spawn decoration glow
			int max = GetIslandMaxLevel(currentInspectedWorld);
			if(max < 5)
			{
				SpawnGlow(currentInspectedWorld, max, false);
			}
			yield return new WaitForSeconds(.5f);
		}

		// Runs the island's own ship animation coroutine to completion before moving on.
		if(queudRewardList.Contains(PopupRewardType.Ship) && !stopRewards)
		{
			yield return StartCoroutine(worldMarkers[world].ShipUnlock());
			yield return new WaitForSeconds(0.5f);
			queudRewardList.Remove(PopupRewardType.Ship);
		}


		if(queudRewardList.Contains(PopupRewardType.Avatar) && !stopRewards)
		{
			NewGenericDialog.instance.ShowAvatarUnlockMessage(world, level, GetOpponentName(world, level));
			SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_LevelUp, SoundManager.SoundType.VO);
			yield return StartCoroutine(WaitForReward(PopupRewardType.Avatar));
		}


		if(queudRewardList.Contains(PopupRewardType.Castle) && !stopRewards)
		{
			NewGenericDialog.instance.ShowCastleAvatarUnlockMessage(world, GetIslandName(world), false);
			SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_LevelUp, SoundManager.SoundType.VO);
			yield return StartCoroutine(WaitForReward(PopupRewardType.Castle));
		}

		if(queudRewardList.Contains(PopupRewardType.BossCastle) && !stopRewards)
		{
			NewGenericDialog.instance.ShowCastleAvatarUnlockMessage(world, GetIslandName(world), true);
			SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_LevelUp, SoundManager.SoundType.VO);
			yield return StartCoroutine(WaitForReward(PopupRewardType.BossCastle));
		}

		// Has no popup and ignores stopRewards. It only starts the bundle date and removes the
		// entry.
		if(queudRewardList.Contains(PopupRewardType.Bundle))
		{
			BundleTracker.instance.StartBundleDate();
			queudRewardList.Remove(PopupRewardType.Bundle);
		}

		if(queudRewardList.Contains(PopupRewardType.SilverCard) && !stopRewards)
		{
			AwardRandomCardOfRarity(CardRarity.Uncommon);
			SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_LevelUp, SoundManager.SoundType.VO);
			yield return StartCoroutine(WaitForReward(PopupRewardType.SilverCard));
		}

		if(queudRewardList.Contains(PopupRewardType.GoldCard) && !stopRewards)
		{
			AwardRandomCardOfRarity(CardRarity.Rare);
			SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_LevelUp, SoundManager.SoundType.VO);
			yield return StartCoroutine(WaitForReward(PopupRewardType.GoldCard));
		}

		//show every unlocked island whose message hasn't been shown yet
		if(queudRewardList.Contains(PopupRewardType.Island) && !stopRewards)
		{
			// Covers islands 0 to 3. A value of 0 under the message key marks an island whose
			// message QueueRewards queued but has not yet shown. It is set to 1 after the popup
			// closes, so each island message appears once.
			for(int i = 0; i < 4; i++)
			{
				if(KeychainPrefs.HasKey(DataKeys.ISLAND_UNLOCK_MESSAGE + i) && KeychainPrefs.GetInt(DataKeys.ISLAND_UNLOCK_MESSAGE + i) == 0)
				{
					worldMarkers[i].starCounter.Hide();
					NewGenericDialog.instance.ShowUnlockMessage(i);
					SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_LevelUp, SoundManager.SoundType.VO);
					yield return StartCoroutine(WaitForReward(PopupRewardType.Island));
					KeychainPrefs.SetInt(DataKeys.ISLAND_UNLOCK_MESSAGE + i, 1);
				}
			}
		}

		// The blocker is lowered here so the screen is usable even when the random-card step shows
		// nothing.
		blocker.SetActive(false);


		if(queudRewardList.Contains(PopupRewardType.RandomCard) && !stopRewards)
		{
			// A failed drop removes the entry with no popup. A drop raises the blocker again, for
			// at most 15 seconds, while its popup is open.
			bool rewarded = AwardRandomCard();
			if(rewarded)
			{
				StartCoroutine(BlockerTimeOut());
				SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_LevelUp, SoundManager.SoundType.VO);
				yield return StartCoroutine(WaitForReward(PopupRewardType.RandomCard));
			}
			else
			{
				queudRewardList.Remove(PopupRewardType.RandomCard);
			}
		}

		//no more rewards
		blocker.SetActive(false);
		stopRewards = false;
	}

	/// <summary>
	/// Blocks input for a fixed 15 seconds. PresentRewards may lower the blocker earlier, but this
	/// coroutine still sets it inactive when its own time ends.
	/// </summary>
	private IEnumerator BlockerTimeOut()
	{
		blocker.SetActive(true);
		yield return new WaitForSeconds(15);
		blocker.SetActive(false);
	}

	/// <summary>
	/// Decides rewards from the star count of the enemy last fought. A first visit to a world
	/// queues only the Enemy unlock, marks the world as visited and returns early, leaving any
	/// REWARD_EARNED flag in place.
	/// </summary>
	private void QueueRewards(int world, int level)
	{
		if(!KeychainPrefs.HasKey(DataKeys.VISITED_WORLD + world))
		{
			Debug.LogError("Visiting world " + world + " for the first time");
			queudRewardList.Add(PopupRewardType.Enemy);
			KeychainPrefs.SetInt(DataKeys.VISITED_WORLD + world, 1);
			return;
		}
		// The REWARD_EARNED key signals that a match result should be turned into rewards. Without
		// it, only the challenge reward check runs.
		if(KeychainPrefs.HasKey(DataKeys.REWARD_EARNED))
		{
			int totalStars = GetTotalStarCount();
			int islandStars = GetIslandStarCount(world);
			int enemyStarCount = GetEnemyStarCount(world, level);

			//award reward(s)
			//rewards:
			// 10 stars in total unlocks Bundle
			if(!KeychainPrefs.HasKey("CW_Bundle_Date") && totalStars >= 10)
			{
				Debug.LogError("Reward Added to Queue: Bundle");
				queudRewardList.Add(PopupRewardType.Bundle);
			}

			// 1 star on any enemyunlocks next enemy
			if (enemyStarCount == 1 && level != 4)
			{
				Debug.LogError("Reward Added to Queue: Enemy Unlock");
				queudRewardList.Add(PopupRewardType.Enemy);
			}

			// 1 star on enemy 5 of any world opens another world (show the new world)
			if(enemyStarCount == 1 && level == 4 && world != 4)
			{
				Debug.LogError("Reward Added to Queue: Ship Unlock");
				queudRewardList.Add(PopupRewardType.Ship);
			}

			// 1 star on enemy 5 of any island unlocks its castle
			if(enemyStarCount == 1 && level == 4)
			{
				Debug.LogError("Reward Added to Queue: Castle Unlock");
				KeychainPrefs.SetInt(DataKeys.NEW_CASTLE_WAITING, 1);
				queudRewardList.Add(PopupRewardType.Castle);
			}
			//world star counter hits 30 corresponding boss castle is unlocked
			if(islandStars == 30 && !KeychainPrefs.HasKey(DataKeys.HAS_VIEWED_BOSS_CASTLE_UNLOCK + world))
			{
				Debug.LogError("Reward Added to Queue: Boss Castle Unlock");
				KeychainPrefs.SetInt(DataKeys.NEW_CASTLE_WAITING, 1);
				queudRewardList.Add(PopupRewardType.BossCastle);
				KeychainPrefs.SetInt(DataKeys.HAS_VIEWED_BOSS_CASTLE_UNLOCK + world, 1);
			}



			//4 stars on any enemy unlocks new avatar
			if(enemyStarCount == 4)
			{
				Debug.LogError("Reward Added to Queue: Avatar Unlock");
				KeychainPrefs.SetInt(DataKeys.NEW_AVATAR_WAITING, 1);
				queudRewardList.Add(PopupRewardType.Avatar);
			}

			//total stars hits required stars to unlock island
			for(int i = 0; i < 4; i++)
			{
				int maxLevel = GetIslandMaxLevel(i);
				if(totalStars >= SinglePlayerConstants.STARTARGET_NEXTISLAND[i + 1] && maxLevel >= 5 && !KeychainPrefs.HasKey(DataKeys.ISLAND_UNLOCK_MESSAGE + i))
				{
					Debug.LogError("Reward Added to Queue: Island Unlock");
					queudRewardList.Add(PopupRewardType.Island);
					KeychainPrefs.SetInt(DataKeys.ISLAND_UNLOCK_MESSAGE + i, 0);
				}
			}
			
			//silver star
			if(enemyStarCount == 2)
			{
				Debug.LogError("Reward Added to Queue: Silver Card");
				queudRewardList.Add(PopupRewardType.SilverCard);
			}
			
			//gold star
			if(enemyStarCount == 6)
			{
				Debug.LogError("Reward Added to Queue: Gold Card");
				queudRewardList.Add(PopupRewardType.GoldCard);
			}
			//If other stars found, chance at a random card
			if(enemyStarCount > 6)
			{
				Debug.LogError("Reward Added to Queue: Chance at Random Card");
				queudRewardList.Add(PopupRewardType.RandomCard);
			}

			// Removing the flag stops the same result from being rewarded the next time the screen
			// opens.
			KeychainPrefs.DeleteKey(DataKeys.REWARD_EARNED);
		}
		else
		{
			//stats track for aquiring challenge reward
			if(SocialManager.instance.DoesReceiveChallengeReward(false))
			{
				SocialManager.instance.ClaimChallengeReward(null);
			}
		}
	}

	/// <summary>
	/// On the first visit to the current world, it stores this world with enemy -1 as last fought
	/// and locks marker 0. PresentRewards then animates that marker as the first unlock.
	/// </summary>
	private void SetNewView()
	{
		if(!KeychainPrefs.HasKey(DataKeys.VISITED_WORLD + currentInspectedWorld))
		{
			KeychainPrefs.SetInt(DataKeys.LAST_WORLD_FOUGHT, currentInspectedWorld);
			KeychainPrefs.SetInt(DataKeys.LAST_ENEMY_FOUGHT, -1);
			worldMarkers[currentInspectedWorld].levelMarkers[0].SetLocked();
		}
	}

	/// <summary>
	/// Polls the flag every frame until RewardsClosed clears it. It then removes one entry of this
	/// type and adds a 0.5s gap before the next reward.
	/// </summary>
	private IEnumerator WaitForReward(PopupRewardType type)
	{
		rewardShowing = true;
		while(rewardShowing)
		{
			yield return new WaitForEndOfFrame();
		}
		queudRewardList.Remove(type);
		yield return new WaitForSeconds(.5f);
	}

	/// <summary>
	/// Clearing the flag lets the running WaitForReward loop exit on its next frame check.
	/// </summary>
	public void RewardsClosed()
	{
		rewardShowing = false;
	}

	/// <summary>
	/// Re-registers the back button, records the level, and fills the inspector with the marker,
	/// opponent sprite and star count.
	/// </summary>
	private void SetupLevelInspector(int lvl)
	{
		BackButtonManager.Instance.OnPopupBackButtonPressed(CloseInspector);
		currentInspectedLevel = lvl;
		int starCount = GetEnemyStarCount(currentInspectedWorld, currentInspectedLevel);
		SingleplayerLevelMarker marker = worldMarkers[currentInspectedWorld].levelMarkers[lvl];
		levelInspector.SetDisplay(marker, starCount);
		levelInspector.SetCurrentOpponentSprite(currentInspectedWorld, currentInspectedLevel);
		levelInspector.SetStarCount(currentInspectedWorld, currentInspectedLevel, starCount);
		CheckBonusLabel(starCount);
	}

	/// <summary>
	/// Exactly 5 stars restarts and shows the bonus label. This matches the XP doubling at 5 stars
	/// in StartSinglePlayerGame.
	/// </summary>
	private void CheckBonusLabel(int starCount)
	{
		if(starCount == 5)
		{
			bonusLabelTween.Reset();
			bonusLabelTween.gameObject.SetActive(true);
			bonusLabelTween.Play(true);
		}
		else
		{
			bonusLabelTween.gameObject.SetActive(false);
		}
	}

	//Level Button callback
	private void LevelButtonHit(int btn)
	{
		Debug.Log("Level Button Hit - Level " + btn);
		if(currentInspectedLevel != btn)
		{
			if(currentInspectedLevel == -1)
			{
				selectContainer.Hide(true);
				levelInspector.Show(true);
				SetupLevelInspector(btn);
			}
			else
			{
				StartCoroutine(SwitchInspectedLevel(btn));
			}
		}
	}

	/// <summary>
	/// Hides the inspector, waits its animation time, changes the content while it is hidden, then
	/// shows it again, so the new data never appears mid-animation.
	/// </summary>
	private IEnumerator SwitchInspectedLevel(int lvl)
	{
		selectContainer.ShowNoScale(true);
		levelInspector.Hide(true);
		yield return new WaitForSeconds(levelInspector.GetAnimDuration());
		SetupLevelInspector(lvl);
		selectContainer.HideNoScale(true);
		levelInspector.Show(true);
	}

	/// <summary>
	/// Releases the popup back handler and clears the selection so the next level tap opens the
	/// inspector from scratch.
	/// </summary>
	private void CloseInspector()
	{
		BackButtonManager.Instance.ManualPopupClose();

		currentInspectedLevel = -1;
		selectContainer.Show(true);
		levelInspector.Hide(true);
	}


	//called from the button on the LevelInspector panel
	public void StartInspectedLevel()
	{
		// A real level uses the energy check and chosenDifficulty as set earlier, since this
		// method does not set it. Without a selection it starts the tutorial match against the
		// goblin.
		if(currentInspectedLevel != -1 && currentInspectedWorld != -1)
		{
			if(HasEnergyForLevel())
			{
				//reset time to full, recharge at max value
				if(EnergyIsFull())
				{
					SinglePlayerEnergyManager.Instance.SetLastFillTimeToNow();
				}

				KeychainPrefs.SetInt(DataKeys.CURRENT_SINGLEPLAYER_WORLD, currentInspectedWorld);
				KeychainPrefs.SetInt(DataKeys.CURRENT_SINGLEPLAYER_LEVEL, currentInspectedLevel);
				// Avatar keys are stored flat with five per world. Example: world 2, level 3 reads
				// index 2*5+3 = 13.
				KeychainPrefs.SetString(DataKeys.CURRENT_OPPONENT_AVATAR, SinglePlayerConstants.SINGLEPLAYER_AVATAR_KEYS[currentInspectedWorld * 5 + currentInspectedLevel]);
				SetupOpponentCastle(currentInspectedWorld, currentInspectedLevel);

				StartCoroutine(StartSinglePlayerGame());
			}
			else
			{
				NewGenericDialog.instance.ShowEnergyMessage("Need More Energy", "You need " + GetEnergyRequiredForInspectedLevel() + " Energy to face " + GetCurrentlyInspectedName() + ", you have " + GetEnergyTotal(), "Refill energy for " + GameConstants.energyRefillCost + "         ?", NewGenericDialog.ENERGY_MESSAGE.Next);
			}
		}
		else
		{

			Debug.Log("Start Tutorial Match");
			KeychainPrefs.SetInt(DataKeys.CURRENT_SINGLEPLAYER_WORLD, currentInspectedWorld);
			KeychainPrefs.SetInt(DataKeys.CURRENT_SINGLEPLAYER_LEVEL, currentInspectedLevel);
			KeychainPrefs.SetString(DataKeys.CURRENT_OPPONENT_AVATAR, "Main_Goblin");
			SetupOpponentCastle(currentInspectedWorld, currentInspectedLevel);
			StartCoroutine(StartPracticeGame());
		}
	}

	public void StartInspectedLevelAtDifficulty(int difficulty)
	{
		if(currentInspectedLevel != -1 && currentInspectedWorld != -1)
		{
			chosenDifficulty = difficulty;

			//don't allow progression if you haven't beaten it on lower difficulty
			int starCount = GetInspectedEnemyStarCount();
			// Difficulty d needs at least 2*d stars. Example: difficulty 2 needs 4 stars, so 3
			// stars shows the locked dialog. chosenDifficulty is already stored even when the
			// request is refused.
			if(starCount < difficulty*2)
			{
				NewGenericDialog.instance.ShowOk("Difficulty Locked", "Defeat " + GetCurrentlyInspectedName() + " on a lower difficulty to unlock this difficulty", "Ok", null, false, false, false);
				return;
			}

			if(HasEnergyForLevel())
			{
				//reset time to full, recharge at max value
				if(EnergyIsFull())
				{
					SinglePlayerEnergyManager.Instance.SetLastFillTimeToNow();
				}

				KeychainPrefs.SetInt(DataKeys.CURRENT_SINGLEPLAYER_WORLD, currentInspectedWorld);
				KeychainPrefs.SetInt(DataKeys.CURRENT_SINGLEPLAYER_LEVEL, currentInspectedLevel);
				KeychainPrefs.SetInt(DataKeys.CURRENT_OPPONENT_DIFFICULTY, difficulty);
				KeychainPrefs.SetString(DataKeys.CURRENT_OPPONENT_AVATAR, SinglePlayerConstants.SINGLEPLAYER_AVATAR_KEYS[currentInspectedWorld * 5 + currentInspectedLevel]);
				SetupOpponentCastle(currentInspectedWorld, currentInspectedLevel);

				StartCoroutine(StartSinglePlayerGame());
			}
			else
			{
				NewGenericDialog.instance.ShowEnergyMessage("Need More Energy", "You need " + GetEnergyRequiredForInspectedLevel() + " Energy to face " + GetCurrentlyInspectedName() + ", you have " + GetEnergyTotal(), "Refill energy for " + GameConstants.energyRefillCost + "         ?", NewGenericDialog.ENERGY_MESSAGE.Next);
			}
		}
	}

	/// <summary>
	/// The tutorial (-1, -1) uses the basic castle atlas. Other levels use the island's key, with
	/// "Boss" appended for the last enemy at index 4.
	/// </summary>
	private void SetupOpponentCastle(int world, int level)
	{
		string cAtlas = string.Empty;
		if(world == -1 && level == -1)
		{
			cAtlas = "Basic";
		}
		else
		{
			cAtlas = SinglePlayerConstants.SINGLEPLAYER_ISLAND_KEYS[world];
			if(level == 4)
			{
				cAtlas += "Boss";
			}
		}
		KeychainPrefs.SetString(DataKeys.CURRENT_OPPONENT_CASTLEATLAS, cAtlas);
	}

	/// <summary>
	/// Compares the last fought enemy's stars with the chosen difficulty: difficulty 0 counts as a
	/// new star below 2 stars, difficulty 1 below 4, and anything else always counts. Example:
	/// difficulty 1 with 3 stars returns true.
	/// </summary>
	public bool IsNewStarWin()
	{
		int starCount = GetEnemyStarCount(KeychainPrefs.GetInt(DataKeys.LAST_WORLD_FOUGHT, 0), KeychainPrefs.GetInt(DataKeys.LAST_ENEMY_FOUGHT, 0));
		if(chosenDifficulty == 0)
		{
			return starCount < 2;
		}
		if(chosenDifficulty == 1)
		{
			return starCount < 4;
		}
		return true;
	}

	/// <summary>
	/// Stores the opponent and last-fought keys that PresentRewards reads when the panel returns,
	/// plays the versus sequence, spends energy, starts the game and then sets both sides' starting
	/// values.
	/// </summary>
	private IEnumerator StartSinglePlayerGame()
	{
		int opponentLevel = chosenDifficulty;
		OpponentDifficultyLevel difficultyData = GetInspectedOpponentDifficultyData(opponentLevel);

		int starCount = GetEnemyStarCount(currentInspectedWorld, currentInspectedLevel);

		AIHandler.instance.aiName = GetCurrentlyInspectedName();
		AIHandler.instance.AI_DECK = difficultyData.opponentDeck;
		KeychainPrefs.SetString(DataKeys.CURRENT_OPPONENT_NAME, AIHandler.instance.aiName);
		KeychainPrefs.SetInt(DataKeys.CURRENT_OPPONENT_STARS, starCount);
		KeychainPrefs.SetInt(DataKeys.LAST_ENEMY_FOUGHT, currentInspectedLevel);
		KeychainPrefs.SetInt(DataKeys.LAST_WORLD_FOUGHT, currentInspectedWorld);

		if(isShowing)
		{
			HideAndKillCoroutines();
		}
		yield return StartCoroutine(VSScreenPanel.Instance.PreGameSequence(isShowing));
		NewLoadPanel.instance.Show();

		// Energy is spent only after the versus sequence. The cost comes from chosenDifficulty, so
		// it matches the amount checked in HasEnergyForLevel.
		SinglePlayerEnergyManager.Instance.ConsumeEnergy(GetEnergyRequiredForInspectedLevel());


		yield return new WaitForSeconds(.6f);
		
		SoundManager.GetInstance.UnmuteGameSound();
		CardGameManager.instance.Show(false);
		CastleSceneController.instance.UpdateGameScene(currentInspectedWorld);
		GameMain.instance.StartAdventureGame(false);

		// The AI is made easier for difficulties below 4 on worlds 0 and 1.
		bool shouldDumbDown = opponentLevel < 4 && currentInspectedWorld < 2;

		AIHandler.instance.SetAiOpponentValues(difficultyData.startingCastle, difficultyData.startingWall, difficultyData.startingGems, difficultyData.startingMagic, shouldDumbDown);
		AIHandler.instance.SetPlayerValues(GameConstants.arenaStartingCastle, GameConstants.arenaStartingWall, GameConstants.arenaStartingGems, GameConstants.arenaStartingMagic);

		
		yield return new WaitForSeconds(.1f);
		NewLoadPanel.instance.Hide();

		int payout = difficultyData.rewardCoins;
		int xpPayout = difficultyData.rewardExp;
		//award bonus exp for gettign 5 stars on an enemy
		if(starCount == 5)
		{
			xpPayout *= 2;
		}
		KeychainPrefs.SetInt("CASTLEWARS_CoinPayout", payout);
		KeychainPrefs.SetInt("CASTLEWARS_XPPayout", xpPayout);
		// Uses a zero-based world and a one-based level. Example: world 1, level 2 gives "Level
		// 1-3".
		levelName = "Level " + currentInspectedWorld + "-" + (currentInspectedLevel+1);

		StatsTracking.logEvent("StartAdventureMode_World_" + (currentInspectedWorld+1) + "_Level_" + currentInspectedLevel, "Difficulty Level", opponentLevel.ToString());
		StatsTracking.logEvent("AdventureGameStarted");
		StatsTracking.logEvent("energyConsumed", "Amount", GetEnergyRequiredForInspectedLevel().ToString());
		
		GameEvents.LevelStarted(currentInspectedWorld, currentInspectedLevel);
		GameEvents.GameTypeStarted(GameType.Adventure);
		if(KeychainPrefs.HasKey(DataKeys.DAILYREWARD_GAMEWASARENAGAME_KEY))
		{
			KeychainPrefs.DeleteKey(DataKeys.DAILYREWARD_GAMEWASARENAGAME_KEY);
		}

	}

	/// <summary>
	/// Sets up a fixed goblin match. Storing -1 as the last-fought world and enemy makes
	/// PresentRewards clamp the world to 0 afterwards. The stored payouts are 5 coins and 10 XP.
	/// </summary>
	private IEnumerator StartPracticeGame()
	{
		OpponentDifficultyLevel difficultyData = new OpponentDifficultyLevel();
		
		AIHandler.instance.aiName = "Goblin";
		AIHandler.instance.AI_DECK =  "goblin1";
		KeychainPrefs.SetString(DataKeys.CURRENT_OPPONENT_NAME, AIHandler.instance.aiName);
		KeychainPrefs.SetInt(DataKeys.LAST_ENEMY_FOUGHT, -1);
		KeychainPrefs.SetInt(DataKeys.LAST_WORLD_FOUGHT, -1);
		
		if(isShowing)
		{
			HideAndKillCoroutines();
		}
		yield return StartCoroutine(VSScreenPanel.Instance.PreGameSequence(isShowing));
		NewLoadPanel.instance.Show();
		
		yield return new WaitForSeconds(.6f);
		
		SoundManager.GetInstance.UnmuteGameSound();
		CardGameManager.instance.Show(false);
		CastleSceneController.instance.UpdateGameScene(0);
		GameMain.instance.StartAdventureGame(true);
		
		AIHandler.instance.SetAiOpponentValues(10, 5, 3, 2, true);
		AIHandler.instance.SetPlayerValues(GameConstants.arenaStartingCastle, GameConstants.arenaStartingWall, GameConstants.arenaStartingGems, GameConstants.arenaStartingMagic);
		
		yield return new WaitForSeconds(.1f);
		NewLoadPanel.instance.Hide();
		
		levelName = "Tutorial";

		int payout = 10;
		int xpPayout = 10;

		KeychainPrefs.SetInt("CASTLEWARS_CoinPayout", 5);
		KeychainPrefs.SetInt("CASTLEWARS_XPPayout", 10);
	}

	/// <summary>
	/// Maps stars to a difficulty: 4 or more gives 2, 2 or 3 gives 1, and fewer gives 0. With no
	/// selected level it returns 0.
	/// </summary>
	private int GetInspectedOpponentDifficultyLevel()
	{
		int opponentLevel = 0;
		if(currentInspectedLevel != -1)
		{
			int starCount = KeychainPrefs.GetInt(SinglePlayerConstants.SINGLEPLAYER_WORLD + currentInspectedWorld + SinglePlayerConstants._STARS_APPEND_LEVEL + currentInspectedLevel);
			if(starCount >= 4)
			{
				opponentLevel = 2;
			}
			else if(starCount >= 2)
			{
				opponentLevel = 1;
			}
			else if(starCount < 2)
			{
				opponentLevel = 0;
			}
		}
		else
		{
			//always do easy
			opponentLevel = 0;
		}

		return opponentLevel;
	}

	/// <summary>
	/// The level must be a valid index into the marker's difficultyLevels. With no selected level,
	/// a new default data object is returned.
	/// </summary>
	private OpponentDifficultyLevel GetInspectedOpponentDifficultyData(int level)
	{
		OpponentDifficultyLevel data = null;
		if(currentInspectedLevel != -1)
		{
			data = worldMarkers[currentInspectedWorld].levelMarkers[currentInspectedLevel].difficultyLevels[level];
		}
		else
		{
			data = new OpponentDifficultyLevel();
		}
		return data;
	}

	/// <summary>
	/// Returns "Invalid" when no level is selected, so dialog strings still build.
	/// </summary>
	private string GetCurrentlyInspectedName()
	{
		string name = string.Empty;
		if(currentInspectedLevel != -1)
		{
			name = worldMarkers[currentInspectedWorld].levelMarkers[currentInspectedLevel].opponentName;
		}
		else
		{
			name = "Invalid";
		}
		return name;
	}

	public string GetIslandName(int world)
	{
		return worldMarkers[world].islandName.text;
	}

	public string GetOpponentName(int world, int enemy)
	{
		return worldMarkers[world].levelMarkers[enemy].opponentName;
	}

	/// <summary>
	/// Indexes worldMarkers with the stored last-fought world.
	/// </summary>
	public string GetCurrentWorldName()
	{
		return worldMarkers[KeychainPrefs.GetInt(DataKeys.LAST_WORLD_FOUGHT)].islandName.text;
	}

	public string GetCurrentEnemyName()
	{
		int world = KeychainPrefs.GetInt(DataKeys.LAST_WORLD_FOUGHT);
		int enemy = KeychainPrefs.GetInt(DataKeys.LAST_ENEMY_FOUGHT);

		return worldMarkers[world].levelMarkers[enemy].opponentName;
	}

	/// <summary>
	/// Reads the current match keys, not the last-fought keys. A world of -1 means the tutorial and
	/// maps to the goblin sprite it uses.
	/// </summary>
	public string GetCurrentEnemySprite()
	{
		int world = KeychainPrefs.GetInt(DataKeys.CURRENT_SINGLEPLAYER_WORLD);
		int enemy = KeychainPrefs.GetInt(DataKeys.CURRENT_SINGLEPLAYER_LEVEL);
		string sprite = string.Empty;
		if(world != -1)
		{
			sprite = SinglePlayerConstants.SINGLEPLAYER_AVATAR_KEYS[world*5 + enemy];
		}
		else
		{
			sprite = "Main_Goblin";
		}
		return sprite;
	}

	/// <summary>
	/// The cost is the starting cost plus difficulty times the per-difficulty cost. Example: a
	/// starting cost of 2, a per-difficulty cost of 1 and difficulty 2 give 4. A result of 0, or
	/// having no selected level, costs 1.
	/// </summary>
	private int GetEnergyRequiredForInspectedLevel()
	{
		int energyCost = 1;
		if(currentInspectedLevel != -1)
		{
			int difficulty = chosenDifficulty;
			int energyPerDifficulty = worldMarkers[currentInspectedWorld].levelMarkers[currentInspectedLevel].energyCostPerDifficultyLevel;
			
			energyCost = worldMarkers[currentInspectedWorld].levelMarkers[currentInspectedLevel].startingEnergyCost + (difficulty * energyPerDifficulty);
		}
		if(energyCost == 0)
		{
			energyCost = 1;
		}
		return energyCost;
	}

	
	/// <summary>
	/// The cast drops any fractional part of the current energy.
	/// </summary>
	private int GetEnergyTotal()
	{
		return (int)SinglePlayerEnergyManager.Instance.CurrentEnergy;
	}

	/// <summary>
	/// Compares against the stored max energy, falling back to energyMax when no max is stored.
	/// </summary>
	private bool EnergyIsFull()
	{
		return GetEnergyTotal() == KeychainPrefs.GetInt(SinglePlayerEnergyManager.KEY_MAXENERGY, SinglePlayerConstants.energyMax);
	}

	private bool HasEnergyForLevel()
	{
		return GetEnergyTotal() >= GetEnergyRequiredForInspectedLevel();
	}

	/// <summary>
	/// Shows the road dark, waits 1s, spawns the glow, tints the character and road, scales the new
	/// glow, and plays the character tween forward for 1s and back. It then unlocks the button and
	/// waits a final 1s, about 3s in all.
	/// </summary>
	private IEnumerator EnemyUnlockVisuals(int island, int enemy)
	{
		SingleplayerLevelMarker marker = worldMarkers[island].levelMarkers[enemy];
		if(marker.road)
		{
			marker.road.gameObject.SetActive(true);
			marker.road.color = GameConstants.darkColor;
		}
		yield return new WaitForSeconds(1.0f);

		SpawnGlow(island, enemy, true);

		SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_TowerGain, SoundManager.SoundType.GameSounds);
		TweenController.Instance.TweenTextureColor(marker.character, GameConstants.nextColor, 1.0f);
		if(marker.road)
		{
			TweenController.Instance.TweenTextureColor(marker.road, Color.white, 2.0f);
		}
		// rayParticle is the glow SpawnGlow created just above in this coroutine.
		TweenController.Instance.TweenTransToScale(rayParticle.transform, (375.0f * (GameConstants.xVector + GameConstants.yVector)), 0.5f, 0.0f);
		marker.characterTween.Play(true);
		
		
		yield return new WaitForSeconds(1.0f);
		
		marker.characterTween.Play(false);
		marker.button.isUnlocked = true;


		yield return new WaitForSeconds(1.0f);
	}

	private void GoToNextWorld()
	{
		NewGenericDialog.instance.ShowUnlockMessage(currentInspectedWorld);
	}

	private void LevelButtonClicked(int btn)
	{
		SingleplayerLevelMarker lvl = worldMarkers[currentInspectedWorld].levelMarkers[btn];
	}

	/// <summary>
	/// Returns to the world selection screen before hiding this panel.
	/// </summary>
	private void OnCloseClicked()
	{
		NewWorldSelectPanel.instance.Show();
		HideAndKillCoroutines();
	}

	/// <summary>
	/// Picks a random card of the given rarity, adds one copy to the saved collection deck, and
	/// shows it on the pack reward panel.
	/// </summary>
	public void AwardRandomCardOfRarity(CardRarity rarity)
	{
		string randomCard = CardUtil.GetRandomCard(rarity).name;
		
		DeckEditor.LoadDeck("collection");
		DeckEditor.AddCardToDeck(randomCard, 1, false);
		DeckEditor.SaveDeckChanges();

		Card card = CardUtil.GetCardForName(randomCard);

		NewPackRewardPanel.Instance.RewardCard("New Card!", card, 1);
	}

	/// <summary>
	/// The drop chance grows by 1% per stored failed roll. Example: a drop rate of 0.2 with 10
	/// misses awards a card when rand &lt; 0.3. A hit resets the counter to 0.
	/// </summary>
	public bool AwardRandomCard(bool guaranteedDrop = false)
	{
		int currentCardDroughtIndex = KeychainPrefs.GetInt(SinglePlayerConstants.SINGLEPLAYER_NONCARDWIN);
		float rand;
		string randomCard = string.Empty;
		bool giveCard = false;
		rand = UnityEngine.Random.Range(0.0f, 1.0f);
		if(rand - (currentCardDroughtIndex/100.0f) < SinglePlayerConstants.CARD_DROPRATE)
		{
			CardUtil.SetRarityChances(GameConstants.awardChancesBasic);
			randomCard = CardUtil.GetRandomCard(CardRarity.Invalid).name;
			giveCard = true;
		}

		if(giveCard)
		{
			KeychainPrefs.SetInt(SinglePlayerConstants.SINGLEPLAYER_NONCARDWIN, 0);
			DeckEditor.LoadDeck("collection");
			DeckEditor.AddCardToDeck(randomCard, 1, false);
			DeckEditor.SaveDeckChanges();
			
			Card card = CardUtil.GetCardForName(randomCard);
			
			NewPackRewardPanel.Instance.RewardCard("New Card!", card, 1);
		}
		else
		{
			//raise the chance for the next check by 1%
			KeychainPrefs.SetInt(SinglePlayerConstants.SINGLEPLAYER_NONCARDWIN, ++currentCardDroughtIndex);
		}
		return giveCard;
	}

	/// <summary>
	/// Slides the current island off to the right and turns it off, then places the previous island
	/// at the left hidden anchor and animates it into view. This method has no bound check;
	/// UpdateArrows hides the left arrow on world 0.
	/// </summary>
	public void LeftArrowHit()
	{
		//rotate left
		TweenIsland(currentInspectedWorld, IslandPosition.Right, true, true);
		//insert next world here
		currentInspectedWorld--;
		worldMarkers[currentInspectedWorld].gameObject.SetActive(true);
		TweenIsland(currentInspectedWorld, IslandPosition.Left, false, false);
		TweenIsland(currentInspectedWorld, IslandPosition.Visible, true, false);

		SetMarkers();
		CloseInspector();
	}

	/// <summary>
	/// A locked right arrow explains what is missing instead of moving to the next island.
	/// </summary>
	public void RightArrowHit()
	{
		if(arrowDisabled)
		{
			ShowShipExplanation();
			return;
		}
		//rotate right
		TweenIsland(currentInspectedWorld, IslandPosition.Left, true, true);
		//insert next world here
		currentInspectedWorld++;
		worldMarkers[currentInspectedWorld].gameObject.SetActive(true);
		TweenIsland(currentInspectedWorld, IslandPosition.Right, false, false);
		TweenIsland(currentInspectedWorld, IslandPosition.Visible, true, false);
		
		SetMarkers();
		CloseInspector();
	}

	/// <summary>
	/// With overrideOption true, this moves to the next island even when the arrow is locked.
	/// Without the override, a locked arrow returns quietly.
	/// </summary>
	public void RightArrowHit(bool overrideOption)
	{
		if(arrowDisabled && !overrideOption)
		{
			return;
		}

		//rotate right
		TweenIsland(currentInspectedWorld, IslandPosition.Left, true, true);
		//insert next world here
		currentInspectedWorld++;
		worldMarkers[currentInspectedWorld].gameObject.SetActive(true);
		TweenIsland(currentInspectedWorld, IslandPosition.Right, false, false);
		TweenIsland(currentInspectedWorld, IslandPosition.Visible, true, false);
		
		SetMarkers();
		CloseInspector();
	}

	/// <summary>
	/// Shows the arrows for the current position, then decides whether the right arrow is unlocked.
	/// On the last world it returns before touching arrowDisabled, so the previous value stays.
	/// </summary>
	public void UpdateArrows()
	{
		//enable arrows
		//disable arrows if 1.location == first
		//disable arrows if 2.location == last
		if(currentInspectedWorld == 0)
		{
			leftArrow.SetActive(false);
			rightArrow.SetActive(true);
		}
		else if(currentInspectedWorld == GameConstants.TotalNumberOfSinglePlayerWorlds - 1)
		{
			leftArrow.SetActive(true);
			rightArrow.SetActive(false);
		}
		else
		{
			leftArrow.SetActive(true);
			rightArrow.SetActive(true);
		}

		//2.
		int maxLevel = GetIslandMaxLevel(currentInspectedWorld);
		int maxStars = GetEnemyStarCount(currentInspectedWorld, 4);
		
		if(currentInspectedWorld == GameConstants.TotalNumberOfSinglePlayerWorlds - 1)
			return;

		// The right arrow is grey when fewer than 4 leading enemies have stars or the total is
		// below the next island's target. Otherwise it is white only if enemy 4 has a star.
		// Example: maxLevel 4 with enemy 4 at 0 stars stays grey.
		if(maxLevel < 4 || GetTotalStarCount() < SinglePlayerConstants.STARTARGET_NEXTISLAND[currentInspectedWorld + 1])
		{
			rightArrowSprite.color = Color.grey;
			arrowDisabled = true;
		}
		else if(maxStars > 0)
		{
			rightArrowSprite.color = Color.white;
			arrowDisabled = false;
		}
		else
		{
			rightArrowSprite.color = Color.grey;
			arrowDisabled = true;
		}
	}

	/// <summary>
	/// Blocks input and hides both arrows while the island slides in, then restores the arrows and
	/// plays any pending rewards.
	/// </summary>
	private IEnumerator HideArrows()
	{
		blocker.SetActive(true);
		rightArrow.SetActive(false);
		leftArrow.SetActive(false);

		yield return new WaitForSeconds(1f);

		blocker.SetActive(false);

		UpdateArrows();
		StartCoroutine(PresentRewards(KeychainPrefs.GetInt(DataKeys.LAST_WORLD_FOUGHT), KeychainPrefs.GetInt(DataKeys.LAST_ENEMY_FOUGHT)));
	}

	/// <summary>
	/// Places one glow on the enemy's character, parented to the marker. It is scaled 375 in x and
	/// y and moved 10 along z from that spot. KillGlow then schedules its removal.
	/// </summary>
	private void SpawnGlow(int island, int enemy, bool isUnlock)
	{
		if(rayParticle)
		{
			Destroy(rayParticle.gameObject);
		}

		rayParticle = Instantiate(unlockParticle, worldMarkers[island].levelMarkers[enemy].character.gameObject.transform.position, Quaternion.identity) as GameObject;
		rayParticle.transform.parent = worldMarkers[island].levelMarkers[enemy].transform;
		rayParticle.transform.localScale = 375.0f * (GameConstants.xVector + GameConstants.yVector);
		rayParticle.transform.localPosition += GameConstants.zVector * 10;
		StartCoroutine(KillGlow(isUnlock));
	}

	/// <summary>
	/// The glow is captured when the coroutine starts, so a later SpawnGlow replacing rayParticle
	/// does not change which object this cleans up. Unlock glows wait 3s and others 2s. The glow
	/// then shrinks over 2s and is destroyed 2.5s later, or destroyed at once if the panel is
	/// hidden.
	/// </summary>
	private IEnumerator KillGlow(bool isUnlock)
	{
		GameObject glow = rayParticle;
		if(isUnlock)
		{
			yield return new WaitForSeconds(2f);
		}
		else
		{
			yield return new WaitForSeconds(1f);
		}

		yield return new WaitForSeconds(1);

		if(isShowing)
		{
			if(glow != null)
				TweenController.Instance.TweenTransToScale(glow.transform, Vector3.zero, 2f, 0f);
			
			yield return new WaitForSeconds(2.5f);
			
			if(glow != null)
				Destroy(glow);
		}
		else
		{
			if(glow != null)
				Destroy(glow);
		}
	}

	/// <summary>
	/// Maps the position value to its anchor and moves the island there over 1s, or instantly.
	/// </summary>
	public void TweenIsland(int isle, IslandPosition pos, bool anim, bool turnOffWhenFinished = false)
	{
		float duration = 1.0f;

		if(pos == IslandPosition.Left)
		{
			GameObjectTween(duration, anim, worldMarkers[isle].transform, leftHiddenAnchor, turnOffWhenFinished);
		}

		if(pos == IslandPosition.Right)
		{
			GameObjectTween(duration, anim, worldMarkers[isle].transform, rightHiddenAnchor, turnOffWhenFinished);
		}

		if(pos == IslandPosition.Visible)
		{
			GameObjectTween(duration, anim, worldMarkers[isle].transform, visibleAnchor, turnOffWhenFinished);
		}
	}

	/// <summary>
	/// The instant path only copies the anchor's position and ignores turnOff, so the object stays
	/// active.
	/// </summary>
	void GameObjectTween(float duration, bool anim, Transform tweenObject, Transform targetObject, bool turnOff)
	{
		if(anim)
		{
			StartCoroutine(TargetTween(duration, tweenObject, targetObject, turnOff));
		}
		else
		{
			tweenObject.position = targetObject.position;
		}
	}

	/// <summary>
	/// Moves the object linearly over real time, hiding the arrows until it finishes. Example:
	/// 0.25s into a 1s tween, T = 0.25. The final position is snapped to the target and the arrows
	/// are updated. A null target does nothing.
	/// </summary>
	IEnumerator TargetTween(float duration,
	                        Transform tweenObj,
	                        Transform targetObj, bool turnOff)
	{
		if(targetObj != null)
		{
			float tweenStart = Time.time;
			Vector3 from = tweenObj.position;
			Vector3 to = targetObj.position;
			rightArrow.SetActive(false);
			leftArrow.SetActive(false);
			
			while(tweenStart + duration > Time.time)
			{
				float T = 1f - ((tweenStart + duration - Time.time) / duration);
				T = Mathf.Clamp(T, 0.0f, 1.0f);
				tweenObj.position = Vector3.Lerp(from, to, T);
				yield return null;
			}
			UpdateArrows();
			tweenObj.position = to;
			if(turnOff)
			{
				tweenObj.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Chooses one of three dialogs: full energy, empty energy with a full-recharge timer, or the
	/// current amount with a next-recharge timer.
	/// </summary>
	public void ShowEnergyExplanation()
	{
		Debug.LogError("Show Energy Explanation -curr energy: " + SinglePlayerEnergyManager.Instance.CurrentEnergy);
		if(SinglePlayerEnergyManager.Instance.HasFullEnergy())
		{

			NewGenericDialog.instance.ShowOk("ENERGY FULL!", "You have full energy. Go on an Adventure!", "Ok", null, false, false, false);
		}
		else if(SinglePlayerEnergyManager.Instance.CurrentEnergy == 0)
		{
			NewGenericDialog.instance.ShowEnergyMessage("NO MORE ENERGY!", "YOUR ENERGY WILL BE FULLY RECHARGED IN", "Refill energy for " + GameConstants.energyRefillCost + "         ?", NewGenericDialog.ENERGY_MESSAGE.Full);
		}
		else
		{
			NewGenericDialog.instance.ShowEnergyMessage("YOU HAVE " + GetEnergyTotal() + " ENERGY", "\nNEXT ENERGY RECHARGE IN", "Refill energy for " + GameConstants.energyRefillCost + "         ?", NewGenericDialog.ENERGY_MESSAGE.Next);
		}
	}

	private void ShowLockedExplanation()
	{
		NewGenericDialog.instance.ShowOk("Locked!", "Play more Mines & Magic to unlock this opponent!", "Continue", null, false, false, false);
	}

	private void ShowInspectedOpponentsCost()
	{
		NewGenericDialog.instance.ShowOk("Energy Cost", GetCurrentlyInspectedName() + " costs " + GetEnergyRequiredForInspectedLevel() + " Energy to battle. You have " + GetEnergyTotal() + " energy currently.",  "Continue", null, false, false, false);
	}

	private void ShowRewardLockedExplanation()
	{
		NewGenericDialog.instance.ShowOk("Card Reward", "Earn more stars against " + GetCurrentlyInspectedName() + " to unlock this card!", "Continue", null, false, false, false);
	}

	private void ShowNextWorld()
	{
		NewGenericDialog.instance.ShowOk("Coming Soon", "More lands to explore and opponents to challenge coming soon!", "Continue", null, false, false, false);
	}

	/// <summary>
	/// Messages check the total star target and whether enemy 4 has a star. Example: 22 stars
	/// against a target of 25 reads "Collect 3 more stars". When both conditions are met, it shows
	/// the island unlock message.
	/// </summary>
	private void ShowShipExplanation()
	{
		int starCount = GetTotalStarCount();
		int totalRequired = 0;
		totalRequired = SinglePlayerConstants.STARTARGET_NEXTISLAND[currentInspectedWorld + 1];

		if(starCount < totalRequired && GetEnemyStarCount(currentInspectedWorld,4) < 1)
		{
			NewGenericDialog.instance.ShowOk("Defeat more enemies!", "Defeat all enemies and earn " + totalRequired + " stars to unlock the next island!", "Continue", null, false, false, false);
		}
		else if(starCount < totalRequired)
		{
			NewGenericDialog.instance.ShowOk("Need more stars!", "Collect " + (totalRequired - starCount) + " more " + ((totalRequired - starCount) == 1 ? "star" : "stars") + " to unlock the next island! Repeatedly defeat enemies on this island to earn stars.", "Continue", null, false, false, false);
		}
		else if(GetEnemyStarCount(currentInspectedWorld,4) < 1)
		{
			NewGenericDialog.instance.ShowOk("Defeat more enemies!", "Defeat all enemies to unlock the next island!", "Continue", null, false, false, false);
		}
		else
		{
			NewGenericDialog.instance.ShowUnlockMessage(currentInspectedWorld);
		}
	}

	/// <summary>
	/// Uses world 4's last enemy and a fixed total of 150 stars to choose among three
	/// end-of-adventure messages.
	/// </summary>
	private void ShowLastShipExplanation()
	{
		int starCount = GetTotalStarCount();
		int totalRequired = 150;
		if(GetEnemyStarCount(4,4) < 1)
		{
			NewGenericDialog.instance.ShowOk("Defeat more enemies!", "Defeat all enemies to unlock the next island!", "Continue", null, false, false, false);
		}
		else if(starCount < totalRequired)
		{
			NewGenericDialog.instance.ShowOk("Coming Soon!", "New islands coming soon! There are still " + (totalRequired - starCount) + " more " + ((totalRequired - starCount) == 1 ? "star" : "stars") + " to unlock in the game!", "Continue", null, false, false, false);
		}
		else
		{
			NewGenericDialog.instance.ShowOk("Coming Soon!", "Congratulations, you have completed adventure mode! Stay tuned for new islands!", "Continue", null, false, false, false);
		}
	}

	/// <summary>
	/// Produces a label such as "17 / 25" from the next island's target. The last world shows 30
	/// stars times the world count.
	/// </summary>
	public string GetShipStarLabel(int world)
	{
		string retVal = string.Empty;
		if(world < GameConstants.TotalNumberOfSinglePlayerWorlds - 1)
		{
			retVal = GetTotalStarCount() + " / " + SinglePlayerConstants.STARTARGET_NEXTISLAND[(world+1)%GameConstants.TotalNumberOfSinglePlayerWorlds];
		}
		else
		{
			retVal = GetTotalStarCount() + " / " + (30*GameConstants.TotalNumberOfSinglePlayerWorlds);
		}
		return retVal;
	}

	/// <summary>
	/// Counts the leading enemies that have at least one star and stops at the first with none.
	/// Example: [2,1,0,3,0] returns 2, ignoring enemy 3.
	/// </summary>
	public int GetIslandMaxLevel(int world)
	{
		int level = 0;
		for(int i = 0; i < GameConstants.TotalNumberOfEnemiesPerWorld; i++)
		{
			if(KeychainPrefs.GetInt(SinglePlayerConstants.SINGLEPLAYER_WORLD + world + SinglePlayerConstants._STARS_APPEND_LEVEL + i, 0) > 0) {
				level = i+1;
			}
			else
			{
				return level;
			}
		}
		return level;
	}

	public int GetTotalGameStars()
	{
		int stars = 0;
		//hightest star count on each opponent is 6
		stars = 6 * GameConstants.TotalNumberOfSinglePlayerWorlds * GameConstants.TotalNumberOfEnemiesPerWorld;
		return stars;
	}

	/// <summary>
	/// Each enemy's stars are capped at 6, so a stored 8 adds 6. The method also writes a flag key
	/// the first time the total reaches 5.
	/// </summary>
	public int GetTotalStarCount()
	{
		int stars = 0;
		for(int i = 0; i < GameConstants.TotalNumberOfSinglePlayerWorlds; i++)
		{
			for(int j = 0; j < GameConstants.TotalNumberOfEnemiesPerWorld; j++)
			{
				stars += Mathf.Min(KeychainPrefs.GetInt(SinglePlayerConstants.SINGLEPLAYER_WORLD + i + SinglePlayerConstants._STARS_APPEND_LEVEL + j, 0), 6);
			}
		}

		if(stars >= 5 && !KeychainPrefs.HasKey("TJeN"))
		{
			KeychainPrefs.SetInt("TJeN", 1);
		}

		return stars;
	}

	/// <summary>
	/// Uses the same cap of 6 per enemy as GetTotalStarCount, so QueueRewards' check for exactly 30
	/// stars is reachable.
	/// </summary>
	public int GetIslandStarCount(int world)
	{
		int stars = 0;
		for(int j = 0; j < GameConstants.TotalNumberOfEnemiesPerWorld; j++)
		{
			stars += Mathf.Min(KeychainPrefs.GetInt(SinglePlayerConstants.SINGLEPLAYER_WORLD + world + SinglePlayerConstants._STARS_APPEND_LEVEL + j, 0), 6);
		}
		return stars;
	}

	/// <summary>
	/// Returns the raw stored value without the cap, so values above 6 reach the random-card branch
	/// in QueueRewards.
	/// </summary>
	public int GetEnemyStarCount(int world, int enemy)
	{
		int stars = 0;
		stars += KeychainPrefs.GetInt(SinglePlayerConstants.SINGLEPLAYER_WORLD + world + SinglePlayerConstants._STARS_APPEND_LEVEL + enemy, 0);
		return stars;
	}

	/// <summary>
	/// Uses the same key layout as GetEnemyStarCount, applied to the current selection.
	/// </summary>
	public int GetInspectedEnemyStarCount()
	{
		int stars = 0;
		stars += KeychainPrefs.GetInt(SinglePlayerConstants.SINGLEPLAYER_WORLD + currentInspectedWorld + SinglePlayerConstants._STARS_APPEND_LEVEL + currentInspectedLevel, 0);
		return stars;
	}

	/// <summary>
	/// Returns one more than the highest world whose enemy 4 has a star. It scans every world, so
	/// gaps do not stop it. Example: stars in worlds 0 and 2 return 3.
	/// </summary>
	public int GetMaxUnlockedIsland()
	{
		int max = 0;
		for(int i = 0; i < GameConstants.TotalNumberOfSinglePlayerWorlds; i++)
		{
			if(KeychainPrefs.GetInt(SinglePlayerConstants.SINGLEPLAYER_WORLD + i + SinglePlayerConstants._STARS_APPEND_LEVEL + 4, 0) > 0)
			{
				max = i+1;
			}
		}
		return max;
	}
}
