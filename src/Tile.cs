using UnityEngine;
using System;
using System.Collections.Generic;

public class Tile : MonoBehaviour
{

    public TileGenerator.TileSet myTileSet;             //Tileset this tile belongs to
    public TileType myType;                 //The type of tile this is (based on the tile's purpose)
    public BackYardTileFormat myBackYardFormat;               // also category

    public bool mustexitBack;               //The player must exit this tiles back side
    public bool exitBack;                   //Can the player exit this tile on the back side (and continue along the tile)
    public bool exitLeft;                   //Can the player exit this tile on the left side
    public bool exitForward;                //Can the player exit this tile on the foward side (but not continue along this tile after going through the gate)
    public bool exitRight;                  //Can the player exit this tile on the right side
    public bool jump;                       //Does the player jump over an obstacle on this tile
    public bool slide;                      //Does the player slide under an obstacle on this tile
    public bool stumble;                    //Does this tile have a pack or cone that the player is suppose to stumble to miss
    public bool pit;                        //Does this tile have a pit that the player needs to jump over
    public bool trench;                     //Does this tile have a catch the player must fall over
    public bool pathTile;                   //Is this a path tile, the wider version only used on straight tiles to allow dodges to the left or right
    public bool obstacle;
    public bool turn;
    public bool middlePit;
    public bool startPit;
    public bool physicsObjects;
    public bool forbidPowerUp;              //Power ups are forbidden on this tile
    public bool forbidAccessory;            //Tile Accessories are forbidden on this tile
    public int ringCounter = 0;             //The counter variable for the ring collection, starts at 0 and when it reaches ringLength, it resets to 0
    public int ringLength;                  //How many rings to pass before resetting their collidable value to active
    public int rotation;                    //What is the rotation 0, 90, 180, or 270 based around the level pieces
    public int weight;                      //How much does the weight impact its likelihood to spawn
    public int probability;                 //How likely is it to spawn based on adjustment probabilities
    public int currentProbability;          //How likely is it to spawn based on difficulty rating
    public bool available;                  //Is this tile currently in a tile bin and ready to be swapped
    public bool startTile = false;          //Is this tile the start tile, used for harder warning sounds and other tile properties
    public bool continuePit;
    public bool playerAlreadyTurned;        //Player already turn from behind in direction of tile
    public int tCounter = 0;                //The pit counter variable
    public Collider slideCollider;          //For slide obstacles, determines what colliders are above the yard vs on the ramp
    public GameObject tile;                 //Gameobject holding the tile's mesh
    public RingGroup ringGroup;             // single row
    public RingGroup jumpRingGroup;         // extra rings for obstacles
    public Vector3 originalRingPos;         //Original ring position, provided by the ring spawn point
    public Transform ringSpawnPoint;        //Location object to base the ring positions off of
    public RingGroup.RingLayout ringLayout;
    public bool permanentBlockingObject;    //turns on all the blocking sections upon being placed, keep it off
    public Transform blockingObject;        //Gets each meshrenderer's material list and adds the materials to a list it keeps
    public Transform directionReference;    //the direction for how the mesh is placed
    public GameObject newChaser;         //If the first player have to die or slide out of a long pit tile, this is the holder for the new chaser to appear
    public BillboardSprite billboardSprite; //for the jumping and sliding, if there are billboard tiles added
    public List<Renderer> sceneryObjects;   // scenery objects placed on this object that are optional (maybe appear on road yard?)
    public List<MeshColorizer> meshColorizers = new List<MeshColorizer>();

    [HideInInspector]
    public List<Material> blockingMaterials;      //List of blocking materials to fade out when the player gets close, as an alpha texture
    [HideInInspector]
    public PowerupControl currentPowerUp;           //Active powerup on the tile
    [HideInInspector]
    public List<Rigidbody> rigidBodies;
    [HideInInspector]
    public List<Collider> colliders;
    [HideInInspector]           // if true, kills all jumps and physics objects
    public bool killTile = false;
    [HideInInspector]
    public List<TileAccessory> accessoryList;
    public bool needsAccessoryAdded;

    private Renderer[] myRenderers;

    [HideInInspector]
    public bool pitStartWithEnd = false;

    private TruckAds myTruckAds;

    public BackyardFences fenceScript;
    // fun on tile
    [HideInInspector]
    public TruckBackUp truckBackupScript;
    [HideInInspector]
    public ResetPhysicsObject resetPhysicsScript;
    [HideInInspector]
    public PaintBuckets bucketsScript;

    public int distanceVal;
    public int numberToAddToPool = 4;
    private int fatGuyTimerIncrease = 50;

    //Build a tile information struct, that makes it easier to move it
    public struct BuildInfo {
        public TileType _type;
        public TileGenerator.TileSet _tileSet;
        public BuildInfo(TileType type, TileGenerator.TileSet tileSet) {
            this._type = type;
            this._tileSet = tileSet;
        }
    }

    private void OnEnable() {
        Smush();

        // lazy instantiate
        if (player == null) {
            player = PlayerController.GetInstance;
        }
    }
    public void Smush() {
        //Smush The Scenery
        bool alt = (this.transform.position.z / 10) % 2 == 0;
        int sceneryCount = 0;
        Renderers( true );
        if (sceneryObjects.Count > 0) {
            foreach (Renderer scenery in sceneryObjects) {
                if (scenery) {
                    scenery.enabled = false;
                    if (UnityEngine.Random.value < 0.25f && !alt) {
                        scenery.enabled = true;
                        sceneryCount++;
                    }
                    if (sceneryCount >= 10) {
                        break;
                    }
                }
            }
        }
    }

    void Awake () {
        accessoryList = new List<TileAccessory>();
               
        myTruckAds = GetComponent<TruckAds>();

        blockingMaterials = new List<Material>(); 

        //Set the currentType to myType, will be used to allow tiles to have multiple functions without creating a new prefab
        currentType = myType;

        if (ringSpawnPoint){
            //Get the original ring position based on the transform provided
            originalRingPos = ringSpawnPoint.localPosition;
        }

        // cache to avoid GetComponentInChildren call spikes
        if( myRenderers == null || myRenderers.Length == 0 ) {
            myRenderers = GetComponentsInChildren<Renderer>();
        }

        if (permanentBlockingObject){
            MeshRenderer[] blockingMeshes = blockingObject.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < blockingMeshes.Length; i++) {
                foreach (Material mat in blockingMeshes[i].materials) {
                    blockingMaterials.Add(mat);
                }
            }
        }

        truckBackupScript = GetComponentInChildren<TruckBackUp>();
        resetPhysicsScript = GetComponent<ResetPhysicsObject>();
        bucketsScript = GetComponentInChildren<PaintBuckets>();

        // off until moved into any position
        Renderers( false );
	}

    public void Renderers (bool enabled) {

        foreach (Renderer any in myRenderers) {
            // skip backyard scenery if it's visible
            if( sceneryObjects.Contains( any ) || any.CompareTag( "PoolGuy" ) ) {
                // ignore
            }
            else {
                any.enabled = enabled;
            }
        }

        if (enabled) {
            foreach (MeshColorizer meshColorize in meshColorizers) {
                meshColorize.UpdateColor();
            }
        }
    }

    // position tilt based on straight/curve
    public void Tilt (int distance, float speed) {
        if (distance == 6) {
            foreach (TileAccessory accessory in accessoryList) {
                accessory.transform.localRotation = Quaternion.identity;
            }
        }
    }

    public void ResetStartPosition() {
    }

    public void DisableRailStart () {
        foreach (TileAccessory accessory in accessoryList) {
            if (accessory.name.Contains("RailStart")) {
                accessory.transform.localPosition = new Vector3(100, 100, 100);
            }
        }
    }

    public enum TileFormat {
        terrain,        //Tile that has no ring spawn points, power up spawn points, tile accessory spawn points, etc., it can be a perfectly flat or have terrain
        straight,       //The only straight tiles allowed are 180 degrees from the previous tile
        turn,           //Tile that must involve a 90 degree turn
        pit,            //Special needs, tiles that have a minimum of two pit style accessories
        trench,         //Special needs, tiles that have a minimum of two trench style accessories
        specific,       //Some tiles need to placed only in certain locations and not randomized, functions like start and end tiles
        any,            //The tile can have any box/straight, fence/straight, tree/straight, base/straight (whatever the parent name is)
        finish,         //Tile that holds the finish line as it's main mesh
    }

    //The type of tile this is
    public enum TileType{
        JumpAvoidDeath,
        JumpLeanAvoidDeath,
        JumpSlideAvoidDeath,
        CarRow,
        SlideAvoidDeath,
        Straight,
        StumbleCenter,
        StumbleSide,
        PitRow,
        Turn,
        Exclude,
        ToRoof,
        ToFrontYard,
        TerrainTile,
        FastTurn,
        ToYard,
        FinishLine,
    }

    public TileType currentType;

    // backyard parkour
    public enum BackYardTileFormat {
        exclude,
        start,
        middle,
        end,
        spacer1,
        spacer2,
        spacer3,
        spacer4,
    }

    //CHARACTER STUFF, morph it to support all characters, alter most likely tile doesn't need to know about this, unsure
    public FatGuyScript fatGuy;
    public FatGuyScript specialFatGuy;
    public Renderer specialTree;

    private TilePoolManager tilePoolManager;
    private PlayerController player;

    public Renderer lightBridge;
    List<Material> shadowMats;
    int currShadowMat;

    int colorIndex;
    int[] colors = { (int)ColorCode.RED, (int)ColorCode.YELLOW, (int)ColorCode.BLUE, (int)ColorCode.ORANGE, (int)ColorCode.GREEN, (int)ColorCode.PURPLE };
}
