/*
 * Keeps reusable copies of track tiles, tile accessories and ring groups so the track can be built
 * without creating and destroying objects during play. InitializePools instantiates every prefab
 * several times, parks the copies at a hidden position with colliders off, and files them in
 * dictionaries keyed by tile set and tile type. The public GetTileFromPool draws a tile from the
 * Road set, optionally dresses it with accessories at given locations, and moves it into place.
 * ResetTile hands the tile back, parks its accessories and re-adds it to its list. Accessories
 * move from an available list to a used list when drawn and return to the available list in bulk
 * once it runs empty.
 */
using UnityEngine; 
using System.Collections.Generic; 
using System.Linq;
using System.Text;
using Prime31; 

/// <summary> 
/// Tile pool manager. 
/// </summary> 
public class TilePoolManager : MonoBehaviour {

    /// <summary>
    /// Parking spot for pooled objects; every new copy is created here and every returned tile or
    /// accessory is moved back here.
    /// </summary>
    [HideInInspector]
    public Vector3 poolPosition = new Vector3(0, -100, 0);
    
    /// <summary>
    /// Path prefab lists; InitializePools makes numberToAddToPool copies of each entry under the
    /// matching tile set.
    /// </summary>
    public List<Tile> roadPaths;
    public List<Tile> roofPaths;
    public List<Tile> yardPaths;

    /// <summary>
    /// Terrain prefabs go into their own tile sets (RoadTerrain and the others), kept apart from
    /// the path tiles.
    /// </summary>
    public List<Tile> roadTerrain;
    public List<Tile> roofTerrain;
    public List<Tile> yardTerrain;

    /// <summary>
    /// Accessory prefab lists; each entry is copied numberToPool times and filed under its
    /// goesOnTileType.
    /// </summary>
    public List<TileAccessory> roadAccessories;
    public List<TileAccessory> roofAccessories;
    public List<TileAccessory> yardAccessories;

    /// <summary>
    /// AddRingGroupsToPool instantiates nine copies of this prefab.
    /// </summary>
    public RingGroup ringGroupPrefab;
    /// <summary>
    /// Tiles ready to be drawn, by set and type; the private GetTileFromPool removes a tile from
    /// its list and ResetTile adds it back, so tiles on the track are not listed here.
    /// </summary>
    [HideInInspector]
    public Dictionary<TileGenerator.TileSet, Dictionary<Tile.TileType, List<Tile>>> tileSetToPool = new Dictionary<TileGenerator.TileSet, Dictionary<Tile.TileType, List<Tile>>>();
    /// <summary>
    /// Every tile instance grouped by its prefab name; nothing in this class removes entries, so it
    /// lists copies whether or not they are in use.
    /// </summary>
    [HideInInspector]
    public Dictionary<string, List<Tile>> nameToTileDict = new Dictionary<string, List<Tile>>();
    /// <summary>
    /// Accessories that can be handed out; RemoveFromPool moves drawn ones to the matching used
    /// list.
    /// </summary>
    [HideInInspector]
    public Dictionary<TileGenerator.TileSet, Dictionary<Tile.TileType, List<TileAccessory>>> tileSetToAccessoryPool = new Dictionary<TileGenerator.TileSet, Dictionary<Tile.TileType, List<TileAccessory>>>();
    /// <summary>
    /// Accessories that have been handed out; returning one only flips its in-pool flag, so it
    /// stays here until its available list runs empty and GetAccessoryFromPool moves the whole list
    /// back.
    /// </summary>
    [HideInInspector]
    private Dictionary<TileGenerator.TileSet, Dictionary<Tile.TileType, List<TileAccessory>>> tileSetToAccessoryUsed = new Dictionary<TileGenerator.TileSet, Dictionary<Tile.TileType, List<TileAccessory>>>();

    /// <summary>
    /// Parent transforms for parked objects, resolved lazily by the getters below.
    /// </summary>
    Transform poolGameObject;
    Transform accessoryPoolGameObject;
    Transform ringsPoolGameObject;

    public List<RingGroup> ringGroups;

    WeightingProfiler weightingProfiler;
    /// <summary>
    /// Set in Awake; if several instances exist, the last one to wake wins.
    /// </summary>
    static TilePoolManager myInstance;

    /// <summary>
    /// Running count of tiles and accessories instantiated; only incremented in this class.
    /// </summary>
    int objCount;

    /// <summary>
    /// Decremented on each non-terrain draw by the private GetTileFromPool; Start replaces the
    /// initial value from settings.
    /// </summary>
    [HideInInspector]
    public int fatGuyTimer = 50;

    /// <summary>
    /// Returns null until Awake has run.
    /// </summary>
    public static TilePoolManager GetInstance
    {
        get { return myInstance; }
    }

    void Awake () {
        // Assigned in Awake rather than Start so other components can use GetInstance during their
        // own Start.
        myInstance = this;
    }

    // Use this for initialization
    void Start () {
        if (!poolGameObject) {
            // Unity's bool test on a Transform also treats a destroyed object as missing, so the
            // lookup repeats in that case.
            poolGameObject = ObjectFinder.mapping[ObjectFinder.ObjectName.Pool].transform;
        }
        weightingProfiler = WeightingProfiler.instance;
        // Passes 50 and the key "fatGuyTimer" to the settings lookup.
        fatGuyTimer = FetchSettings.GetInstance.GetSetting<int>(50, new string[] {"fatGuyTimer"});
    } 

    private WeightingProfiler GetWeightingProfiler() {
        // Lazy lookup so callers get the profiler even if Start has not run yet.
        if (weightingProfiler == null) {
            weightingProfiler = WeightingProfiler.instance;
        }
        return weightingProfiler;
    }

    private Transform GetPoolGameObj() {
        // Same lazy lookup as Start, so pooling works even when InitializePools runs before Start.
        if (!poolGameObject) {
            poolGameObject = ObjectFinder.mapping[ObjectFinder.ObjectName.Pool].transform;
        }
        return poolGameObject;
    }

    private Transform GetAccessoryPoolGameObj() {
        // Accessories and ring groups share this parent, found the same lazy way.
        if (!accessoryPoolGameObject) {
            accessoryPoolGameObject = ObjectFinder.mapping[ObjectFinder.ObjectName.AccessoryPool].transform;
        }
        return accessoryPoolGameObject;
    }

    /// <summary> 
    /// Initializes each pool 
    /// </summary>
    /// <remarks> 
    /// 
    /// For each tile in each pool, instantiate the max-amount of that tile that could be used. 
    /// 
    /// Since our tiles are sensitive monkeys that can be damaged, rotated randomly, it'll be 
    /// much better for future development to pool the tiles so we don't have to worry about this 
    /// in the future, or about destroyed objects retaining renderers that are oddly enough not 
    /// visible. 
    /// </remarks>
    public void InitializePools(TileGenerator gen) { 
        // Each call instantiates fresh copies, so calling InitializePools a second time doubles
        // the tile and accessory pools.
        AddTilesToPool(roadPaths, TileGenerator.TileSet.Road); 
        AddTilesToPool(roofPaths, TileGenerator.TileSet.Roof); 
        AddTilesToPool(yardPaths, TileGenerator.TileSet.Yard); 

        AddTilesToPool(roadTerrain, TileGenerator.TileSet.RoadTerrain);
        AddTilesToPool(roofTerrain, TileGenerator.TileSet.RoofTerrain);
        AddTilesToPool(yardTerrain, TileGenerator.TileSet.YardTerrain);
        
        AddAccessoriesToPool(roadAccessories, TileGenerator.TileSet.Road);
        AddAccessoriesToPool(roofAccessories, TileGenerator.TileSet.Roof);
        AddAccessoriesToPool(yardAccessories, TileGenerator.TileSet.Yard);
        AddRingGroupsToPool();
    }

    /// <summary>
    /// Creates the set's dictionary on first use, logs and skips null prefabs, and makes
    /// numberToAddToPool copies of each; for example, prefabs with counts 2, 2 and 4 give 8 tiles.
    /// </summary>
    private void AddTilesToPool (List<Tile> tilePrefabs, TileGenerator.TileSet tileSet) {
        if (!tileSetToPool.ContainsKey(tileSet)) {
            tileSetToPool.Add(tileSet, new Dictionary<Tile.TileType, List<Tile>>());
        }
        for (int i = 0; i < tilePrefabs.Count; i++)
        {
            if (tilePrefabs[i] == null) {
                UtilScript.LogError("Tile pool for tileset " + tileSet + " is missing a prefab");
            } else {
                // Reads the count from the prefab itself, not from an instance.
                Tile targetTile = tilePrefabs[i].gameObject.GetComponent<Tile>();

                for (int j = 0; j < targetTile.numberToAddToPool; j++) {
                    AddPoolObject(tilePrefabs[i].gameObject, tileSet);
                }
            }
        }
    }

    private void AddAccessoriesToPool (List<TileAccessory> accessoryPrefabs, TileGenerator.TileSet tileSet) {
        // The pool and used dictionaries always get their set and type keys together, which lets
        // GetAccessoryFromPool index the used dictionary after checking only the pool one.
        if (!tileSetToAccessoryPool.ContainsKey(tileSet)) {
            tileSetToAccessoryPool.Add(tileSet, new Dictionary<Tile.TileType, List<TileAccessory>>());
            tileSetToAccessoryUsed.Add(tileSet, new Dictionary<Tile.TileType, List<TileAccessory>>());
        }
        for (int i = 0; i < accessoryPrefabs.Count; i++)
        {
            if (accessoryPrefabs[i] == null) {
                UtilScript.LogError("Accessory pool for tileset " + tileSet + " is missing a prefab");
            } else {
                TileAccessory targetAccessory = accessoryPrefabs[i].gameObject.GetComponent<TileAccessory>();

                for (int j = 0; j < targetAccessory.numberToPool; j++) {
                    objCount++;

                    GameObject tilePoolObj = (GameObject)Instantiate(targetAccessory.gameObject, poolPosition, Quaternion.identity);
                    // Copying the prefab name drops Unity's "(Clone)" suffix, so the name searches
                    // in GetAccessoryFromPool match prefab names.
                    tilePoolObj.name = targetAccessory.name;

                    TileAccessory accessory = tilePoolObj.GetComponent<TileAccessory>();

                    accessory.transform.parent = GetAccessoryPoolGameObj();
                    accessory.transform.position = poolPosition;

                    ResetPhysicsObject physicsObject = accessory.GetComponentInChildren<ResetPhysicsObject>();
                    // Flags the accessory so PutAccessoryBackInPool knows to call Reset on its
                    // ResetPhysicsObject.
                    if (physicsObject != null) {
                        accessory.physicsObjects = true;
                    }

                    // Rigidbodies are frozen so parked accessories do not fall from poolPosition,
                    // and kept in a list so PutAccessoryBackInPool can freeze them again.
                    Rigidbody[] rigidBodies = accessory.GetComponentsInChildren<Rigidbody>();
                    Collider[] colliders = accessory.GetComponentsInChildren<Collider>();

                    foreach(Rigidbody rb in rigidBodies) {
                        rb.isKinematic = true;
                        rb.useGravity = false;
                        accessory.rigidBodies.Add(rb);
                    }

                    foreach(Collider collider in colliders) {
                        collider.enabled = false;
                        // Colliders tagged PoolGuy are switched off now but left out of the list,
                        // so later enable and disable loops do not touch them.
                        if (!collider.CompareTag("PoolGuy"))
                            accessory.colliders.Add(collider);
                    }

                    // Buckets by goesOnTileType, so one prefab list can feed several type lists.
                    if (!tileSetToAccessoryPool[tileSet].ContainsKey(accessory.goesOnTileType)) {
                        tileSetToAccessoryPool[tileSet].Add(accessory.goesOnTileType, new List<TileAccessory>());
                        tileSetToAccessoryUsed[tileSet].Add(accessory.goesOnTileType, new List<TileAccessory>());
                    }

                    tileSetToAccessoryPool[tileSet][accessory.goesOnTileType].Add(accessory);
                }
            }
        }
    }

    private void AddRingGroupsToPool() {
        // A fixed count of nine; GetRingGroupFromPool returns null once all nine are on.
        ringGroups = new List<RingGroup>(9);
        for (int i = 0; i < 9; i++) {
            RingGroup ringGroup = Instantiate(ringGroupPrefab, Vector3.zero, Quaternion.identity) as RingGroup;
            ringGroup.transform.parent = GetAccessoryPoolGameObj();
            ringGroup.transform.localPosition = Vector3.zero;
            ringGroup.Off();
            ringGroups.Add(ringGroup);
        }
    }

    /// <summary>
    /// Requires tileSetToPool to already hold tileSet, which AddTilesToPool sets up; otherwise the
    /// lookup below throws.
    /// </summary>
    public void AddPoolObject(GameObject tilePrefab, TileGenerator.TileSet tileSet) {
        objCount++;

        GameObject tilePoolObj = (GameObject)Instantiate(tilePrefab, poolPosition, Quaternion.identity);
        tilePoolObj.name = tilePrefab.name;

        Tile tile = tilePoolObj.GetComponent<Tile>();

        ResetPhysicsObject physicsObject = tilePoolObj.GetComponentInChildren<ResetPhysicsObject>();
        if (physicsObject != null) {
            tile.physicsObjects = true;
        }

        Rigidbody[] rigidBodies = tilePoolObj.GetComponentsInChildren<Rigidbody>();
        Collider[] colliders = tilePoolObj.GetComponentsInChildren<Collider>();

        // Rigidbodies are only recorded here; PutTileInPool makes them kinematic, and unlike
        // accessories their gravity setting is left alone.
        foreach(Rigidbody rb in rigidBodies) {
            tile.rigidBodies.Add(rb);
        }

        foreach(Collider collider in colliders) {
            collider.enabled = false;
            if (!collider.gameObject.CompareTag("PoolGuy"))
                tile.colliders.Add(collider);
        }

        // The tile is reset and parked before it is registered in both dictionaries.
        PutTileInPool(tile);

        if (!tileSetToPool[tileSet].ContainsKey(tile.myType)) {
            tileSetToPool[tileSet].Add(tile.myType, new List<Tile>());
        }

        // Copies of one prefab share a key; four copies of the same prefab give one entry holding
        // four tiles.
        if (!nameToTileDict.ContainsKey(tilePoolObj.name)) {
            nameToTileDict.Add(tilePoolObj.name, new List<Tile>());
        }

        nameToTileDict[tilePoolObj.name].Add(tile);
        tileSetToPool[tileSet][tile.myType].Add(tile);
    }

    /// <summary>
    /// Only flags and parks the accessory; its list is changed later by GetAccessoryFromPool.
    /// </summary>
    private void PutAccessoryBackInPool(TileAccessory accessory) {
        accessory.SetIsInPool(true);

        accessory.transform.parent = GetAccessoryPoolGameObj();
        accessory.transform.position = poolPosition;

        if (accessory.physicsObjects) {
            // Relies on the ResetPhysicsObject found at creation still being a child.
            accessory.GetComponentInChildren<ResetPhysicsObject>().Reset();
        }
        
        foreach(Rigidbody rb in accessory.rigidBodies) {
            rb.isKinematic = true;
            rb.useGravity = false;
        }

        foreach(Collider collider in accessory.colliders) {
            collider.enabled = false;
        }
    }

    /// <summary> 
    /// Puts the object in the pool. It'll be set inactive, given a parent object and location, etc. 
    ///  </summary> 
    /// <param name="target">The Tile we'd like to place in the pool</param> 

    private void PutTileInPool (Tile target) {
        // Turn tiles keep their tCounter; all others restart at zero.
        if (!target.turn) {
            target.tCounter = 0;
        }
        // ResetTile clears continuePit before calling this, so PitRow tiles still end up with it
        // set.
        if (target.myType == Tile.TileType.PitRow) {
            target.continuePit = true;
        }
        target.transform.parent = GetPoolGameObj();
        target.transform.position = poolPosition;
        target.available = true;
        target.playerAlreadyTurned = false;
        target.needsAccessoryAdded = false;
        
        // currentType differs when the private GetTileFromPool used this tile in place of another
        // type; restoring it also clears the obstacle flag.
        if (target.currentType != target.myType) {
            target.needsAccessoryAdded = target.obstacle = false;
            target.currentType = target.myType;
        }
        if (target.myType == Tile.TileType.Straight) {
            target.obstacle = false;
        }

        if (target.ringGroup) {
            // Groups are released and references cleared so a reused tile does not point at a
            // group another tile has since taken.
            PutRingGroupBackInPool(target.ringGroup);
            target.ringGroup = null;
        }
        if (target.jumpRingGroup) {
            PutRingGroupBackInPool(target.jumpRingGroup);
            target.jumpRingGroup = null;
        }

        if (target.physicsObjects) {
            target.GetComponentInChildren<ResetPhysicsObject>().Reset();
        }

        foreach(Rigidbody rb in target.rigidBodies) {
            rb.isKinematic = true;
        }

        foreach(Collider collider in target.colliders) {
            collider.enabled = false;
        }

        if (target.billboardSprite) {
            target.billboardSprite.Off();
        }

        // Hiding renderers is the last step, after all state is reset.
        target.Renderers(false); 
    }

    /// <summary> 
    /// Puts the Tile back in the pool and resets it's values. 
    /// </summary> 
    /// <remarks> 
    /// Remember that the rotation of the Tile must be reset because it is a surprisingly 
    /// valuable piece of information which is not represented anywhere else. 
    /// </remarks>
    public void ResetTile (Tile target, TileGenerator tileGen) { 
        //Get rotation information and destroy it here - we need to keep track! 
        Vector3 degrees = target.transform.eulerAngles; 
        int rotation = (int)(degrees.y);
        target.playerAlreadyTurned = false;
        // Resets the tile's starting position before it is parked.
        target.ResetStartPosition();

        foreach (TileAccessory accessory in target.accessoryList) {
            // Each accessory is parked, then the list is replaced rather than cleared.
            PutAccessoryBackInPool(accessory);
        }
        target.accessoryList = new List<TileAccessory>();
        target.needsAccessoryAdded = false;
        if (target.currentType != target.myType) {
            target.needsAccessoryAdded = target.obstacle = false;
            // Same restore as PutTileInPool, plus dropping the slideCollider that
            // AddAccessoryToTile may have taken from a sliding accessory.
            target.currentType = target.myType;
            target.slideCollider = null;
            target.obstacle = false;
        }
        // This tile may need a tunnel to slide under, reset them if not.
        if (target.myType != Tile.TileType.SlideAvoidDeath && target.myType != Tile.TileType.JumpSlideAvoidDeath) {
            // The private GetTileFromPool sets slide when a tile stands in for a slide type.
            target.slide = false;
        }
        target.continuePit = false;

        if (target.currentPowerUp) {
            // The power-up removes itself, given the tile it sits on.
            target.currentPowerUp.RemoveFromScene(target);
        }

        if (target.blockingObject != null && !target.permanentBlockingObject) {
            // Pairs with AddAccessoryToTile, which sets blockingObject for accessories with a
            // slide collider; permanent ones stay.
            target.blockingObject = null;
        }

        // Added back before parking; there is no duplicate check, so resetting a tile twice lists
        // it twice.
        tileSetToPool[target.myTileSet][target.myType].Add(target);
        PutTileInPool(target);
    }

    public TileAccessory GetAccessoryFromPool (TileGenerator.TileSet tileSet, Tile.TileType tileType, string accessoryName = "") {
        // Returns null for a set or type that never got accessories.
        if (!tileSetToAccessoryPool.ContainsKey(tileSet) || !tileSetToAccessoryPool[tileSet].ContainsKey(tileType)) {
            return null;
        }
        
        if (tileSetToAccessoryPool[tileSet][tileType].Count <= 0) {
            // Refill example: three accessories all drawn leave the available list empty and the
            // used list at three; all three move back and the used list is cleared. Any not yet
            // returned still report not in pool and are skipped below.
            tileSetToAccessoryPool[tileSet][tileType].AddRange(tileSetToAccessoryUsed[tileSet][tileType]);
            tileSetToAccessoryUsed[tileSet][tileType].Clear();
        }

        if(tileSetToAccessoryPool[tileSet][tileType].Count>0){
            if (accessoryName != string.Empty) {
                // Name match is a substring test, and the first in-pool match wins.
                foreach (TileAccessory accessory in tileSetToAccessoryPool[tileSet][tileType]) {
                    if (accessory.name.Contains(accessoryName) && accessory.GetIsInPool()) {
                        return RemoveFromPool(accessory, tileSet, tileType);
                    }
                }

                foreach (TileAccessory accessory in tileSetToAccessoryUsed[tileSet][tileType]) {
                    if (accessory.name.Contains(accessoryName) && accessory.GetIsInPool()) {
                        // Returned accessories can still sit in the used list; fromUsed leaves
                        // them there and only flips the flag.
                        return RemoveFromPool(accessory, tileSet, tileType, true);
                    }
                }

                UtilScript.LogError("Could not find the accessory we were searching for - " + accessoryName);
                return null;
            }


            // Tries one random entry; if it is out, scans from the start for the first in-pool
            // accessory, and returns null when there is none.
            int randInt = Random.Range(0, tileSetToAccessoryPool[tileSet][tileType].Count);
            TileAccessory potential = tileSetToAccessoryPool[tileSet][tileType][randInt];
            if(potential.GetIsInPool()){ 
                return RemoveFromPool(potential, tileSet, tileType);
            } else {
                for(int i=0; i<tileSetToAccessoryPool[tileSet][tileType].Count; i++){
                    if(tileSetToAccessoryPool[tileSet][tileType][i].GetIsInPool()){
                        potential = tileSetToAccessoryPool[tileSet][tileType][i]; 
                        return RemoveFromPool(potential, tileSet, tileType);
                    }
                }
            }
        }
        return null;
    }

    private TileAccessory RemoveFromPool(TileAccessory toRemove, TileGenerator.TileSet tileSet, 
                                          Tile.TileType tileType, bool fromUsed = false) {
        // Drawing from the available list moves the accessory to the used list; a used-list draw
        // stays put.
        if (!fromUsed) {
            tileSetToAccessoryPool[tileSet][tileType].Remove(toRemove);
            tileSetToAccessoryUsed[tileSet][tileType].Add(toRemove);
        }
        toRemove.SetIsInPool(false);
        return toRemove;
    }

    /// <summary> 
    /// Gets a random tile from the given pool. There are no observations built in. 
    /// </summary> 
    private Tile GetTileFromPool (TileGenerator.TileSet tileSet, Tile.TileType tileType) {
        // Terrain draws do not count down fatGuyTimer.
        if (tileType != Tile.TileType.TerrainTile) {
            fatGuyTimer--;
        }

        // filterType keeps the requested type while tileType may be replaced with Straight, the
        // bucket actually drawn from.
        Tile.TileType filterType = tileType;

        if (tileSet == TileGenerator.TileSet.Road) {
            if (tileType == Tile.TileType.StumbleCenter || tileType == Tile.TileType.CarRow 
                || tileType == Tile.TileType.FastTurn || tileType == Tile.TileType.StumbleSide) {
                tileType = Tile.TileType.Straight;
            } else if (tileType == Tile.TileType.JumpLeanAvoidDeath && tileSet == TileGenerator.TileSet.Road 
                            && Random.value > 0.66) {
                tileType = Tile.TileType.Straight;
            }
        } else if (tileSet == TileGenerator.TileSet.Roof) {
            if (tileType == Tile.TileType.JumpSlideAvoidDeath || tileType == Tile.TileType.SlideAvoidDeath || tileType == Tile.TileType.StumbleCenter) {
                tileType = Tile.TileType.Straight;
            }
        } else if (tileSet == TileGenerator.TileSet.Yard) {
            // In Yard these types, including the enum's zero value, are all drawn from Straight.
            if (tileType == Tile.TileType.JumpSlideAvoidDeath || 
                tileType == Tile.TileType.JumpLeanAvoidDeath || 
                tileType == Tile.TileType.StumbleCenter || 
                tileType == default(Tile.TileType) || 
                tileType == Tile.TileType.StumbleSide || 
                tileType == Tile.TileType.SlideAvoidDeath) {
                tileType = Tile.TileType.Straight;
            }
        }

        // Returns null when the set or type bucket was never created.
        if (!tileSetToPool.ContainsKey(tileSet) || !tileSetToPool[tileSet].ContainsKey(tileType)) {
            return null;
        }

        if(tileSetToPool[tileSet][tileType].Count > 0) { 
            int randInt = Random.Range(0, tileSetToPool[tileSet][tileType].Count); 
            Tile tile = tileSetToPool[tileSet][tileType][randInt]; 
            // Removed so the same tile cannot be drawn twice before ResetTile returns it.
            tileSetToPool[tileSet][tileType].Remove(tile);

            if (tileType != filterType || (filterType != Tile.TileType.Exclude 
                && tileSet == TileGenerator.TileSet.Yard)) {
                if (filterType != Tile.TileType.FastTurn && filterType != Tile.TileType.Turn) {
                    tile.needsAccessoryAdded = true;
                }
                if (filterType == Tile.TileType.CarRow) {
                    tile.continuePit = true;
                }
                if (filterType == Tile.TileType.SlideAvoidDeath 
                    || filterType == Tile.TileType.JumpSlideAvoidDeath) {
                    tile.slide = true;
                }
                tile.obstacle = true;
                tile.currentType = filterType;
            }



            return tile; 
        }
        return null; 
    }

    /// <summary> 
    /// Uses the underlying methods to find a tile and add accessories to it.
    /// </summary> 
    public Tile GetTileFromPool(Vector3 newLocation, 
                                 TileGenerator.TileSet currentTileSet, 
                                 bool prevTileWasObstacle = false,
                                 Tile.TileFormat type = Tile.TileFormat.any,
                                 string targetName = "",
                                 bool allowTurns = true,
                                 bool prevTileStumble = false,
                                 Dictionary<string, object> objectLocations = null,
                                 bool addCheckpoint = false) { 
        // failSafe++ <= 100 allows 101 draws before giving up.
        int failSafe = 0;
        Tile.BuildInfo buildInfo;
        Tile targetTile = null;
        while (targetTile == null && failSafe++ <= 100) {
            if (type == Tile.TileFormat.finish) {
                targetTile = GetTileFromPool(TileGenerator.TileSet.Road, Tile.TileType.FinishLine);
            } else {
                targetTile = GetTileFromPool(TileGenerator.TileSet.Road, Tile.TileType.Straight);
            }
        }

        if (targetTile == null) {
            UtilScript.LogError("Oh oh, couldn't find a tile we needed (" + type + ", name = " + targetName + "), backfilling with anything we can finda");
            // Only finish requests get a backup, a recursive call with default arguments, which
            // asks for Road Straight; other requests return null.
            Tile backupTile = type == Tile.TileFormat.finish ? GetTileFromPool(newLocation, currentTileSet, prevTileWasObstacle) : null;
            UtilScript.LogError("Got backup tile: " + backupTile);
            if (backupTile) {
                UtilScript.LogError("   backup tile is: " + backupTile.myType);
            }
            return backupTile;
        }

        if (objectLocations != null) {
            // Passing object locations forces accessory placement even on plain tiles.
            targetTile.needsAccessoryAdded = true;
        }

        // Accessories and checkpoints are skipped while the main menu is shown.
        if (!GameHud.GetInstance.inMainMenu) {
            if (targetTile.needsAccessoryAdded && objectLocations != null) { 
                foreach (string key in objectLocations.Keys) {
                    // Each value must be a dictionary with a string "name" and a "location" list;
                    // the casts throw if the shape differs.
                    Dictionary<string, object> locData = (Dictionary<string, object>) objectLocations[key];
                    string name = (string) locData["name"];

                    List<object> newLoc = locData["location"] as List<object>;
                    // Tree names get a suffix: below 0.3 gives "Fat", below 0.6 "Small", otherwise
                    // none, so a roll of 0.45 turns "Tree" into "TreeSmall".
                    if (name.Contains("Tree")) {
                        float randValue = Random.value;
                        if (randValue < 0.3f) {
                            name += "Fat";
                        } else if (randValue < 0.6f) {
                            name += "Small";
                        }
                    }
                    // All placed accessories come from the StumbleCenter bucket whatever the
                    // tile's own type; a null result is skipped below.
                    TileAccessory accessory = GetAccessoryFromPool(currentTileSet, Tile.TileType.StumbleCenter, name);

                    List<float> locs = new List<float>();

                    for (int i = 0; i < newLoc.Count; i++) {
                        // Values that cannot convert are dropped, so at least two must convert to
                        // supply x and z.
                        var val = NumberConverter.Convert(newLoc[i], typeof(float));
                        if (val != null) {
                            locs.Add((float) val);
                        }
                    }

                    // Height above the tile: 3.5 for air coins, 1.0 for ground coins, 0.01
                    // otherwise.
                    float adjustedHeight = 0.01f;
                    if (name.Contains("MegaCoinAir")) {
                        adjustedHeight = 3.5f;
                    } else if (name.Contains("MegaCoinGround")) {
                        adjustedHeight = 1.0f;
                    }


                    Vector3 loc = new Vector3(locs[0], adjustedHeight, locs[1]);

                    if (accessory != null) {
                        AddAccessoryToTile(targetTile, accessory, loc); 
                    }
                }
            } 
            
            if (addCheckpoint) {
                TileAccessory checkpoint = GetAccessoryFromPool(currentTileSet, Tile.TileType.StumbleCenter, "Checkpoint");

                if (checkpoint != null) {
                    AddAccessoryToTile(targetTile, checkpoint, new Vector3(0.0f, 0.01f, 0.0f));
                }
            }
        } 

        // The tile is moved into place and marked taken after its accessories are attached.
        targetTile.transform.position = newLocation; 
        targetTile.available = false; 
        if (targetTile.ringGroup) {
            targetTile.ringGroup.On();
        }

        if (targetTile.sceneryObjects.Count > 0) {
            // Tiles with scenery are shown through Smush; others just turn their renderers on.
            targetTile.Smush();
        } else {
            targetTile.Renderers(true);
        }

        return targetTile; 
    }

    /// <summary>
    /// Picks one of possiblePlacements at random, so the list needs at least one entry; the
    /// position is local to the tile.
    /// </summary>
    public void AddAccessoryToTile (Tile target, TileAccessory accessory) {
        //Set the parent to the tile for organizational purposes 
        accessory.transform.parent = target.transform; 
        if (accessory.slideCollider != null) {
            target.blockingObject = accessory.transform;
            target.slideCollider = accessory.slideCollider;
        }

        Vector3 accessoryPosition = accessory.possiblePlacements[Random.Range(0, accessory.possiblePlacements.Count)]; 
        accessory.transform.localPosition = accessoryPosition; 
        target.accessoryList.Add(accessory); 
    }

    /// <summary>
    /// Same as the overload above but with a given position in the tile's local space.
    /// </summary>
    public void AddAccessoryToTile (Tile target, TileAccessory accessory, Vector3 specificLocation) {
        //Set the parent to the tile for organizational purposes 
        accessory.transform.parent = target.transform; 
        if (accessory.slideCollider != null) {
            target.blockingObject = accessory.transform;
            target.slideCollider = accessory.slideCollider;
        }

        Vector3 accessoryPosition = specificLocation; 
        accessory.transform.localPosition = accessoryPosition; 
        target.accessoryList.Add(accessory); 
    }

    public void PutRingGroupBackInPool(RingGroup ringGroup) {
        // Null or destroyed groups are ignored.
        if (!ringGroup) {
            return;
        }

        ringGroup.Off();

        ringGroup.transform.parent = GetAccessoryPoolGameObj();
        ringGroup.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Returns the first group that is off without turning it on, so callers must switch it on or
    /// repeated calls return the same group.
    /// </summary>
    public RingGroup GetRingGroupFromPool() {
        int counter = 0;
        //Make sure we don't run past the length of the array
        while (counter < ringGroups.Count) {
            if (!ringGroups[counter].on) {
                return ringGroups[counter];
            }
            counter++;
        }

        return null;
    }
} 
