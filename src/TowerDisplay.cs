/*
 * Draws one side's castle: the tower, wall and mine objects, their number labels, and the sprites
 * and flags that come from the castle atlas. UpdateTowerWall handles each change in size. It
 * compares the new sizes with the labels' current text to choose loss or gain effects, sound and
 * camera shake. It then rebuilds the tower, wall and mine visuals, and plays piece-loss effects
 * when the tower tier falls past set thresholds. SetTowerState sets the visuals without effects
 * and syncs previousTowerState. The labels double as the stored previous values, so they must hold
 * integer text before any effects are checked.
 */
using UnityEngine;

public class TowerDisplay : MonoBehaviour
{
	//----------------------------------------
	//Number Label References
    public UILabel WallSizeLabel;
    public UILabel TowerSizeLabel;
	
	//----------------------------------------
	public string currentAtlasName = "Basic";
	/// <summary>
	/// Tower tiers at which a piece falls off. Index i pairs with particleSpawners[i], so both
	/// arrays need matching lengths.
	/// </summary>
	int[] destroyEffectBucket = {4, 5, 6};
    
    public Transform wallParticleLocation;
    public Transform towerParticleLocation;
	
	//----------------------------------------
	//Game Objects
	public GameObject wallMaster;
	public GameObject wallRubble;
	public GameObject wallWindows;
	public GameObject wallDoors;
    public GameObject wallBanner;
    public Transform wallHandle;
	
	public GameObject towerMaster;
	public GameObject towerRubble;
	public GameObject towerWindows;
	public GameObject towerFlag;
    public Transform windowHandle;
	
    public Transform towerHandle;
    public UISprite towerSprite;
    public bool isEnemyTower;
	
	public GameObject baseMaster;
	public GameObject baseWindows;
	public Transform baseHandle;
	
	public GameObject towerFeature1;
	public GameObject towerFeature2;
	public Transform featureHandle;
	
	public GameObject mineRubble;
	public GameObject mine1;
	public GameObject mine2;
	public GameObject mine3;
	public GameObject mainFlag;
	public GameObject smallFlag;
	
	//Derived tracking information
	private int towerState;
	private int previousTowerState;
	
	//----------------------------------------------------------------------------------------------
	public GameObject towerParticlePos;
	//----------------------------------------------------------------------------------------------
	void Start()
	{
	}
	
	//----------------------------------------------------------------------------------------------
	public void SetTowerPlayer(bool isPlayer)
	{
		// When the argument is false, the player castle-top sprite names are used; otherwise the
		// enemy ones are. UpdateTowerState applies these names, so this must run before the tower
		// is first sized.
		isEnemyTower = isPlayer;
		
		if (!isEnemyTower)
		{
			towerSpriteName = "Castle_Top";
			towerSpriteDestroyedName = "Castle_Top_destroyed";
		}
		else
		{
			towerSpriteName = "CastleEnemyTop";
			towerSpriteDestroyedName = "CastleEnemy_Top_destroyed";
		}
	}
	
	//----------------------------------------------------------------------------------------------
    public Transform[] particleSpawners;
	
	//----------------------------------------------------------------------------------------------
	public void LoadNewCastleAtlas(string atlasName)
	{
		// Ignore dup calls
		if (atlasName == currentAtlasName)
		{
			// Skips the reload when the atlas is unchanged. Because currentAtlasName starts as
			// Basic, the first request for Basic does nothing.
			return;
		}

		//-----------------------------------
        // Load new atlas
        CastleAtlasData castleData = CastleAtlasDataList.GetCastleDataByName(atlasName);
		// Atlas assets are loaded by name from Resources under Art/CastleAtlas; for example, Orc
		// loads Art/CastleAtlas/Orc.
		UIAtlas castleAtlas = Resources.Load("Art/CastleAtlas/" + castleData.atlasName, typeof(UIAtlas)) as UIAtlas;

		//-----------------------------------
		// load the new sprites and set the tower container's atlas and sprite name
		foreach (UISprite sprite in towerSprites)
		{
			// Null entries in towerSprites are skipped.
			if (sprite)
				sprite.atlas = castleAtlas;
		}

		// Flags are updated after the atlas swap so that their visibility and offsets match the
		// new castle art.
		SetAtlasFlags(castleData);

		//-----------------------------------
		// Save current atlas name
		Debug.Log("Set castle atlas to " + castleData.atlasName);
		// Recording the name makes later calls with the same name return early.
		currentAtlasName = castleData.atlasName;
	}

	private void SetAtlasFlags(CastleAtlasData data)
	{
		mainFlag.SetActive(data.usesMainFlag);
		smallFlag.SetActive(data.usesSmallFlag);
		mainFlag.transform.localPosition = data.mainFlagPosition;
		smallFlag.transform.localPosition = data.smallFlagPosition;
	}

	//----------------------------------------------------------------------------------------------
	public int CheckPlayEffects(MenuEffect[] lostEffects, MenuEffect gainEffect, UILabel prevLabel, int newVal, Vector3 particleLocation)
	{
		// The label text serves as the previous value, so it must parse as an integer; int.Parse
		// throws otherwise.
		int prevVal = int.Parse(prevLabel.text);
		// A drop plays every loss effect with the negative difference. For example, a label of 20
		// and a new value of 14 shows -6 and returns -1.
		if (prevVal > newVal && lostEffects != null)
		{
			Vector3 pLocation = particleLocation;
			// Shifts the spawn point one unit along negative z from the given location.
			pLocation.z--;
			foreach (MenuEffect menuEffect in lostEffects)
			{
				menuEffect.PlayEffect(pLocation, "-" + (prevVal-newVal), Vector3.zero);
			}
			return -1;
		}
		else if (prevVal < newVal && gainEffect != null)
		{
			Vector3 pLocation = particleLocation;
			pLocation.z--;
			// The result is still 1 even when the effect is skipped, so the caller's gain sound
			// plays regardless.
			if(!UIHandler.instance.IsAnimating()) //do not play these effects if cards are being animated
			{
				gainEffect.PlayEffect(pLocation, (newVal - prevVal) + "", Vector3.zero);
			}
			return 1;
		}
		else
		{
			// Equal values, or a change whose effect is null, return 0, so that value adds no
			// sound.
			return 0;
		}
	}
	
	public void UpdateTowerWall(int towerSize, int wallSize, int magicSize, bool playEffects, 
		GameStateManager.winConditions winCond, bool isCurrPlayer, bool healOnly = false)
	{
		if (healOnly)
		{
			// With healOnly set, any drop against the labels aborts the whole update, leaving
			// labels and visuals unchanged.
			if (towerSize < int.Parse(TowerSizeLabel.text) || wallSize < int.Parse(WallSizeLabel.text))
			{
				Debug.LogError("Not playing heal only effect");
				return;
			}
		}
		if(playEffects)
		{
			// Each call returns -1, 0 or 1, and the results are summed. A wall loss and a tower
			// gain therefore cancel out, and neither sound plays.
			int wallVal = CheckPlayEffects(new MenuEffect[]{UIHandler.instance.sharedBricksLostParticles}, 
				UIHandler.instance.sharedResourceGainedParticles, WallSizeLabel, wallSize, wallParticleLocation.position);
			int towerVal = CheckPlayEffects(new MenuEffect[]{UIHandler.instance.sharedBricksLostParticles}, 
				UIHandler.instance.sharedResourceGainedParticles, TowerSizeLabel, towerSize, towerParticleLocation.position);
			if (wallVal + towerVal < 0)
			{
				SoundManager.GetInstance.PlaySoundFromResources("Sounds/Arcomage/damage", SoundManager.SoundType.GUISounds);
				
				NewVisualsCoordinator.instance.QueueCameraShake();
				// Shake strength is 0.3 when isCurrPlayer is true and 0.7 otherwise.
				NewVisualsCoordinator.instance.ShakeCamera(isCurrPlayer ? .3f : .7f);
			}
			if (wallVal + towerVal > 0)
			{
				SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_TowerGain, SoundManager.SoundType.GUISounds);
			}
		}
		// These calls rewrite the labels, so the effect checks above must run first to read the
		// old values.
		UpdateTowerState(towerSize, winCond.Tower);
		UpdateWallState(wallSize, winCond.Tower);
		UpdateMineState(magicSize);
		// A rise in tower tier plays the castle gain effect at towerParticlePos, but only when
		// playEffects is true.
		if (towerState > previousTowerState && UIHandler.instance.castleGainParticles != null)
		{
			Vector3 pLocation = TowerSizeLabel.transform.position;
			pLocation.z--;
			pLocation.y -= .175f;
			if(playEffects)
			{
				UIHandler.instance.castleGainParticles.PlayEffectNow(
					towerParticlePos.transform.position, string.Empty, towerParticlePos.transform.position);
			}
		}
		// Must run before previousTowerState is overwritten, because it compares the old and new
		// tiers.
		CheckFeatureEffects(previousTowerState, towerState, playEffects);
		previousTowerState = towerState; 
	}

	public void CheckFeatureEffects(int previousState, int newState, bool playEffect)
	{
		if (!playEffect)
		{
			return;
		}
		for (int i = 0; i < destroyEffectBucket.Length; i++)
		{
			// Fires once for each threshold crossed downward. For example, going from tier 7 to
			// tier 3 crosses 6, 5 and 4, so three effects play.
			if (previousState > destroyEffectBucket[i] && newState <= destroyEffectBucket[i])
			{
				UIHandler.instance.sharedBricksLostParticles.PlayEffectNow(
					particleSpawners[i].position, "LOST PIECE", particleSpawners[i].position);
			}
		}
	}
	
	/// <summary>
	/// Sets the visuals without effects and syncs previousTowerState. The next UpdateTowerWall then
	/// compares against this tier instead of replaying crossing effects.
	/// </summary>
	public void SetTowerState(int sizeTower, int sizeWall, int max)
	{
		UpdateTowerState(sizeTower, max);
		UpdateWallState(sizeWall, max);
		previousTowerState = towerState;
	}
    
    //----------------------------------------------------------------------------------------------
    // run when the game updates where the tower should be in relation to where we get check condition
	public UISprite[] towerSprites;
	string towerSpriteName;
	string towerSpriteDestroyedName;
	
    private void UpdateTowerState(int size, int max)
    {
        // The label shows the unclamped size, while the visuals below use the size clamped to max.
        TowerSizeLabel.text = size.ToString();
		
		// enforce max bounds
		if (size > max)
		{
			// Clamping keeps the handles from moving past the full-height position. For example,
			// with max 50 and size 30, towerHandle sits at y -80.
			size = max;
		}
		
		// update the container with the new tower cards
        towerHandle.localPosition = new Vector3(0, -4 * (max - size), 0);
		// Windows follow windowHandle when it is set, and otherwise move the window object itself,
		// one unit down per size point from 37.5.
		if (windowHandle != null)
		{
			windowHandle.localPosition = new Vector3(0, -size + 37.5f, 0);
		}
		else
		{
			towerWindows.transform.localPosition = new Vector3(0, -size + 37.5f, 0);
		}
        // The base rises 3 units per size point; for example, size 30 puts it at y 0.
        baseHandle.localPosition = new Vector3(0, 3 * size - 90, 0);
		
		// Tiers are 1 for sizes 1–4, 2 for 5–9, 3 for 10–12, 4 for 13–15, 5 for 16–20, 6 for 21–25
		// and 7 above 25. Each step up enables more of the flag, windows, features and base.
		if (size > 0) // normal state
		{
			towerMaster.SetActive(true);
			towerRubble.SetActive(false);
			
			if (size > 25)
			{
				towerFlag.SetActive(true);
				towerWindows.SetActive(true);
				
				towerFeature1.SetActive(true);
				towerFeature2.SetActive(true);
				
				baseMaster.SetActive(true);
				baseWindows.SetActive(true);
				towerState = 7;
			}
			else if (size > 20)
			{
				towerFlag.SetActive(true);
				towerWindows.SetActive(true);
				
				towerFeature1.SetActive(true);
				towerFeature2.SetActive(true);
				
				baseMaster.SetActive(true);
				baseWindows.SetActive(false);
				towerState = 6;
			}
			else if (size > 15)
			{
				towerFlag.SetActive(true);
				towerWindows.SetActive(true);
				
				towerFeature1.SetActive(true);
				towerFeature2.SetActive(true);
				
				baseMaster.SetActive(false);
				baseWindows.SetActive(false);
				towerState = 5;
			}
			else if (size > 12)
			{
				towerFlag.SetActive(true);
				towerWindows.SetActive(true);
				
				towerFeature1.SetActive(true);
				towerFeature2.SetActive(false);
				
				baseMaster.SetActive(false);
				baseWindows.SetActive(false);
				towerState = 4;
			}
			else if (size > 9) 
			{
				towerFlag.SetActive(true);
				towerWindows.SetActive(true);
				
				towerFeature1.SetActive(false);
				towerFeature2.SetActive(false);
				
				baseMaster.SetActive(false);
				baseWindows.SetActive(false);
				towerState = 3;
			}
			else if (size > 4)
			{
				towerFlag.SetActive(true);
				towerWindows.SetActive(false);
				
				towerFeature1.SetActive(false);
				towerFeature2.SetActive(false);
				
				baseMaster.SetActive(false);
				baseWindows.SetActive(false);
				towerState = 2;
			}
			else
			{
				towerFlag.SetActive(false);
				towerWindows.SetActive(false);
				
				towerFeature1.SetActive(false);
				towerFeature2.SetActive(false);
				
				baseMaster.SetActive(false);
				baseWindows.SetActive(false);
				towerState = 1;
			}
		}
		else // destroyed state
		{
			towerMaster.SetActive(false);
			towerRubble.SetActive(true);
			// A size of zero or less shows rubble and sets tier 0.
			towerState = 0;
		}
		
		// Tier 8, for sizes above 29, has no objects of its own but moves featureHandle to its top
		// position.
		if(size > 29) towerState = 8;
		
		// The destroyed top sprite is used below size 6, regardless of tier boundaries. Size 5,
		// for example, is tier 2 but already shows the destroyed top.
		if (size < 6)
		{
			towerSprite.spriteName = towerSpriteDestroyedName;
		}
		else
		{
			towerSprite.spriteName = towerSpriteName;
		}
		
		// featureHandle sits at y 0 for tier 8, at -30 for tiers 6–7, and at -95 otherwise.
		if (towerState > 7)
		{
			featureHandle.localPosition = new Vector3(0, 0, 0);
		}
		else if (towerState > 5)
		{
			featureHandle.localPosition = new Vector3(0, -30, 0);
		}
		else
		{
			featureHandle.localPosition = new Vector3(0, -95, 0);
		}
    }
    
    //----------------------------------------------------------------------------------------------
    // run when the game updates where the wall should be in relation to the win condition
    private void UpdateWallState(int size, int max)
    {
        // As with the tower, the label keeps the unclamped size.
        WallSizeLabel.text = size.ToString();
		
		// enforce max bounds
		if (size > max)
		{
			size = max;
		}
		
		// update the container with the new tower cards
        wallHandle.localPosition = new Vector3(0, 6 * (max - size), 0);
		// The wall drops 6 units per missing point. The doors shift right by (max - size) * 3 / 10
		// using integer division, so a gap of 7 gives 2.
		wallDoors.transform.localPosition = new Vector3((max - size) * 3 / 10, 0, 0);
		
		if (size > 0) // normal state
		{
			wallMaster.SetActive(true);
			// Decorations appear at thresholds: the banner above 15, windows above 12 and doors
			// above 8.
			wallBanner.SetActive(size > 15 ? true : false);
			wallWindows.SetActive(size > 12 ? true : false);
			wallDoors.SetActive(size > 8 ? true : false);
			wallRubble.SetActive(false);
		}
		else // destroyed state
		{
			wallMaster.SetActive(false);
			
			wallBanner.SetActive(false);
			wallWindows.SetActive(false);
			wallDoors.SetActive(false);
			wallRubble.SetActive(true);
		}
    }
	
	private void UpdateMineState(int size)
	{
		// Exactly one of these is active: mine3 above 8, mine2 for 5–8, mine1 for 1–4, and rubble
		// at 0 or below.
		mine3.SetActive(size > 8 ? true : false);
		mine2.SetActive(size > 4 && !(size > 8) ? true : false);
		mine1.SetActive(size > 0 && !(size > 4) ? true : false);
		mineRubble.SetActive(size > 0 ? false : true);
	}
    
    //----------------------------------------------------------------------------------------------
    private void UpdateTowerWallSize(GameObject wallOrTower, UILabel sizeLabel, Vector3 initialPos, int newSize, int maxSize, float firstModifier, float secondModifier, float extraHeight)
    {
        // Places the object between 0 and 85 on y by the clamped size-to-max ratio; for example,
        // 10 of 40 gives 21.25. Only x and z come from initialPos.
        Vector3 localPos = initialPos;
        float percent = Mathf.Clamp((float)newSize / (float)maxSize, 0f, 1f);
        localPos.y = (percent * 85);
        
        wallOrTower.transform.localPosition = localPos;
    }
}
