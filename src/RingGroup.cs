using UnityEngine;
using System;
using System.Collections.Generic;

public class RingGroup : MonoBehaviour {

    public string ringType = "default";

    [HideInInspector]
    public List<Ring> rings;                    //Holder for all the rings in this group
    [HideInInspector]
    public List<Mesh> meshes;
    [HideInInspector]
    public List<Vector3> startPositions;
    [HideInInspector]
    public bool on;
    private Collider[] colliders;               //Holder for all the ring colliders, turned on and off when ring group respectively turns on and off
    private MeshRenderer[] renderers;           //Holder for all the ring mesh renderers, also turned on and off when ring group respectively turns on and off

    private Color[] bronzeArray;
    private Color[] silverArray;
    private Color[] goldArray;
    private PlayerController player;
    private TileGenerator tileGenerator;
    private TileWeightManager tileWeightMgr;

    public Mesh bronzeCoin;
    public Mesh silverCoin;
    public Mesh goldCoin;

    public Mesh bronzeGnome;
    public Mesh silverGnome;
    public Mesh goldGnome;

    private Mesh bronze;
    private Mesh silver;
    private Mesh gold;

    private bool ringSet = false;


	// Use this for initialization
	void Awake () {
        renderers = GetComponentsInChildren<MeshRenderer>();     //Holder for all the meshrenderers for all the rings in this group
        colliders = GetComponentsInChildren<Collider>();          //Holder for all the colliders for all the rings in this group

        foreach (Transform child in transform) {
            Ring ring = child.GetComponent<Ring>();
            if (ring != null) {
                rings.Add(ring);                                    //Adds the scripts at runtime to the List rings
            } else {
                UtilScript.LogError("Ring is missing Ring script on group: " + child.parent.name + " and tile: " + child.parent.parent);
            }
            meshes.Add((child.GetComponentInChildren(typeof(MeshFilter)) as MeshFilter).mesh);
            startPositions.Add(child.localPosition);
        }
	}

    void Start() {
        player = PlayerController.GetInstance; ;
        tileGenerator = TileGenerator.GetInstance;
        tileWeightMgr = TileWeightManager._instance;
    }

    public void Off() {
        foreach (MeshRenderer renderer in renderers) {                          //Turn off all the renderers
            renderer.enabled = false;
        }

        foreach (Collider collider in colliders) {              //Turn off all the colliders
            collider.enabled = false;
        }

        on = false;

        // make sure this exits the sparkleList
        GemParticleManager gpmScript = GemParticleManager.instance;
        if (gpmScript) {
            foreach (Transform child in transform) {
                gpmScript.gemsToSparkle.Remove(child);
            }
        }
    }


    public void On() {
        // set rings -- default or gnome themed
        if( !ringSet ) {
            ringType = "default"; // default
            if (ringType == "gnomeRing")
            {
                bronze = bronzeGnome;
                silver = silverGnome;
                gold = goldGnome;
            }
            else
            {
                bronze = bronzeCoin;
                silver = silverCoin;
                gold = goldCoin;
            }
        }
        
        // flush out existing ring models
        RingCollect.GetInstance.EarlyAbortRingGroupCollect( this );
        
        foreach (MeshRenderer renderer in renderers) {                          //Turn on all the renderers
            renderer.enabled = true;
        }

        foreach (Collider collider in colliders) {              //Turn on all the colliders
            collider.enabled = true;
        }

        int i = 0;
        foreach (Ring ring in rings) {
            ring.collected = false;                             //Turn off Collected on all rings
            ring.movedToHud = false;                            //Turn movedToHud to false
            ring.transform.localPosition = startPositions[i++];             //Reset the position
        }
        on = true;

        // make sure this is added back to the GPM sparkle list
        GemParticleManager gpmScript = GemParticleManager.instance;
        if (gpmScript) {
            foreach (Transform child in transform) {
                gpmScript.gemsToSparkle.Add(child);
            }
        }
    }


	public bool ShiftAsNecessary(Tile myTile, Tile prevTile) {

        // validity of this choice
        bool validPlacement = true;

        float shiftAmount;

        //Back to the original position and on
        transform.localPosition = myTile.originalRingPos;
        On();

        //Check if this tile is on a roof, based on the colliders
        if (myTile.myTileSet == TileGenerator.TileSet.Roof){
            ringOffset = GameValues.roofFloor + 0.5f;
        }else{
            ringOffset = GameValues.roadYardFloor + 0.3f;
        }        

        //Randomly choose whether or not the ring position will shift
        if (UnityEngine.Random.Range(0,100) > tileWeightMgr.ringBalance && myTile.currentType != Tile.TileType.ToRoof){
            float maxShift = 2f;
            if (UnityEngine.Random.value > 0.5) {
                shiftAmount = -1 * maxShift;
            }else{
                shiftAmount = maxShift;
            }
        }else{
            shiftAmount = 0;
        }

        // previous's ring to match up
        if (prevTile != null) {

            // prev ring group
            if (prevTile.ringGroup && prevTile.ringGroup.on) {

                // prev is forward/backwards
                if (Mathf.Abs(transform.localPosition.z) == 0.5f) {
                    transform.localPosition = new Vector3(prevTile.ringGroup.transform.localPosition.x, 0f + ringOffset, myTile.originalRingPos.z);     

                    // turn match shift
                    if( Mathf.RoundToInt(prevTile.transform.rotation.eulerAngles.y) != Mathf.RoundToInt(myTile.transform.rotation.eulerAngles.y) ) {
                        // only flip x if it's not centered -- hurts Cloud9 Nexus rings (multiple rows smashed into one)
                        if( Mathf.RoundToInt(prevTile.ringGroup.transform.localPosition.x) != 0 ) {
                            transform.localPosition = new Vector3(transform.localPosition.x * -1f, 0f + ringOffset, transform.localPosition.z);
                        }
                    }
                }

                // prev is left/right
                if (Mathf.Abs(transform.localPosition.x) == 0.5f) {
                    transform.localPosition = new Vector3(myTile.originalRingPos.x, 0f + ringOffset, prevTile.ringGroup.transform.localPosition.z);

                    // turn match shift
                    if( Mathf.RoundToInt(prevTile.transform.rotation.eulerAngles.y) != Mathf.RoundToInt(myTile.transform.rotation.eulerAngles.y) ) {
                        // only flip z if it's not center tile -- hurts Cloud9 Nexus rings (turnaround meta killer gap)
                        if( Mathf.RoundToInt(prevTile.ringGroup.transform.localPosition.z) != 0 ) {
                            transform.localPosition = new Vector3(transform.localPosition.x, 0f + ringOffset, transform.localPosition.z * -1f);
                        }
                    }
                }
            }
            // prev jump ring group
            else if (prevTile.jumpRingGroup && prevTile.jumpRingGroup.on) {

                // prev is forward/backwards
                if (Mathf.Abs(transform.localPosition.z) == 0.5f) {
                    transform.localPosition = new Vector3(prevTile.jumpRingGroup.transform.localPosition.x, 0f + ringOffset, myTile.originalRingPos.z);

                    // turn match shift
                    if (Mathf.RoundToInt(prevTile.transform.rotation.eulerAngles.y) != Mathf.RoundToInt(myTile.transform.rotation.eulerAngles.y))
                    {
                        // only flip x if it's not centered -- hurts Cloud9 Nexus rings (multiple rows smashed into one)
                        if (Mathf.RoundToInt(prevTile.jumpRingGroup.transform.localPosition.x) != 0)
                        {
                            transform.localPosition = new Vector3(transform.localPosition.x * -1f, 0f + ringOffset, transform.localPosition.z);
                        }
                    }
                }

                // prev is left/right
                if (Mathf.Abs(transform.localPosition.x) == 0.5f) {
                    transform.localPosition = new Vector3(myTile.originalRingPos.x, 0f + ringOffset, prevTile.jumpRingGroup.transform.localPosition.z);

                    // turn match shift
                    if (Mathf.RoundToInt(prevTile.transform.rotation.eulerAngles.y) != Mathf.RoundToInt(myTile.transform.rotation.eulerAngles.y))
                    {
                        // only flip z if it's not center tile -- hurts Cloud9 Nexus rings (turnaround meta killer gap)
                        if (Mathf.RoundToInt(prevTile.jumpRingGroup.transform.localPosition.z) != 0)
                        {
                            transform.localPosition = new Vector3(transform.localPosition.x, 0f + ringOffset, transform.localPosition.z * -1f);
                        }
                    }
                }
            }
            // no ring group
            else
            {
                ApplyShift( myTile, shiftAmount );
            }
        }
        else
        {
            ApplyShift(myTile, shiftAmount);
        }

        //Handles if the ringGroup for this tile turns off
        if (myTile.currentType == Tile.TileType.CarRow || myTile.currentType == Tile.TileType.PitRow) {
            Off();
        }

        // no rings when you first start
        if( myTile.myBackYardFormat == Tile.BackYardTileFormat.start && !myTile.fenceScript._enabled ) {
            ApplyLayout( RingLayout.OnlyFlat );
            validPlacement = false;
        }

        // Fixes the value for all the rings in this ringgroup
        RandomizeRingValue();

        //Always make the ring flat
        Quaternion target = Quaternion.identity;
        target.eulerAngles = new Vector3(0, 90, 0);
        transform.localRotation = target;

        return validPlacement;

    }

    // shifted ring position -- optimize?
    public void ApplyShift (Tile myTile, float shiftAmount) {
        if (Mathf.Abs(Mathf.Abs(transform.localPosition.z) - 0.5f) < 0.01f) {
            transform.localPosition = new Vector3(myTile.originalRingPos.x + shiftAmount, 0f + ringOffset, myTile.originalRingPos.z);
        }
        if (Mathf.Abs(Mathf.Abs(transform.localPosition.x) - 0.5f) < 0.01f) {
            transform.localPosition = new Vector3(myTile.originalRingPos.x, 0f + ringOffset, myTile.originalRingPos.z + shiftAmount);
        }
    }

    // apply a ring layout
    public void ApplyLayout( RingLayout layout ) {
        if( layout == RingLayout.OnlyJump ) {     // offset for just jump rings

            // all the way around
            for (int i = 0; i < rings.Count; i++) {
                float y = JUMP_BASE_Y;
                if ( i == 0 ) {            // rear middle
                    y += JUMP_INCR_Y;
                }
                else if (i >= 1) {     // back sides
                    y += (3 - i) * JUMP_INCR_Y;
                }
                Ring ring = rings[i];
                Vector3 position = ring.transform.localPosition;
                position.y = y;
                ring.transform.localPosition = position;
            }
        }
        else if (layout == RingLayout.High)
        {     // offset for ring on the 'field obstacle'

            // all the way up
            for (int i = 0; i < rings.Count; i++)
            {
                float y = 1.6f;
                Ring ring = rings[i];
                Vector3 position = ring.transform.localPosition;
                position.y = y;
                ring.transform.localPosition = position;
            }
        }
        else {                                    // offset all flat

            foreach (Ring ring in rings) {
                Vector3 position = ring.transform.localPosition;
                position.y = 0.5f;
                ring.transform.localPosition = position;
            }
        }
    }

    public static bool RingLayoutIncludesJump( RingLayout layout ) {
        return (layout == RingLayout.FlatAndJump || layout == RingLayout.OnlyJump);
    }



	// Determines what kind of ring goes on the tile
	public void RandomizeRingValue () {
        if( player == null ) {     // lazy instantiate?
            player = PlayerController.GetInstance; ;
        }

        // default metrics
        int doubleDist = FetchSettings.GetInstance.GetSetting<int>(GameValues.INITIAL_DIST_TO_DOUBLE, new string[] { "powerupSettings", "initialDistanceToDouble" });
        int tripleDist = FetchSettings.GetInstance.GetSetting<int>(GameValues.INITIAL_DIST_TO_TRIPLE, new string[] { "powerupSettings", "initialDistanceToTriple" });

        // got special powerup -- metrics
        int hasTriple = InventoryManager.instance.GetItemCount( InventoryManager.UpgradeableType.TripleValueCoins );
        if( hasTriple != 0 ) {
            float triplePowErVal = InventoryManager.instance.GetUpgradeValue(InventoryManager.UpgradeableType.TripleValueCoins);
            if( hasTriple < 3 ) {
                // level 1
                doubleDist = (int)triplePowErVal;
            }
            else {
                // level 2,3
                doubleDist = FetchSettings.GetInstance.GetSetting<int>(GameValues.MIN_DIST_TO_DOUBLE, new string[] { "powerupSettings", "minDistanceToDouble" });
                tripleDist = (int)triplePowErVal;
            }
        }

        // zero based for ring crazy
        int rcProgress = 1;

        // loop through rings
        foreach (Ring ring in rings) {

            Mesh coinType = null;

            // random ring roll
            float dice = UnityEngine.Random.value;

            // no multiplier powerup
            if ( hasTriple == 0 ) {
                ring._value = GameValues.BRONZE_VALUE;
                coinType = bronze;
            }
            // got double
            else if (hasTriple <= 2) {

                // far enough to start getting doubles
                if (player.Distance > doubleDist && dice < 0.5f) {
                    ring._value = GameValues.SILVER_VALUE;
                    coinType = silver;
                }
                // no double
                else {
                    ring._value = GameValues.BRONZE_VALUE;
                    coinType = bronze;
                }
            }
            // got triple
            else {

                // far enough to start getting triples
                if (player.Distance > tripleDist) {

                    if (dice < 0.33f) {
                        ring._value = GameValues.BRONZE_VALUE;
                        coinType = bronze;
                    }
                    else if( dice < 0.66f ) {
                        ring._value = GameValues.SILVER_VALUE;
                        coinType = silver;
                    }
                    else {
                        ring._value = GameValues.GOLD_VALUE;
                        coinType = gold;
                    }
                }
                // far enough to start getting doubles
                else if (player.Distance > doubleDist) {

                    if( dice < 0.5f ) {
                        ring._value = GameValues.SILVER_VALUE;
                        coinType = silver;
                    }
                    else {
                        ring._value = GameValues.BRONZE_VALUE;
                        coinType = bronze;
                    }
                }
                // no multiplier
                else {
                    ring._value = GameValues.BRONZE_VALUE;
                    coinType = bronze;
                }
            }

            // ring crazy
            ring._value *= rcProgress;

            // assign mesh
            (ring.transform.GetComponentInChildren(typeof(MeshFilter)) as MeshFilter).mesh = coinType;
        }
	}



    // construct color array
    private Color[] initColorArray( Color c, int count ) {
        Color[] array = new Color[ count ];
        for( int i = 0; i < count; i++ ) {
            array[ i ] = c;
        }
        return array;
    }



    // types of layouts
    public enum RingLayout{
        NoRings,                                    // special tiles where rings are not allowed
        OnlyFlat,                                   // outer flat, no jump on fence
        OnlyJump,                                    // offset all the way around
        FlatAndJump,                                // inner flat, outer jump
        High,                                       //High ring position
    }



    //Positions
    private const float FLAT_Y = 0.5f;

    private const float JUMP_BASE_Y = 0.8f;

    private const float JUMP_INCR_Y = 0.4f;

    private float ringOffset = 0;



}
