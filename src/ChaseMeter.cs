using UnityEngine;

public class ChaseMeter : MonoBehaviour
{
    #region Members
    //Static variable to reference this object from other scripts
    private static ChaseMeter myInstance;

    //Reference to objects in the Scene
    public ChaseMeterFaceGroup player;
    private Transform myPlayerTransform;
    public SpriteSharesSheet chaseMeter;
    private Transform myChaseMeterTransform;
    public Chaser chaser;

    private PlayerController playerControl;
    private Camera guiCamera;
    private GameHud gameHud;

    //bools
    [HideInInspector]
    public bool gameOver;
    #endregion

    #region Getters/Setters
    public static ChaseMeter GetInstance
    {
        get
        {
            return myInstance;
        }
    }
    #endregion

    #region Unity built-in methods
    //Use for refferencing other classes and initializing 
    void Awake()
    {

        if (myInstance != null)
        {
            Destroy(gameObject);
            return;
        }
        myInstance = this;

        gameOver = false;
        chaser = Chaser.instance;
        
        //Destroy ChaseMeter to prevent slow FPS on certain Models
        if (UtilScript.isShittyDevice()) {
            gameObject.SetActiveRecursively(false);
        }

    }

    // Use this for initialization
    // Being the Player Chase Meter icon
    void Start()
    {
        gameHud = GameHud.GetInstance;

        playerControl = PlayerController.GetInstance;

        Init();
    }

    /// <summary>
    /// Re-initialize the players position.
    /// </summary>
    public void Init()
    {
        //Destroy ChaseMeter to prevent slow FPS on certain Models
        if (UtilScript.isShittyDevice())
        {
            gameObject.SetActiveRecursively(false);
            return;
        }
        
        if (playerControl == null)
        {
            playerControl = PlayerController.GetInstance;
        }
        
        myChaseMeterTransform = chaseMeter.transform;
        //Set player position relative to chase meter
        Vector3 pos = new Vector3(myChaseMeterTransform.position.x, myChaseMeterTransform.position.y + 0.28f, myChaseMeterTransform.position.z - 0.01f);

        if (player)
        {
            Destroy(player.gameObject);
        }
        player = Instantiate(playerControl.myFaceGroup, pos, Quaternion.identity) as ChaseMeterFaceGroup;
        player.transform.parent = transform;

        player.ActivateFace(ChaseMeterFaceGroup.Face.far);
        myPlayerTransform = player.transform;
    }

    // lerp player icon along tappable portion of Chase Meter and set the position to that lerp's value.
    // Also position the chasers icon to the same position.
    void Update()
    {

        //Destroy ChaseMeter to prevent slow FPS on certain Models
        if (UtilScript.isShittyDevice())
        {
            return;
        }
        
        if (chaser == null)
        {
            chaser = Chaser.instance;
        }
        
        AdjustSprite();

        
        if (chaser.targetStep <= 2)
        {
            chaser.GetFaceGroup.ActivateFace(ChaseMeterFaceGroup.Face.close);
            player.ActivateFace(ChaseMeterFaceGroup.Face.close);
        }
        else if (chaser.targetStep <= 4)
        {
            chaser.GetFaceGroup.ActivateFace(ChaseMeterFaceGroup.Face.medium);
            player.ActivateFace(ChaseMeterFaceGroup.Face.medium);
        }
        else
        {
            chaser.GetFaceGroup.ActivateFace(ChaseMeterFaceGroup.Face.far);
            player.ActivateFace(ChaseMeterFaceGroup.Face.far);
        }

    }
    #endregion

    #region Public & Protected Methods
    private void AdjustSprite()
    {

        //Destroy ChaseMeter to prevent slow FPS on certain Models
        if (UtilScript.isShittyDevice())
        {
            return;
        }
        
        if (chaser.tackle)
        {
            return;
        }

        //Error correction - if any references are missing, re-initialize
        //NOTE: likely due to the object not being active in the Start() phase
        if (player == null || myPlayerTransform == null || myChaseMeterTransform == null)
        {
            Init();
        }

        float playerLerpDistance = (myPlayerTransform.position.y - myChaseMeterTransform.position.y) * chaser.CalculateOffset();
        playerLerpDistance = Mathf.Clamp(playerLerpDistance, 0f, 0.58f);

        Vector3 playerPos = new Vector3(myPlayerTransform.position.x, myPlayerTransform.position.y - playerLerpDistance, myPlayerTransform.position.z);
        //The chaser's face will lerp or move to the same position as the player
        if (playerControl.Distance < 2)
        {
            chaser.GetFaceGroup.transform.position = playerPos;
        }
        else
        {
            chaser.GetFaceGroup.transform.position = Vector3.Lerp(chaser.GetFaceGroup.transform.position, playerPos, 0.2f);
        }
    }
    #endregion
}
