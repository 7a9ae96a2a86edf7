/*
 * Builds the track ahead of the player in a 7 by 7 grid of tiles taken from a pool, indexed
 * [column, row]. Column 3 is the player's lane, row 1 holds the current tile, row 2 the next one,
 * and row 6 the newest one. Start must set up the pool before Init, which seeds column 3 from the
 * start tiles and turns JSON tile data into weighted ranges. Each Update checks whether the player
 * has moved more than half a tile from the current tile's centre. If so, GenerateTileMap shifts
 * every row back by one and fills row 6 through BuildTile. BuildTile picks a tile in one of three
 * ways: it replays a list of tags, follows a forced chain, or makes a weighted random draw limited
 * by the previous tile's exits.
 */
using UnityEngine;
using System.Collections.Generic;

public class TileGenerator : MonoBehaviour
{
	/// <summary>
	/// Gates Update and ShiftTileMap: outside the main menu, no tiles are generated or shifted
	/// until this is true.
	/// </summary>
	public bool startGame = false;
	private PlayerController player;
	private Transform playerTransform;
	[HideInInspector]
	public Tile currentTile;
	[HideInInspector]
	public Tile nextTile;
	[HideInInspector]
	public Vector3 currentTileCenter;
	private TilePoolManager poolMgr;
	/// <summary>
	/// Update calls SetDictionaries on this every frame unless the tutorial is running, so it has
	/// to be assigned in the scene.
	/// </summary>
	public TileWeightManager tileWeightMgr;
	private int[] tileArray = {1,2,3,4,5};
	public enum Direction {F, L, R, B}
	
	private PowerupManager powerupMgr;
	private GameHud gameHud;
	
	public enum TileSet
	{
		Road,
		Roof,
		Yard,
		RoadTerrain,
		RoofTerrain,
		YardTerrain,
	}
	
	public Transform poolGameObject;
	[HideInInspector]
	public Vector3 poolPosition = new Vector3(0, -100, 0);
	
	public Tombstone tombstone;
	public string tombstoneName;
	
	public bool tileGeneratorOn = true;
	
	public Transform startTileGroup;
	public Transform tiles;
	
	/// <summary>
	/// Grid of live tiles, [x, z] with x as the column (0..6) and z as the row (0..6). Null means
	/// an empty cell. Init allocates it, InitializeTileMap fills column 3, and ShiftTileMap moves
	/// it one row back per generated row.
	/// </summary>
	private Tile[,] tileMap;
	
	[HideInInspector]
	public int tileCount;
	[HideInInspector]
	public bool tutorial = false;
	public Transform tutorialTriggers;
	public TutorialTriggerMessage[] tutorialTriggerArray;
	
	public int tutorialState = 0;
	
	public TileSet currentTileSet = TileSet.Road;
	
	/// <summary>
	/// Singleton slot. Awake claims it, and any later TileGenerator destroys its own GameObject.
	/// </summary>
	static TileGenerator myInstance;
	
	//TILE PATTERN VARIABLES
	private int straightCounter = 8;
	private int pitLength = 0;
	private int lastDistanceMilestone = 0;
	private int roofCounter = -1;
	private int yardCounter = -1;
	public int roadCounter = -1;
	private int roofTilesBeforeExit = 30; //how long should we be on a rooftop before getting off
	private int yardTilesBeforeExit = 20; //how many yard tiles we want to go through before getting back on the road
	private int tilesSinceLastTurn = 0;
	public int powerupCounter = 0;
	private int mountCounter = 0;
	
	bool nextTileChange = false;
	
	[HideInInspector]
	public Transform secondTileLocation;
	[HideInInspector]
	public float forceStraights = 0;

	/// <summary>
	/// Exit codes of the last random or forced tile, read from its "MyExits" entry.
	/// GetRandomWeightVal uses them to narrow the range of the next draw. An empty list means
	/// centre and right-entry tiles only.
	/// </summary>
	private List<int> currentExits = new List<int>();
	
	/// <summary>
	/// If no instance exists yet, creates an unnamed GameObject and adds the component.
	/// AddComponent runs Awake at once, and Awake registers the new component as the singleton.
	/// </summary>
	public static TileGenerator GetInstance
	{
		get{
			if(myInstance == null) {
	            GameObject go = new GameObject("");
	            myInstance = go.AddComponent<TileGenerator>() as TileGenerator;
	        }
	       	
	        return myInstance;
		}
	}
	private GameModeItem gameMode;
	private WeightingProfiler weightingProfiler;

	private PowerupControl powerupToAdd;
	[HideInInspector]
	public bool preventTruck = false;
	
	// Mile stones.
	List<int> bucksMilestones;
	int currentBucksMilestone;
	int bucketsPerThousand;
	List<int> spinsMilestones;
	int currentSpinsMilestone;
	
	// Powerup buffer var, gives powerups an extra maybe buffer to spawn on.
	int powerupBuffer = 0;
	
	/// <summary>
	/// SortTiles fills these from the "Random", "Forced" and "Tags" sections of the tiles JSON.
	/// Tags maps a tile name to the integer tag stored in tileList and read back through
	/// tilesToRead.
	/// </summary>
	Dictionary<string, object> randomTiles;
	Dictionary<string, object> forcedTiles;
	/// <summary>
	/// When true, the next tile BuildTile makes on the random path is a plain straight spacer. It
	/// is set after a random or forced tile that has no follow-up.
	/// </summary>
	bool needSpacer = false;
	string tileToForce;
	/// <summary>
	/// Number of tiles still to be built from tileToForce before random draws resume. A forced tile
	/// can chain to another through its own ForceNextTile entry.
	/// </summary>
	int numTilesToForce = 0;
	
	Dictionary<string, object> tileTags;
	/// <summary>
	/// Record of each tile built on the non-replay path: its tag, or 0 for a spacer or plain
	/// straight. With readTilesFromList set, BuildTile instead replays tags from tilesToRead.
	/// </summary>
	List<int> tileList;
	[HideInInspector]
	public bool readTilesFromList = false;
	int currTileToRead = 0;
	int[] tilesToRead;
	
	/// <summary>
	/// Cumulative weight tables built by SortTiles, in three blocks: left-entry-only tiles, then
	/// tiles with no entry flag, then right-entry-only tiles. The bounds mark where each block
	/// starts. The SecondHalf set is used once the player passes half the track length.
	/// </summary>
	List<TileWeight> tileWeights;
	List<TileWeight> tileWeightsSecondHalf;
	int totalWeight;
	int leftCenterWeightBound;
	int rightCenterWeightBound;
	int totalWeightSecondHalf;
	int leftCenterWeightBoundSecondHalf;
	int rightCenterWeightBoundSecondHalf;
	
	Queue<Tile> turnSectionQueue;
	bool ignoreSecondHalfWeights = false;
	bool passedHalf = false;
	bool doneFinish = false;

	/// <summary>
	/// One tile's slot in a weight table. A draw r selects this tile when weightRangeLow &lt;= r
	/// &lt; weightRangeHigh.
	/// </summary>
	public struct TileWeight {
		public string name;
		public int weightRangeLow;
		public int weightRangeHigh;
	}

	/// <summary>
	/// Next checkpoint index. GetTileFromPool adds a checkpoint once the distance passes 500 times
	/// this value minus 60.
	/// </summary>
	int checkpointNumber = 1;
	
	// Use this for initialization
	void Awake()
	{ 
	     // A duplicate destroys its whole GameObject, not only this component, and stops there so
	     // the singleton is not replaced.
	     if(myInstance != null) {
			GameObject.Destroy(this.gameObject);
			return;
		}
	    myInstance = this;
		currentTileSet = TileSet.Road;
	
		if(!secondTileLocation)
		{
			// Falls back to the scene's start group when no second tile location is set in the
			// inspector.
			secondTileLocation = DisableStart.instance.secondTile;
		}
	}
	
	void Start()
	{
		// The pool has to exist before Init, because Init returns every existing tile to the pool
		// through ResetTile.
		poolMgr = TilePoolManager.GetInstance;
		poolMgr.InitializePools(this);
		Init();
	}
	
	/// <summary>
	/// Resets everything for a new run and can be called again to restart. It needs player, pool
	/// and scene objects to be reachable, and it ends by seeding the grid and reading the equipped
	/// game mode.
	/// </summary>
	public void Init()
	{
		ignoreSecondHalfWeights = false;
		passedHalf = false;
		checkpointNumber = 1; // Do this so we have some minimum distance between checkpoints.
		numTilesToForce = 0;
		needSpacer = false;
		tileList = new List<int>();
		currentExits = new List<int>();
		currTileToRead = 0;
		doneFinish = false;
		
		// Milestone lists come from remote settings, starting from empty lists. An empty result
		// means the fetch failed, and the defaults below are then used.
		bucksMilestones = FetchSettings.GetInstance.GetListSetting<int>(new List<int>(), "BucksMilestones");
		spinsMilestones = FetchSettings.GetInstance.GetListSetting<int>(new List<int>(), "SpinsMilestones");
		bucketsPerThousand = FetchSettings.GetInstance.GetSetting<int>(10, "BucketsPerThousand");
		
		if (bucksMilestones.Count == 0)
		{
			// Fetching failed, just set it to 1000, 2000, 3000.
			UtilScript.Log("Fetching Bucks Milestones failed, setting to 1000, 2000, 3000");
			bucksMilestones.Add(1000);
			bucksMilestones.Add(2000);
			bucksMilestones.Add(3000);
		}
		if (spinsMilestones.Count == 0)
		{
			UtilScript.Log("Fetching Spins Milestones failed, setting to 500, 3500, 10000");
			spinsMilestones.Add(500);
			spinsMilestones.Add(3500);
			spinsMilestones.Add(10000);
		}
		
		// The milestone indices carry over between runs through KeychainPrefs. A missing key
		// starts at the first milestone.
		if (KeychainPrefs.HasKey("currentBucksMilestone"))
		{
			currentBucksMilestone = KeychainPrefs.GetInt("currentBucksMilestone");
		} 
		else
		{
			currentBucksMilestone = 0;
		}
		
		if (KeychainPrefs.HasKey("currentSpinsMilestone"))
		{
			currentSpinsMilestone = KeychainPrefs.GetInt("currentSpinsMilestone");
		}
		else
		{
			currentSpinsMilestone = 0;
		}
		
		// Looked up only once; a restart reuses the cached references.
		if(player == null)
		{
			player = PlayerController.GetInstance;
			playerTransform = player.transform;
			powerupMgr = PowerupManager.instance;
			weightingProfiler = WeightingProfiler.instance;
		}
		if(gameHud == null)
		{
			gameHud = GameHud.GetInstance;
		}
		if(!startTileGroup)
		{
			startTileGroup = DisableStart.instance.gameObject.transform;
		}
		if(!poolGameObject)
		{
			poolGameObject = ObjectFinder.mapping[ObjectFinder.ObjectName.Pool].transform;
		}
		if(!tiles)
		{
			tiles = ObjectFinder.mapping[ObjectFinder.ObjectName.Tiles].transform;
		}
		if(!tutorialTriggers)
		{
			tutorialTriggers = ObjectFinder.mapping[ObjectFinder.ObjectName.TutorialTriggers].transform;
		}
		if(tutorialTriggerArray == null)
		{
			tutorialTriggerArray = tutorialTriggers.GetComponentsInChildren<TutorialTriggerMessage>();
		}
		
		// The start group is re-enabled so that its start tiles can be placed back into column 3
		// by InitializeTileMap.
		startTileGroup.gameObject.SetActiveRecursively(true);
		playerTransform = player.transform;
		currentTileCenter = playerTransform.position;
		
		// Every tile currently parented under the tiles container goes back to the pool before the
		// grid is rebuilt, so nothing from a previous run stays live.
		Tile[] TileArray = tiles.GetComponentsInChildren<Tile>();
		
		foreach(Tile tile in TileArray)
		{
			poolMgr.ResetTile(tile.GetComponent<Tile>(), this);
		}
		
		tileMap = new Tile[7, 7];
		
		//Init TileSet
		currentTileSet = TileSet.Road;
		//End Init TileSet
		
		// Read from external JSON file
		if(FetchTiles.GetInstance) {
			// Without a FetchTiles instance the weight tables stay as they were, and BuildTile
			// would have no random or forced data to use.
			SortTiles(FetchTiles.GetInstance.tilesJson);
		}
		
		tutorialState = 0;
		
		//Reset tile pattern variables
		lastDistanceMilestone = 0;
		tilesSinceLastTurn = 0;
		powerupCounter = 0;
		// mountCounter starts high while the other pattern counters start at 0.
		mountCounter = 100;
		straightCounter = 0;
		roofCounter = 0;
		yardCounter = 0;
		roadCounter = 0;
		
		forceStraights = 0;
		
		// Makes the weight manager treat its dictionary selection as unset, so SetDictionaries in
		// Update picks afresh.
		TileWeightManager.currentDictionary = -1;
		
		tileGeneratorOn = true;
		
		powerupToAdd = null;
		
		
		InitializeTileMap();
		
		gameMode = (GameModeItem)InventoryManager.instance.GetCurrentlyEquipped(StoreManager.EquipType.GameMode);
		
	}
	
	/// <summary>
	/// Lays out cumulative ranges in three passes so that GetRandomWeightVal can limit a draw to
	/// one contiguous span. For example, left-only A=2, flagless B=3 and right-only C=5 give A
	/// [0,2), B [2,5) and C [5,10), with leftCenterWeightBound=2, rightCenterWeightBound=5 and
	/// totalWeight=10. Every tile entry needs the EnterLeftOnly and EnterRightOnly flags. A tile
	/// with both flags set gets a range in both the first and the third pass.
	/// </summary>
	private void SortTiles(Dictionary<string, object> tileJson) {
		if(tileJson == null) {
			return;
		}
		
		
		randomTiles = (Dictionary<string, object>)tileJson["Random"];
		forcedTiles = (Dictionary<string, object>)tileJson["Forced"];
		if(tileJson.ContainsKey("Tags")) {
			tileTags = (Dictionary<string, object>)tileJson["Tags"];
		}
		totalWeight = 0;
		leftCenterWeightBound = 0;
		rightCenterWeightBound = 0;
		totalWeightSecondHalf = 0;
		leftCenterWeightBoundSecondHalf = 0;
		rightCenterWeightBoundSecondHalf = 0;
		tileWeights = new List<TileWeight>();
		tileWeightsSecondHalf = new List<TileWeight>();
		foreach(string key in randomTiles.Keys) {
			Dictionary<string, object> tileInfo = (Dictionary<string, object>)randomTiles[key];
			if(!(bool)tileInfo["EnterLeftOnly"]) continue;
			
			int weight = (int)NumberConverter.Convert(tileInfo["Weight"], typeof(int));
			TileWeight tw = new TileWeight();
			tw.name = key;
			tw.weightRangeLow = totalWeight;
			totalWeight += weight;
			tw.weightRangeHigh = totalWeight;
			tileWeights.Add(tw);
			
			// The second-half table reuses the normal Weight when WeightSecondHalf is absent, so
			// both tables list the same tiles in the same order.
			if(tileInfo.ContainsKey("WeightSecondHalf")) {
				weight = (int)NumberConverter.Convert(tileInfo["WeightSecondHalf"], typeof(int));
			}
			tw = new TileWeight();
			tw.name = key;
			tw.weightRangeLow = totalWeightSecondHalf;
			totalWeightSecondHalf += weight;
			tw.weightRangeHigh = totalWeightSecondHalf;
			tileWeightsSecondHalf.Add(tw);
		}
		
		// Everything added after this point can be entered from the centre, which is why the
		// centre block's lower bound is fixed here.
		leftCenterWeightBound = totalWeight;
		leftCenterWeightBoundSecondHalf = totalWeightSecondHalf;
		foreach(string key in randomTiles.Keys) {
			Dictionary<string, object> tileInfo = (Dictionary<string, object>)randomTiles[key];
			if((bool)tileInfo["EnterLeftOnly"] || (bool)tileInfo["EnterRightOnly"]) continue;
			
			int weight = (int)NumberConverter.Convert(tileInfo["Weight"], typeof(int));
			TileWeight tw = new TileWeight();
			tw.name = key;
			tw.weightRangeLow = totalWeight;
			totalWeight += weight;
			tw.weightRangeHigh = totalWeight;
			tileWeights.Add(tw);
			
			if(tileInfo.ContainsKey("WeightSecondHalf")) {
				weight = (int)NumberConverter.Convert(tileInfo["WeightSecondHalf"], typeof(int));
			}
			tw = new TileWeight();
			tw.name = key;
			tw.weightRangeLow = totalWeightSecondHalf;
			totalWeightSecondHalf += weight;
			tw.weightRangeHigh = totalWeightSecondHalf;
			tileWeightsSecondHalf.Add(tw);
		}
		
		rightCenterWeightBound = totalWeight;
		rightCenterWeightBoundSecondHalf = totalWeightSecondHalf;
		foreach(string key in randomTiles.Keys) {
			Dictionary<string, object> tileInfo = (Dictionary<string, object>)randomTiles[key];
			if(!(bool)tileInfo["EnterRightOnly"]) continue;
			
			int weight = (int)NumberConverter.Convert(tileInfo["Weight"], typeof(int));
			TileWeight tw = new TileWeight();
			tw.name = key;
			tw.weightRangeLow = totalWeight;
			totalWeight += weight;
			tw.weightRangeHigh = totalWeight;
			tileWeights.Add(tw);
			
			if(tileInfo.ContainsKey("WeightSecondHalf")) {
				weight = (int)NumberConverter.Convert(tileInfo["WeightSecondHalf"], typeof(int));
			}
			tw = new TileWeight();
			tw.name = key;
			tw.weightRangeLow = totalWeightSecondHalf;
			totalWeightSecondHalf += weight;
			tw.weightRangeHigh = totalWeightSecondHalf;
			tileWeightsSecondHalf.Add(tw);
		}
		
		
	}
	
	
	/// <summary>
	/// Clears the recorded tags and switches BuildTile back to generating tiles instead of
	/// replaying them.
	/// </summary>
	public void ResetTileList() {
		readTilesFromList = false;
		tileList = new List<int>();
	}
	
	void Update()
	{
		tilesSinceLastTurn = 0;
		roadCounter = 100;
		if(player == null)
		{
			player = PlayerController.GetInstance;
			playerTransform = player.transform;
			powerupMgr = PowerupManager.instance;
		}
		// In the main menu the track keeps advancing even before startGame, with straights forced.
		// Outside the menu a dead or unstarted player stops all generation.
		if(gameHud.inMainMenu) {
			forceStraights = 2;
		} else if(player.dead || !startGame) return;
		
		UpdateTileProbabilities();
		
		playerTransform = player.transform;
		
		if(!tutorial) tileWeightMgr.SetDictionaries();

		// Tiles are 10 units apart, so a drift of more than 5 units means the player has crossed
		// into the next tile. The x and z axes are tested separately, so a frame past both limits
		// generates twice.
		if(Mathf.Abs(playerTransform.position.x - currentTileCenter.x) > 5)
		{
			// Once the finish tile has been built, no more rows are generated; the grid only keeps
			// being checked.
			if(!doneFinish) {
				GenerateTileMap();
			}
			
			player.lastTripTile = null;
		}
		
		if(Mathf.Abs(playerTransform.position.z - currentTileCenter.z) > 5)
		{
			if(!doneFinish) {
				GenerateTileMap();
			}
			
			player.lastTripTile = null;
		}
		
		// The player must always have a current path tile and a next tile. If either is missing,
		// the grid is logged and the run ends.
		if(currentTile == null || nextTile == null || !currentTile.pathTile)
		{
			UtilScript.Log(System.Environment.StackTrace);
			
			UtilScript.Log("Game over 1: in update function");
			UtilScript.Log("tile map:\n "+PrintTileMap());
			UtilScript.Log("Current tile "+currentTile.name+" of type "+currentTile.currentType+" at position "+currentTileCenter+" and player is at "+playerTransform.position);
			UtilScript.Log("Last 3 player movements: "+player.lastMovement1+", "+player.lastMovement2 +", "+player.lastMovement3);
			player.GameOver(false);
		}
		
	}
	
	/// <summary>
	/// Only sets the milestone marker to 500 while the player is under 500 distance.
	/// </summary>
	private void UpdateTileProbabilities() {
		float playerDistance = player.Distance;
		if(playerDistance < 500 && lastDistanceMilestone != 500) {
			lastDistanceMilestone = 500;
		}
	}
	
	public void LoadTiles()
	{
		return;
	}
	
	/// <summary>
	/// Column 3, rows 1 to 6, take the first six start path tiles, so startPathTiles must hold at
	/// least six. The current tile centre is row 1's position.
	/// </summary>
	private void InitializeTileMap()
	{
		Tile[] startTiles = startTileGroup.GetComponent<DisableStart>().startPathTiles;
		
		for(int i = 0; i < 6; i++)
		{
			tileMap[3,i+1] = startTiles[i];
		}
		
		currentTileCenter = tileMap[3,1].transform.position;
		currentTile = tileMap[3,1];
		nextTile = tileMap[3,2];
		
	}
	
	/// <summary>
	/// Maps the player's yaw to a heading in 90 degree sectors centred on 0, 90, 180 and 270. For
	/// example, yaw 100 gives R and yaw 320 gives F.
	/// </summary>
	Direction GetCurrentDirection()
	{
		float yRot = playerTransform.rotation.eulerAngles.y % 360;
		
		if(yRot < 45 || yRot >= 315)
			return Direction.F;
		else if(yRot < 135)
			return Direction.R;
		else if(yRot < 225)
			return Direction.B;
		else if(yRot < 315)
			return Direction.L;
		else
			UtilScript.Log("Something odd happened in Get Current Direction");
		
		
		return Direction.B;
	}
	
	
	/// <summary>
	/// Advances the track by one row. It shifts the grid back, builds the new row 6 outward from
	/// the path column, refreshes currentTile and nextTile, then wakes physics and tilts the middle
	/// columns. Does nothing when nextTile is null.
	/// </summary>
	public void GenerateTileMap()
	{
		if(nextTile == null)
		{
			return;
		}

		Tile createdTile = null;

		powerupCounter++;
		mountCounter++;
		roadCounter--;

		tilesSinceLastTurn++;
		straightCounter++;
		
		ShiftTileMap();
		
		int pathColumn;
		// Finds the first column in row 5 whose tile is a path tile with a forward exit. If none
		// is found, pathColumn ends at 7.
		for(pathColumn = 0; pathColumn <= 6; pathColumn++)
		{
			if(tileMap[pathColumn, 5] != null && tileMap[pathColumn, 5].exitForward && tileMap[pathColumn, 5].pathTile)
			{
				break;
			}
		}
		
		int i;
		// The pathColumn <= 6 test comes first, so a failed search never indexes column 7.
		if(pathColumn <= 6 && tileMap[pathColumn, 5].exitForward)//Bring in path tiles
		{
			i = pathColumn;
			// The new tile sits (pathColumn - 3) * 10 units to the side and 50 units ahead of the
			// new row-1 centre, which is five rows of 10. Entrance 0 means it is entered from
			// behind.
			tileMap[i,6] = createdTile = BuildTile((pathColumn-3) * 10, 0, 50, tileMap[i,5], 0);
			while(i != 5)
			{
				if(tileMap[i, 6] != null && tileMap[i,6].exitRight && tileMap[i,6].pathTile)
				{
					// C# evaluates the array index before the right-hand side, so i is already the
					// new column here. The offset uses that column, and prevTile is the tile just
					// to its left, entered from 90 degrees. The walk stops at column 5.
					tileMap[++i, 6] = BuildTile(((i-3) * 10), 0, 50, tileMap[i-1, 6], 90);
						
				}
				else
				{
					i++;
				}
			}
			
			i = pathColumn;
			while(i != 1)
			{
				if(tileMap[i, 6] != null && tileMap[i,6].exitLeft && tileMap[i,6].pathTile)
				{
					// Mirror of the rightward walk: i is already decremented, so the tile to the
					// right is the predecessor, entered at 270 degrees. The walk stops at column
					// 1.
					tileMap[--i, 6] = BuildTile(((i-3) * 10), 0, 50, tileMap[i+1, 6], 270);
				}
				else
				{
					i--;
				}
			}
		}

		nextTile = tileMap[3,2];
		currentTile = tileMap[3,1];
		
		// Clears the truck block once the current tile's counter has run out.
		if(currentTile.tCounter <= 0)
			preventTruck = false;
		
		// Same check as in Update, but here the game is frozen through timeScale instead of ending
		// the run.
		if(currentTile == null || nextTile == null || !currentTile.pathTile) {
			UtilScript.Log(System.Environment.StackTrace);
			
			UtilScript.Log("Game over 2: in GenerateTileMap function");
			UtilScript.Log("tile map:\n "+PrintTileMap());
			UtilScript.Log("Current tile "+currentTile.name+" of type "+currentTile.currentType+" at position "+currentTileCenter+" and player is at "+playerTransform.position);
			UtilScript.Log("Last 3 player movements: "+player.lastMovement1+", "+player.lastMovement2 +", "+player.lastMovement3);
			Time.timeScale = 0;
		}
		
		ActivatePhysicOnsTile(currentTile);
		
		// A pending tile change puts the player on the roof floor level and clears the ramp flag,
		// once only.
		if(nextTileChange)
		{
			player.floor = GameValues.roofFloor;
			player.ramp = false;
			
			nextTileChange = false;
		}
		
		
		foreach(TileAccessory ta in currentTile.accessoryList)
		{
			foreach(Rigidbody body in ta.rigidBodies)
			{
				body.isKinematic = true;
				body.useGravity = true;
			}
			foreach(Collider bodyCollider in ta.colliders)
			{
				bodyCollider.enabled = true;
			}
		}
		
		int j;
		// Only columns 2 to 4 and rows 1 to 6 are tilted. Each tile gets its row index and the run
		// speed.
		for(j = 2; j < 5; j++)
		{
			for(int k = 1; k < 7; k++)
			{
				if(tileMap[j,k])
				{
					tileMap[j,k].Tilt(k, player.runSpeed);	
				}
			}
		}
	}
	
	public void RotateTile(Tile tile, Direction direction)
	{

	}
	
	/// <summary>
	/// Shifts the grid by one row and refreshes nextTile, always returning true.
	/// </summary>
	private bool ScanForExit()
	{
		nextTile = tileMap[3,2];
		ShiftTileMap();
		for(int j = 0; j <= 6; j++)
		{
			if(tileMap[j, 5] != null && tileMap[j, 5].exitForward)
			{
				break;
			} 	
		}
		nextTile = tileMap[3,2];
		return true;
	}
	
	/// <summary>
	/// Switches a tile's rigidbodies to physics-driven and enables its colliders, except those
	/// named "Ring" or containing "ShortFence". Colliders of every non-null accessory are enabled
	/// as well.
	/// </summary>
	void ActivatePhysicOnsTile(Tile target)
	{
		if(target.rigidBodies.Count > 0)
		{
			foreach(Rigidbody body in target.rigidBodies)
			{
				body.isKinematic = false;
			}
		}
		if(target.colliders.Count > 0)
		{
			foreach(Collider bodyCollider in target.colliders)
			{
				if(bodyCollider.name != "Ring" && !bodyCollider.name.Contains("ShortFence") )
				{
					bodyCollider.enabled = true;
				}
			}
		}
		foreach(TileAccessory ta in target.accessoryList)
		{
			if(ta != null && ta.colliders.Count > 0)
			foreach(Collider bodyCollider in ta.colliders)
			{
				bodyCollider.enabled = true;
			}
		}
	
	}
	
	/// <summary>
	/// Drops the oldest row and moves each row back by one. Non-start tiles in row 0, and the side
	/// tiles beside the current tile at columns 2 and 4 of row 1, are returned to the pool first.
	/// Start tiles in row 0 are not returned to the pool; the shift only drops the grid's reference
	/// to them. Row 6 is left empty for GenerateTileMap, and tileMap[3,1] must be non-null
	/// afterwards.
	/// </summary>
	private void ShiftTileMap()
	{
		if(!startGame && !gameHud.inMainMenu) return;
		
		int x;
		int z;
		for(x = 0; x <= 6; x++)
		{
			for(z = 0; z < 1; z++)
			{
				if(tileMap[x, z] != null)
				{
					if(!tileMap[x, z].startTile)
					{
						poolMgr.ResetTile(tileMap[x, z], this);
						tileMap[x, z] = null;
					}
				}
			}
			// Inside the column loop but only acts on the first pass, since both cells are null
			// after it.
			if(tileMap[2, 1] != null)
			{
				poolMgr.ResetTile(tileMap[2, 1], this);
				tileMap[2, 1] = null;
			}
			
			if(tileMap[4, 1] != null)
			{
				poolMgr.ResetTile(tileMap[4, 1], this);
				tileMap[4, 1] = null;
			}
		}
			
	
		for(z = 0; z < 6; z++)
		{
			tileMap[0, z] = tileMap[0, z+1];
			tileMap[1, z] = tileMap[1, z+1];
			tileMap[2, z] = tileMap[2, z+1];
			tileMap[3, z] = tileMap[3, z+1];
			tileMap[4, z] = tileMap[4, z+1];
			tileMap[5, z] = tileMap[5, z+1];
			tileMap[6, z] = tileMap[6, z+1];
		}
		
		for(x = 0; x <= 6; x++)
		{
			tileMap[x, 6] = null;
		}
		
		// Moves the reference point to the new current tile, which is what the distance checks in
		// Update and the offsets in BuildTile measure from.
		currentTileCenter = tileMap[3,1].transform.position;
	}
	
	private Tile GetTileFromPool(Vector3 newLocation, Tile.TileFormat type = Tile.TileFormat.any, string targetName = "", bool allowTurns = true, bool prevTileWasObstacle = false, Dictionary<string, object> objectLocations = null, bool addCheckpoint = false)
	{
		// Adds a checkpoint to straight tiles once (Distance + 60) / 500 exceeds checkpointNumber.
		// For example, at distance 441 with checkpointNumber 1, 501 / 500 is about 1.002, so a
		// checkpoint is added and the next one needs distance over 940. At most one checkpoint is
		// added per call.
		if(!gameHud.inMainMenu && type == Tile.TileFormat.straight && ((player.Distance+60) / 500f) > checkpointNumber) {
			checkpointNumber++;
			addCheckpoint = true;
		}
		return poolMgr.GetTileFromPool(newLocation, currentTileSet, prevTileWasObstacle, type, targetName, allowTurns, false, objectLocations, addCheckpoint);
	}
	
	/// <summary>
	/// Chooses and places one tile at the given offset from the current centre. The order of
	/// precedence is: main menu straights, the single finish tile, then either replayed tags or
	/// (finish run-up straights, spacers, forced chains, weighted random draws). After that it
	/// attaches a wax ring group and any pending powerup.
	/// </summary>
	private Tile BuildTile(float xOffset, float yOffset, float zOffset, Tile prevTile, int entrance = -1)
	{
		// Latches once the player passes half the track length. From then on the second-half
		// weight table is used.
		if(!passedHalf && player.Distance > player.trackLength * 0.5) {
			passedHalf = true;
		}
		
		bool spacerAdded = false;
		
		Vector3 tileLocation = new Vector3(currentTileCenter.x + xOffset, currentTileCenter.y + yOffset, currentTileCenter.z + zOffset);
		Tile createdTile = null;
		Dictionary<string, object> tileInfo = null;
		
		if(readTilesFromList) {
			if(gameHud.inMainMenu) {
				// Main menu, always spawn straights
				createdTile = GetTileFromPool(tileLocation, Tile.TileFormat.straight, string.Empty, false, prevTile.obstacle);
			} else if(player.Distance > player.trackLength - 60 && !doneFinish) {
				doneFinish = true;
				createdTile = GetTileFromPool(tileLocation, Tile.TileFormat.finish, string.Empty, false, true);
				foreach(Collider c in createdTile.colliders) {
					c.enabled = true;
				}
			} else if(currTileToRead >= tilesToRead.Length) {
				PrintTileArrayDebugInfo();
				player.GameOver(true);
				createdTile = GetTileFromPool(tileLocation, Tile.TileFormat.straight, string.Empty, false, true);
			} else if(tilesToRead[currTileToRead] == 0 || !tileTags.ContainsKey(tilesToRead[currTileToRead].ToString())) {
				currTileToRead++;
				createdTile = GetTileFromPool(tileLocation, Tile.TileFormat.straight, string.Empty, false, true);
				spacerAdded = true;
			} else {
				string tileName = tileTags[tilesToRead[currTileToRead].ToString()].ToString();
				if(randomTiles.ContainsKey(tileName)) {
					currTileToRead++;
					tileInfo = (Dictionary<string, object>)randomTiles[tileName];
					createdTile = GetTileFromPool(tileLocation, Tile.TileFormat.straight, string.Empty, false, true, (Dictionary<string, object>)tileInfo["Objects"]);
				} else if(forcedTiles.ContainsKey(tileName)) {
					currTileToRead++;
					tileInfo = (Dictionary<string, object>)forcedTiles[tileName];
					createdTile = GetTileFromPool(tileLocation, Tile.TileFormat.straight, string.Empty, false, true, (Dictionary<string, object>)tileInfo["Objects"]);
				} else {
					// Read a bad tile, add a straight and move on in the read array.
					currTileToRead++;
					createdTile = GetTileFromPool(tileLocation, Tile.TileFormat.straight, string.Empty, false, true);
				}
			}
		} else {
			if(gameHud.inMainMenu) {
				// Main menu, always spawn straights
				createdTile = GetTileFromPool(tileLocation, Tile.TileFormat.straight, string.Empty, false, prevTile.obstacle);
			} else if(player.Distance > player.trackLength - 60 && !doneFinish) {
				doneFinish = true;
				createdTile = GetTileFromPool(tileLocation, Tile.TileFormat.finish, string.Empty, false, true);
				foreach(Collider c in createdTile.colliders) {
					c.enabled = true;
				}
			} else if(player.Distance > player.trackLength - 90) {
				tileList.Add(0);
				createdTile = GetTileFromPool(tileLocation, Tile.TileFormat.straight, string.Empty, false, true);
			} else if(numTilesToForce <= 0) {
				if(needSpacer) {
					tileList.Add(0);
					createdTile = GetTileFromPool(tileLocation, Tile.TileFormat.straight, string.Empty, false, true);
					needSpacer = false;
					spacerAdded = true;
				} else {
					numTilesToForce = 0;
					// Walks the random tiles and takes the first one whose range holds the draw. A
					// tile not found in the table keeps the empty range [0,0) and can never match.
					int weightVal = GetRandomWeightVal();
					foreach(string tileName in randomTiles.Keys) {
						tileInfo = (Dictionary<string, object>)randomTiles[tileName];
						TileWeight tw = new TileWeight();
						tw.weightRangeLow = 0;
						tw.weightRangeHigh = 0;
						if(passedHalf && !ignoreSecondHalfWeights) {
							print("USING SECOND HALF WEIGHTS!!!");
							foreach(TileWeight twToFind in tileWeightsSecondHalf) {
								if(twToFind.name == tileName) {
									tw = twToFind;
								}
							}
						} else {
							foreach(TileWeight twToFind in tileWeights) {
								if(twToFind.name == tileName) {
									tw = twToFind;
								}
							}
						}
						
						if(weightVal >= tw.weightRangeLow && weightVal < tw.weightRangeHigh) {
							tileList.Add((int)NumberConverter.Convert(tileTags[tileName], typeof(int)));
							createdTile = GetTileFromPool(tileLocation, Tile.TileFormat.straight, string.Empty, false, true, (Dictionary<string, object>)tileInfo["Objects"]);
							
							// A tile with a follow-up starts a forced chain of NumTilesToForce
							// tiles, default 1. Otherwise its exits limit the next draw and a
							// spacer straight follows.
							if(tileInfo.ContainsKey("ForceNextTile")) {
								tileToForce = (string)tileInfo["ForceNextTile"];
								numTilesToForce = 1;								
								if(tileInfo.ContainsKey("NumTilesToForce")) {
									object ntf = NumberConverter.Convert(tileInfo["NumTilesToForce"], typeof(int));
									numTilesToForce = (int)ntf;
								}
							} else {
								if(tileInfo.ContainsKey("MyExits")) {
									currentExits = new List<int>();
									foreach(object o in ((List<object>)tileInfo["MyExits"])) {
										object ob = NumberConverter.Convert(o, typeof(int));
										if(ob != null) {
											currentExits.Add((int)(ob));
										}
									}
								}
								needSpacer = true;
							}
							
							break;
						}
					}
				}
			} else {
				// Forced tiles count down one per call. Only when the chain ends does the last
				// forced tile decide whether to chain again or to update the exits and require a
				// spacer.
				numTilesToForce--;
				if(forcedTiles.ContainsKey(tileToForce)) {				
					tileInfo = (Dictionary<string, object>)forcedTiles[tileToForce];
					tileList.Add((int)NumberConverter.Convert(tileTags[tileToForce], typeof(int)));
					createdTile = GetTileFromPool(tileLocation, Tile.TileFormat.straight, string.Empty, false, true, (Dictionary<string, object>)tileInfo["Objects"]);
					
					if(numTilesToForce <= 0) {
						if(tileInfo.ContainsKey("ForceNextTile")) {
							tileToForce = (string)tileInfo["ForceNextTile"];
							numTilesToForce = 1;								
							if(tileInfo.ContainsKey("NumTilesToForce")) {
								object ntf = NumberConverter.Convert(tileInfo["NumTilesToForce"], typeof(int));
								numTilesToForce = (int)ntf;
							}
						} else {
							if(tileInfo.ContainsKey("MyExits")) {
								currentExits = new List<int>();
								foreach(object o in ((List<object>)tileInfo["MyExits"])) {
									object ob = NumberConverter.Convert(o, typeof(int));
									if(ob != null) {
										currentExits.Add((int)(ob));
									}
								}
							}
							needSpacer = true;
						}
					}
				} else {
					//Either a mispelling of the tile name or the key isnt present to know it, just add a generic straight.
					tileList.Add(0);
					createdTile = GetTileFromPool(tileLocation, Tile.TileFormat.straight, string.Empty, false, true);
				}
			}
			
			// Covers a random draw that matched no tile, so BuildTile never returns null on this
			// path.
			if(createdTile == null) {
				tileList.Add(0);
				createdTile = GetTileFromPool(tileLocation, Tile.TileFormat.straight, string.Empty, false, true);
			} 
		}
		
		// Within 100 units of the end, the tile's rail start is disabled and its physics are woken
		// at once.
		if(player.Distance > player.trackLength - 100) {
			createdTile.DisableRailStart();
			ActivatePhysicOnsTile(createdTile);
		}
		
		createdTile.gameObject.active = true;
		createdTile.transform.parent = tiles;
		
		if(gameHud.inMainMenu) {
			return createdTile;
		}
		
		// A wax-active entry must also carry WaxArc, WaxHigh and WaxShift. The ring group is
		// turned 90 degrees about Y, laid out as jump-only if WaxArc is set, otherwise high if
		// WaxHigh is set, and then shifted.
		if(tileInfo != null && (bool)tileInfo["WaxActive"]) {
			RingGroup rg = poolMgr.GetRingGroupFromPool();
			createdTile.ringGroup = rg;
			rg.transform.parent = createdTile.transform;
			rg.transform.localPosition = createdTile.originalRingPos;
			
			Quaternion rot = Quaternion.identity;
			rot.eulerAngles = new Vector3(0, 90, 0);
			rg.transform.localRotation = rot;
			
			rg.On();
			
			if((bool)tileInfo["WaxArc"]) {
				rg.ApplyLayout(RingGroup.RingLayout.OnlyJump);
			} else if((bool)tileInfo["WaxHigh"]) {
				rg.ApplyLayout(RingGroup.RingLayout.High);
			}
			
			object shift = NumberConverter.Convert(tileInfo["WaxShift"], typeof(int));
			createdTile.ringGroup.ApplyShift(createdTile, (int)shift);
		}
		
		// A pending powerup is placed on the next tile built and then cleared, so each one is used
		// once.
		if(powerupToAdd != null) {
			powerupToAdd.AddToScene(createdTile, entrance);
			powerupToAdd = null;
		}
		
		return createdTile;
	}
	
	/// <summary>
	/// Limits the random draw to the block that fits the last exits. 0 allows any tile; -2 together
	/// with 2 allows only centre tiles; -2 alone allows left and centre; anything else allows
	/// centre and right. With the SortTiles example, -2 alone gives 0 to 4, since Random.Range on
	/// ints excludes the maximum.
	/// </summary>
	private int GetRandomWeightVal() {
		int r = 0;
		if(currentExits.Contains(0)) {
			if(passedHalf && !ignoreSecondHalfWeights) {
				r = Random.Range(0, totalWeightSecondHalf);
			} else {
				r = Random.Range(0, totalWeight);
			}
		} else if(currentExits.Contains(-2) && currentExits.Contains(2)) {
			if(passedHalf && !ignoreSecondHalfWeights) {
				r = Random.Range(leftCenterWeightBoundSecondHalf, rightCenterWeightBoundSecondHalf);
			} else {
				r = Random.Range(leftCenterWeightBound, rightCenterWeightBound);
			}
		} else if(currentExits.Contains(-2)) {
			if(passedHalf && !ignoreSecondHalfWeights) {
				r = Random.Range(0, rightCenterWeightBoundSecondHalf);
			} else {
				r = Random.Range(0, rightCenterWeightBound);
			}
		} else if(passedHalf && !ignoreSecondHalfWeights) {
			r = Random.Range(leftCenterWeightBoundSecondHalf, totalWeightSecondHalf);
		} else {
			r = Random.Range(leftCenterWeightBound, totalWeight);
		}
		return r;
	}
	
	/// <summary>
	/// Stores the friend name for a tombstone only outside the main menu and reports whether it was
	/// stored.
	/// </summary>
	public bool ShowTombstone(string friendName)
	{
		if(!gameHud.inMainMenu) {
			tombstoneName = friendName;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Pending while a name is waiting to be placed or a tombstone is still active.
	/// </summary>
	public bool TombstonePending()
	{
		if((tombstoneName != null && tombstoneName.Length > 0) || (tombstone && tombstone.IsActive()))
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Road and Yard tiles use the road and yard floor; every other set, including the terrain
	/// sets, uses the roof floor.
	/// </summary>
	public float GetFloorForTile(Tile aTile)
	{
		if(aTile.myTileSet == TileSet.Road || aTile.myTileSet == TileSet.Yard)
			return GameValues.roadYardFloor;
		else
			return GameValues.roofFloor;
	}
	
	/// <summary>
	/// Carries the ring counters on from prevTile and decides the layout for the new tile. A run of
	/// more than 4 ring tiles breaks. After a tile without wax, rings wait until the gap reaches
	/// tileWeightMgr.noRings. A roof-to-road transition gets no rings and no powerup. Slide and
	/// yard stumble-centre tiles drop jump rings, and tiles with accessories keep only jump rings.
	/// Finally it updates ringLength and ringCounter for the next call.
	/// </summary>
	private RingGroup.RingLayout GetRingLayoutToAdd(Tile createdTile, Tile prevTile) {
		bool shouldAddRings = createdTile.ringLayout != RingGroup.RingLayout.NoRings;
		if(!shouldAddRings && !createdTile.pathTile) {
			return RingGroup.RingLayout.NoRings;
		}
		
		createdTile.ringCounter = prevTile.ringCounter;
		createdTile.ringLength = prevTile.ringLength;
		
		bool tileTooLongForRings = false;
		if(shouldAddRings && createdTile.ringLength > 4) {
			createdTile.ringLength = 0;
			shouldAddRings = false;
			tileTooLongForRings = true;
		}
		
		bool previousTileHasWax = false;
		if(prevTile) {
			if(prevTile.ringGroup && prevTile.ringGroup.on) {
				previousTileHasWax = true;
			}
			if(prevTile.jumpRingGroup && prevTile.jumpRingGroup.on) {
				previousTileHasWax = true;
			}
		}
		
		if(prevTile && !previousTileHasWax) {
			if(createdTile.ringCounter < tileWeightMgr.noRings) {
				createdTile.ringLength = 0;
				shouldAddRings = false;
			} else if(createdTile.ringLayout != RingGroup.RingLayout.NoRings) {
				shouldAddRings = true;
			}
		} else if(!tileTooLongForRings && createdTile.ringLayout != RingGroup.RingLayout.NoRings) {
			shouldAddRings = true;
		}
		
		if(prevTile && prevTile.myTileSet == TileSet.Roof && createdTile.myTileSet == TileSet.Road) {
			shouldAddRings = false;
			createdTile.forbidPowerUp = true;
		}
		
		RingGroup.RingLayout ringLayoutToAssign = createdTile.ringLayout;
		if(!shouldAddRings) {
			ringLayoutToAssign = RingGroup.RingLayout.NoRings;
		}
		
		bool tileIsYardSlide = createdTile.currentType == Tile.TileType.SlideAvoidDeath;
		bool tileIsYardTurnRight = createdTile.myTileSet == TileSet.Yard && createdTile.currentType == Tile.TileType.StumbleCenter;
		bool ysTurnWithObjs = false;
		// FlatAndJump is reduced to flat only, while a jump-only layout on these tiles becomes no
		// rings.
		if((tileIsYardSlide || (tileIsYardTurnRight && !ysTurnWithObjs)) && RingGroup.RingLayoutIncludesJump(ringLayoutToAssign)) {
			if(ringLayoutToAssign == RingGroup.RingLayout.FlatAndJump) {
				ringLayoutToAssign = RingGroup.RingLayout.OnlyFlat;
			} else if(ringLayoutToAssign == RingGroup.RingLayout.OnlyJump) {
				shouldAddRings = false;
				ringLayoutToAssign = RingGroup.RingLayout.NoRings;
			}
		} else if(createdTile.accessoryList.Count > 0 && ringLayoutToAssign == RingGroup.RingLayout.FlatAndJump) {
			ringLayoutToAssign = RingGroup.RingLayout.OnlyJump;
		}
		
		// Placing rings extends the run and resets the gap; skipping them does the opposite, so
		// the two counters never grow together.
		if(shouldAddRings) {
			createdTile.ringLength++;
			createdTile.ringCounter = 0;
		} else {
			createdTile.ringLength = 0;
			createdTile.ringCounter++;
		}
		return ringLayoutToAssign;
	}
	
	
	/// <summary>
	/// Draws the grid with row 6 at the top: X is empty, O an obstacle path tile, T a turn or a
	/// non-path tile, S any other path tile.
	/// </summary>
	public string PrintTileMap()
	{
		string tileMapString = string.Empty;
		for(int z = 6; z >= 0; z--)
		{
			for(int x = 0; x <= 6; x++)
			{
				if(tileMap[x, z] != null)
				{
					if(tileMap[x,z].pathTile)
					{
						if(tileMap[x,z].obstacle)
						{
							tileMapString += "O";
						}
						else if(tileMap[x,z].turn)
						{
							tileMapString += "T";
						}
						else
						{
							tileMapString += "S";
						}
					}
					else
					{
						tileMapString += "T";
					}
				}
				else
				{
					tileMapString += "X";
				}
			}
			tileMapString += '\n';
		}
		return tileMapString;
	}
	
	/// <summary>
	/// Logs each cell's tile name, or NULL, in the same layout as PrintTileMap.
	/// </summary>
	private void PrintTileNames()
	{
		string tileMapString = string.Empty;
		for(int z = 6; z >= 0; z--)
		{
			for(int x = 0; x <= 6; x++)
			{
				if(tileMap[x, z] != null)
				{
					tileMapString += tileMap[x,z].name + "  \t";
				}
				else
				{
					tileMapString += "NULL  \t";
				}
			}
			tileMapString += '\n';
		}
		UtilScript.Log(tileMapString);
	}
	
	/// <summary>
	/// Counts the four exit flags, so the result is 0 to 4.
	/// </summary>
	private int CountExits(Tile tile)
	{
		int ret = 0;
		if(tile.exitBack)
		{
			ret++;
		}
		if(tile.exitLeft)
		{
			ret++;
		}
		if(tile.exitForward)
		{
			ret++;
		}
		if(tile.exitRight)
		{
			ret++;
		}
		return ret;
	}
	
	/// <summary>
	/// Logs the track length, read position and full tag array. BuildTile calls it when the replay
	/// runs past the end of the array.
	/// </summary>
	private void PrintTileArrayDebugInfo() {
		string debugInfo = "=======TILE ARRAY DEBUG INFO=========";
		debugInfo += "\ntrack length is "+player.trackLength;
		debugInfo += "\ncurrTileToRead value is "+currTileToRead;
		debugInfo += "\ntile array length is "+tilesToRead.Length;
		debugInfo += "\n[";
		foreach(int val in tilesToRead) {
			debugInfo += val.ToString()+", ";
		}
		debugInfo += "]\n";
		debugInfo += "=======END TILE ARRAY DEBUG INFO=======";
		Debug.Log(debugInfo);
	}
}
