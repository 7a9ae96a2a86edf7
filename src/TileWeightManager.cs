/*
 * Builds weighted lookup arrays in which each tile or tile type appears once per unit of its
 * weight, so a uniform random index picks it in proportion to that weight. It also chooses which
 * weight set is active from the run distance and the current tile set. SetDictionaries picks a
 * variables and weights pair from FetchTileWeights and hands it to LoadDictionary. LoadDictionary
 * copies the tuning values into the instance fields, then rebuilds the static category box through
 * InitializeTileProbabilities for road, roof and yard. GetTile then samples that static box,
 * rejecting types the caller's state forbids, and returns a Tile.BuildInfo. The boxes are static
 * and shared, while the references SetDictionaries and LoadDictionary need are only assigned in
 * Start.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TileWeightManager : MonoBehaviour
{
	private TilePoolManager poolMgr;
	
	// Generates a prbability box for each dictionary key
	public static Dictionary< TileGenerator.TileSet, Dictionary< Tile.TileType, Tile[] > > tileSetToTileArrays;
	
	/// <summary>
	/// Weight dictionary from the most recent InitializeTileProbabilities call; it holds a
	/// reference to the caller's dictionary, not a copy.
	/// </summary>
	public static Dictionary< Tile.TileType, int > categoryProbabilities;
	/// <summary>
	/// Each weighted type is repeated by its weight, followed by one trailing Straight. For
	/// example, weights {Turn:2, CarRow:1} give [Turn, Turn, CarRow, Straight].
	/// </summary>
	static Tile.TileType[] categoryBox;
	/// <summary>
	/// Sum of all weights in categoryProbabilities; the index of the trailing Straight slot in
	/// categoryBox.
	/// </summary>
	static int totalCategoryCount;
	
	TileGenerator tileGenerator;
	PlayerController player;
	FetchTileWeights fetchWeights;
	/// <summary>
	/// The attribute covers every field in this declaration. LoadDictionary overwrites these values
	/// from the variables dictionary, and the defaults here hold only until the first load.
	/// </summary>
	[HideInInspector]
	public int turnMax = 8,
            minStraight = 8,
            powerupsPer1000m = 1,
            wadsOfCashPerMillion = 100,
            bucketsOfCashPerMillion = 1,
            minDistBeforePwrUp = 12,
            maxDistBeforePwrUp = 750,
            mountsPer1000m = 1,
			minDistBeforeMount = 12,
            ringBalance = 50,
            noRings = 7;	
	/// <summary>
	/// Distance band of the last loaded weights (0, 250, and so on up to 5000). The value -1 means
	/// nothing has been loaded yet, and LoadDictionary treats it as 0.
	/// </summary>
	public static int currentDictionary = -1;
	/// <summary>
	/// Track which off-road weight set is loaded, so it is loaded once on entry and road weights
	/// are reloaded on return to Road.
	/// </summary>
	bool yardWeights;
	bool roofWeights;
	
	public static TileWeightManager _instance;
	
	public void Awake()
	{
		_instance = this;
	}
	
	/// <summary>
	/// These references are used by SetDictionaries and LoadDictionary; poolMgr must be set before
	/// any LoadDictionary call, or the tile lists cannot be read.
	/// </summary>
	public void Start()
	{
		poolMgr = TilePoolManager.GetInstance;
		tileGenerator = TileGenerator.GetInstance;
		player = PlayerController.GetInstance;
		fetchWeights = FetchTileWeights.GetInstance;
	}

	/// <summary>
	/// Called once per tile set on each load with the same weights. categoryBox and
	/// totalCategoryCount are static and rebuilt on every call, so the last call determines them.
	/// Per-set tile arrays are only added for types not yet present.
	/// </summary>
	public static void InitializeTileProbabilities( List<Tile> tiles, Dictionary< Tile.TileType, int > newDict, TileGenerator.TileSet tileSet )
	{
		categoryProbabilities = newDict;
		totalCategoryCount = 0;
	
		if( tileSetToTileArrays == null )
			tileSetToTileArrays = new Dictionary< TileGenerator.TileSet, Dictionary<Tile.TileType, Tile[]> >();
		
		if( !tileSetToTileArrays.ContainsKey( tileSet ) )
		{
			tileSetToTileArrays.Add( tileSet, new Dictionary<Tile.TileType, Tile[]>() );	
		}
		
		// A type with no matching tiles gets a one-slot array holding null, because the box length
		// is count+1.
		foreach (Tile.TileType type in Enum.GetValues(typeof(Tile.TileType)))
		{
			if( !tileSetToTileArrays[tileSet].ContainsKey( type ) )
			{
				tileSetToTileArrays[tileSet].Add(type,GenerateProbabilityBox(tiles, type));	
			}
			
		}
		
		foreach( KeyValuePair<Tile.TileType,int> pair in categoryProbabilities )
		{
			totalCategoryCount += pair.Value;
		}
		// The extra slot keeps the box from ever being empty. With all weights at zero it is just
		// [Straight], which GetTile rejects on every draw until it falls back.
		categoryBox = new Tile.TileType[totalCategoryCount+1];
		
		int totalTimesAdded = 0;
		
		// Fills contiguous runs. With {Turn:2, CarRow:1}, Turn fills slots 0 and 1, CarRow fills
		// slot 2, and totalTimesAdded ends at 3.
		foreach( KeyValuePair<Tile.TileType,int> pair in categoryProbabilities )
		{
			int times = pair.Value;
			int i = 0;
			for( ; i < times; ++i )
			{
				categoryBox[ totalTimesAdded + i] = pair.Key;
			}
			totalTimesAdded += i;
		}
		
		// The last slot always holds Straight, whatever the weights are.
		categoryBox[totalCategoryCount] = Tile.TileType.Straight;
	}
	/// <summary>
	/// Resets each matching tile's currentProbability to its base probability, then repeats the
	/// tile that many times. Tiles A(p=3) and B(p=1) give [A, A, A, B, null]; the final slot from
	/// count+1 stays null.
	/// </summary>
	private static Tile[] GenerateProbabilityBox( List<Tile> tiles, Tile.TileType type )
	{
		Tile[] probabilityBox = null;
		List<Tile> tilesOfType = new List<Tile>();
		//Count of total probably
		int count = 0;
		
		foreach( Tile t in tiles )
		{
			if( t.myType == type )
			{
				t.currentProbability = t.probability;
				count += t.currentProbability;
				tilesOfType.Add( t );
			}
		}
		probabilityBox = new Tile[count+1];
		//Gets other tiles that match category
		int added = 0;
		foreach( Tile t in tilesOfType )
		{
			int timesToAdd = t.currentProbability;
			
			int i = 0;
			for( ; i < timesToAdd; ++i )
			{
				probabilityBox[added+i] = t;
			}
			added += i;
		}
		
		return probabilityBox;
	}
	
	/// <summary>
	/// For the any format, GetTile draws from categoryBox up to 51 times (attempts 0 through 50
	/// pass the check). It skips types the current state forbids and returns the first type that
	/// passes. Every other format maps straight to a fixed type.
	/// </summary>
	public static Tile.BuildInfo GetTile( TileGenerator.TileSet tileSet, Tile.TileFormat type = Tile.TileFormat.any, bool allowTurns = true, bool prevTileObstacle = false)
	{
		if( type == Tile.TileFormat.any )
		{
			int attempts = 0;
			int index;
			while(attempts++ <= 50)
			{
				index = UnityEngine.Random.Range(0, categoryBox.Length); 

				Tile.TileType tileType = categoryBox[index];
				
				// Transitions to roof or yard can only start from the road.
				if(tileSet != TileGenerator.TileSet.Road)
				{
					if(tileType == Tile.TileType.ToRoof || 
						tileType == Tile.TileType.ToYard)
						continue;
				}
				
				// Turns and both transitions all count as turns, so they are rejected whenever
				// allowTurns is false.
				if( tileType == Tile.TileType.Turn ||
					tileType == Tile.TileType.ToRoof ||
					tileType == Tile.TileType.ToYard )
					{
						if( !allowTurns ) continue;
					}
				
				// Exclude entries can sit in the weights but are never returned.
				if(tileType == Tile.TileType.Exclude)
					continue;
				
				// Transitions are only allowed while roadCounter is negative.
				if(tileType == Tile.TileType.ToRoof ||
					tileType == Tile.TileType.ToYard)
				{
					if(TileGenerator.GetInstance.roadCounter >= 0)
						continue;
				}
				
				// Death obstacles are held back on the road while preventTruck is set. Any
				// accepted tile clears the flag.
				if(tileType == Tile.TileType.JumpSlideAvoidDeath ||
					tileType == Tile.TileType.SlideAvoidDeath)
				{
					if(TileGenerator.GetInstance.currentTileSet == TileGenerator.TileSet.Road && TileGenerator.GetInstance.preventTruck)
						continue;
				}
				
				// A drawn Straight is always rejected, so from this path Straight comes only from
				// the stumble split below or from the fallback.
				if(tileType == Tile.TileType.Straight)
					continue;
				
				// if we get to here, we have a good tile
				TileGenerator.GetInstance.preventTruck = false;
				// A drawn stumble is re-rolled: values below 0.5 give Straight (50%), values below
				// 0.75 give StumbleSide (25%), and the rest give StumbleCenter (25%).
				if(tileType == Tile.TileType.StumbleCenter || tileType == Tile.TileType.StumbleSide || tileType == Tile.TileType.Straight )
				{
					float rand = UnityEngine.Random.value;
					if(rand < .5f)
						return new Tile.BuildInfo(Tile.TileType.Straight, tileSet);
					else if(rand < .75f)
						return new Tile.BuildInfo(Tile.TileType.StumbleSide, tileSet);
					else
						return new Tile.BuildInfo(Tile.TileType.StumbleCenter, tileSet);
				}
				else
				{
					return new Tile.BuildInfo(tileType, tileSet);
				}
			}
			// Reached after 51 rejected draws; it returns a plain Straight and still clears
			// preventTruck.
			TileGenerator.GetInstance.preventTruck = false;
			return new Tile.BuildInfo( Tile.TileType.Straight, tileSet );
		}
		else if( type == Tile.TileFormat.trench )
		{
			// A trench always yields a PitRow.
			return new Tile.BuildInfo( Tile.TileType.PitRow, tileSet  );
		}
		else if( type == Tile.TileFormat.straight )
		{
			// get straights to have a chance of being stumples
			if(UnityEngine.Random.value > .7 && tileSet == TileGenerator.TileSet.Road && TileGenerator.GetInstance.forceStraights <= 0 && 
				!TileGenerator.GetInstance.tutorial && !GameHud.GetInstance.inMainMenu) // never make stumbles until forceStraights is done
			{
				// Taken when Random.value exceeds 0.7, about 30% of the time, and only on the road
				// outside the tutorial and main menu, once forceStraights has counted down to zero
				// or below.
				return new Tile.BuildInfo(Tile.TileType.StumbleSide, tileSet);
			}
			else
				return new Tile.BuildInfo( Tile.TileType.Straight, tileSet  );
		}
		else if( type == Tile.TileFormat.turn )
		{
			// The turn format yields a Straight.
			return new Tile.BuildInfo( Tile.TileType.Straight, tileSet  );	
		}
		
		// Any other format value yields a CarRow.
		return new Tile.BuildInfo( Tile.TileType.CarRow, tileSet  );
}
	
	//////////////FetchTileWeights handled being the middle man
	public void SetDictionaries()
	{
		// Returns until Start has assigned tileGenerator.
		if(tileGenerator == null)
			return;
		
		if(tileGenerator.currentTileSet == TileGenerator.TileSet.Road)
		{
			// On returning from yard or roof, the road tuning for the current band is restored
			// before the distance ladder is checked.
			if(yardWeights || roofWeights)
				LoadDictionary(tileGenerator, GetVariables(currentDictionary), GetWeights(currentDictionary), currentDictionary);
			
			yardWeights = false;
			roofWeights = false;
			// Only the first matching branch runs per call, and each branch requires the current
			// band to be below its threshold, so bands advance one step per call. At RunDistance
			// 600 with band 0, the first call loads 250 and the next loads 500. A distance of
			// exactly 0 resets to band 0.
			if(player.RunDistance == 0 && currentDictionary != 0)
			{
				LoadDictionary(tileGenerator, fetchWeights.variables0, fetchWeights.weights0, 0);
			}
			else if(player.RunDistance > 250 && currentDictionary < 250)
			{
	            LoadDictionary( tileGenerator, fetchWeights.variables250, fetchWeights.weights250, 250);
			}
			else if(player.RunDistance > 500 && currentDictionary < 500)
			{
	            LoadDictionary( tileGenerator, fetchWeights.variables500, fetchWeights.weights500, 500);
			}
			else if(player.RunDistance > 750 && currentDictionary < 750)
			{
	            LoadDictionary( tileGenerator, fetchWeights.variables750, fetchWeights.weights750, 750);
			}
			else if(player.RunDistance > 1000 && currentDictionary < 1000)
			{
				LoadDictionary( tileGenerator, fetchWeights.variables1000, fetchWeights.weights1000, 1000);
			}
			else if(player.RunDistance > 1500 && currentDictionary < 1500)
			{
				LoadDictionary( tileGenerator, fetchWeights.variables1500, fetchWeights.weights1500, 1500);
			}
			else if(player.RunDistance > 2000 && currentDictionary < 2000)
			{
				LoadDictionary( tileGenerator, fetchWeights.variables2000, fetchWeights.weights2000, 2000);
			}
			else if(player.RunDistance > 2500 && currentDictionary < 2500)
			{
				LoadDictionary( tileGenerator, fetchWeights.variables2500,  fetchWeights.weights2500, 2500);
			}
			else if(player.RunDistance > 3000 && currentDictionary < 3000)
			{
				LoadDictionary( tileGenerator, fetchWeights.variables3000, fetchWeights.weights3000, 3000);
			}
			else if(player.RunDistance > 4000 && currentDictionary < 4000)
			{
				LoadDictionary( tileGenerator, fetchWeights.variables4000, fetchWeights.weights4000, 4000);
			}
			else if(player.RunDistance > 5000 && currentDictionary < 5000)
			{
				LoadDictionary( tileGenerator, fetchWeights.variables5000, fetchWeights.weights5000, 5000);
			}
		}
		else if(tileGenerator.currentTileSet == TileGenerator.TileSet.Yard)
		{
			// Yard weights load once on entry and keep the current band number, so the road band
			// is resumed later.
			if(!yardWeights)
			{
				LoadDictionary( tileGenerator, fetchWeights.variablesYard, fetchWeights.weightsYard, currentDictionary, false);
				yardWeights = true;
				roofWeights = false;
			}
		}
		else
		{
			if(!roofWeights)
			{
				LoadDictionary( tileGenerator, fetchWeights.variablesRoof, fetchWeights.weightsRoof, currentDictionary, false);
				yardWeights = false;
				roofWeights = true;
			}
		}
	}

	//////////////FetchTileWeights handled being the middle man
	public void LoadDictionary(TileGenerator gen, Dictionary<string, int> variables, Dictionary<Tile.TileType, int> weights, int dictionaryNum, bool road = true)
	{
		// A required key missing from the variables dictionary throws, and the catch below handles
		// it.
		try
		{
			#region runDistanceCheck
			if(dictionaryNum == -1)
				dictionaryNum = 0;
			#endregion
			UtilScript.Log("Loading Dictionary " + dictionaryNum + " for tileset " + (road ? "road" : "yard/roof"));
				#region probabilityCheckFormerlyCalledloadDictionary
			// For yard and roof, turnMax is left unchanged, and the cash keys are optional.
			if(!road)
			{
				Dictionary<string, int> vars = variables;
				Dictionary<Tile.TileType, int> weights1 = GetWeights(dictionaryNum);
				
							minStraight = vars["MinStraight"];
							powerupsPer1000m = vars["PowerUps"];
							minDistBeforePwrUp = vars["PowerUpMinDist"];
							if(vars.ContainsKey("WadsOfCashPerMillion"))
								wadsOfCashPerMillion = vars["WadsOfCashPerMillion"];
							if(vars.ContainsKey("BucketsOfCashPerMillion"))
								bucketsOfCashPerMillion = vars["BucketsOfCashPerMillion"];
							if(vars.ContainsKey("PowerUpMaxDist"))
								maxDistBeforePwrUp = vars["PowerUpMaxDist"];
							mountsPer1000m = vars["Mounts"];
							minDistBeforeMount = vars["MountMinDist"];
							ringBalance = vars["RingCenterRatio"];
							noRings = vars["NoRingRun"];
			}
			else
			{

							// For the road, TurnCounter is required and the cash values are not
							// read.
							minStraight = variables["MinStraight"];
							turnMax = variables["TurnCounter"];
							powerupsPer1000m = variables["PowerUps"];
							minDistBeforePwrUp = variables["PowerUpMinDist"];
							if(variables.ContainsKey("PowerUpMaxDist"))
								maxDistBeforePwrUp = variables["PowerUpMaxDist"];
							mountsPer1000m = variables["Mounts"];
							minDistBeforeMount = variables["MountMinDist"];
							ringBalance = variables["RingCenterRatio"];
							noRings = variables["NoRingRun"];
			}
			#endregion
			
			// The band is recorded only after every required variable was read.
			currentDictionary = dictionaryNum;
			
			// Tile probability
			InitializeTileProbabilities(poolMgr.roadPaths, weights, TileGenerator.TileSet.Road);
			InitializeTileProbabilities(poolMgr.roofPaths, weights, TileGenerator.TileSet.Roof);
			InitializeTileProbabilities(poolMgr.yardPaths, weights, TileGenerator.TileSet.Yard);
		} catch (Exception e)
		{
			UtilScript.LogError("Exception parsing weights " + e.StackTrace);
			// The static flag allows one default-weights retry for the process lifetime. The retry
			// uses the same arguments with road forced to true.
			if(!alreadyTriedDefaultWeights)
			{
				FetchTileWeights.GetInstance.ApplyDefaultWeights();
        alreadyTriedDefaultWeights = true;
				LoadDictionary(gen, variables, weights, dictionaryNum, true);
			}
		}
	}
  private static bool alreadyTriedDefaultWeights = false;
	
	/// <summary>
	/// Maps a band number to its FetchTileWeights variables. Any other value, including -1, logs an
	/// error and returns null.
	/// </summary>
	private Dictionary<string, int> GetVariables(int dictionaryNumber)
	{
		if(dictionaryNumber == 0)
			return fetchWeights.variables0;
		else if(dictionaryNumber == 250)
			return fetchWeights.variables250;
		else if(dictionaryNumber == 500)
			return fetchWeights.variables500;
		else if(dictionaryNumber == 750)
			return fetchWeights.variables750;
		else if(dictionaryNumber == 1000)
			return fetchWeights.variables1000;
		else if(dictionaryNumber == 1500)
			return fetchWeights.variables1500;
		else if(dictionaryNumber == 2000)
			return fetchWeights.variables2000;
		else if(dictionaryNumber == 2500)
			return fetchWeights.variables2500;
		else if(dictionaryNumber == 3000)
			return fetchWeights.variables3000;
		else if(dictionaryNumber == 4000)
			return fetchWeights.variables4000;
		else if(dictionaryNumber == 5000)
			return fetchWeights.variables5000;
		else
		{
			UtilScript.LogError("Problem fetching variables for dictionaryNumber " + dictionaryNumber);
			return null;
		}
	}
	/// <summary>
	/// Maps a band number to its FetchTileWeights weights. Any other value logs an error and
	/// returns null.
	/// </summary>
	private Dictionary<Tile.TileType, int> GetWeights(int dictionaryNumber)
	{		
		if(dictionaryNumber == 0)
			return fetchWeights.weights0;
		else if(dictionaryNumber == 250)
			return fetchWeights.weights250;
		else if(dictionaryNumber == 500)
			return fetchWeights.weights500;
		else if(dictionaryNumber == 750)
			return fetchWeights.weights750;
		else if(dictionaryNumber == 1000)
			return fetchWeights.weights1000;
		else if(dictionaryNumber == 1500)
			return fetchWeights.weights1500;
		else if(dictionaryNumber == 2000)
			return fetchWeights.weights2000;
		else if(dictionaryNumber == 2500)
			return fetchWeights.weights2500;
		else if(dictionaryNumber == 3000)
			return fetchWeights.weights3000;
		else if(dictionaryNumber == 4000)
			return fetchWeights.weights4000;
		else if(dictionaryNumber == 5000)
			return fetchWeights.weights5000;
		else
		{
			UtilScript.LogError("Problem fetching weights for dictionaryNumber " + dictionaryNumber);
			return null;
		}
	}


}
