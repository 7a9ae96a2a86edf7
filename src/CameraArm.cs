/*
 * Moves a camera rig onto the player's position every physics step and shifts, drops, raises,
 * turns, shakes or zooms the camera relative to it. Awake keeps one instance. Start caches the
 * player and tile generator that FixedUpdate and the coroutines read, so none of them may run
 * before Start. FixedUpdate starts DropCamera when the player slides on a SlideAvoidDeath or
 * JumpSlideAvoidDeath tile, and starts RaiseCamera once the tile is any other type. origCamPos and
 * origCamRot hold the resting pose that ResetCamera restores.
 */
using UnityEngine;
using System.Collections;

public class CameraArm : MonoBehaviour
{
    public enum CameraPosition
    {
        mainMenu, startGame
    }

    //CAMERA POSITIONS
    Vector3 startPosition = new Vector3(-5.913555f, 5.555769f, -18.90856f);
    Vector3 startRotation = new Vector3(4f, 125.1f, 0f);

    public bool turning = false;
    public bool dropCamera = false;

    public Transform myCamera;

    //Camera shake info
    Transform myTransform;
    Transform player;
    int shakeTimer = 0;

    //Singleton
    public static CameraArm instance;

    //sliding orig cam rot/pos
    Chaser chaser;
    PlayerController playerScript;
    TileGenerator tileGenerator;

    Vector3 origCamPos = Vector3.zero;
    Quaternion origCamRot = Quaternion.identity;

    public Transform mainCamTransform;

    //----------
    // AWAKE
    //----------
    void Awake()
    {
        // A second copy destroys its own GameObject and returns, so instance keeps pointing at the
        // first one loaded.
        if(instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
    }

    //----------
    // START
    //----------
    void Start()
    {
        myTransform = this.transform;
        playerScript = PlayerController.GetInstance;
        player = playerScript.gameObject.transform;

        tileGenerator = TileGenerator.GetInstance;
    }

    //Called when the game starts to set the camera position and rotation
    public void SetCameraPositionRotation()
    {
        myCamera.position = startPosition;
        myCamera.rotation = Quaternion.Euler(startRotation);
    }

    //Used for the first frame that the scene gets loaded to set the camera and player's position
    public void SetMainMenuOffsets()
    {
        myCamera.parent = player;
        myCamera.transform.localPosition = new Vector3(-2.220907f, 2.224928f, -2.384918f);
        myCamera.transform.localRotation = Quaternion.Euler(11.47043f, 43.56966f, 0.7010063f);
    }

    //----------
    // FIXED UPDATE
    //----------
    void FixedUpdate()
    {
        // In the main menu, the camera is put back under the player whenever something else has
        // become its parent.
        if(GameHud.GetInstance.inMainMenu && myCamera.parent != player)
        {
            SetMainMenuOffsets();
        }

        //----------
        // CAMERA DROP
        //----------
        if(playerScript.sliding > 0 && !playerScript.boosting && !dropCamera)
        {
            if(tileGenerator.currentTile.currentType == Tile.TileType.JumpSlideAvoidDeath || tileGenerator.currentTile.currentType == Tile.TileType.SlideAvoidDeath)
            {
                // Started by name so that StopCoroutine("DropCamera") in RaiseCamera and
                // ResetCamera can stop it. DropCamera sets dropCamera before its first yield, so
                // later steps on the same tile skip this branch.
                StartCoroutine("DropCamera");
            }
        }

        if(dropCamera && tileGenerator.currentTile.currentType != Tile.TileType.JumpSlideAvoidDeath && tileGenerator.currentTile.currentType != Tile.TileType.SlideAvoidDeath)
        {
            // RaiseCamera clears dropCamera before yielding, so it is started once per drop.
            StartCoroutine("RaiseCamera");
        }

        //----------
        // CATHER
        //----------
        if(chaser == null)
        {
            // Fetched lazily here; DropCamera and RaiseCamera dereference chaser, so they depend
            // on this having found an instance.
            chaser = Chaser.instance;
        }

        //----------
        // SET POSITION
        //----------
        myTransform.position = new Vector3(player.position.x, player.position.y, player.position.z);
    }

    private float GetCamPullBack()
    {
        // Scales by 0.35 the amount by which the vertical speed falls short of jumpSpeed. With
        // jumpSpeed 10 and vertical speed -4 it gives 0.35 * 6 = 2.1, and at full jump speed it
        // gives 0.
        return (0.35f * (playerScript.jumpSpeed - Mathf.Abs(playerScript.GetVerticalSpeed())));
    }

    //----------
    // SET INITAL CAMERA POSITION
    //----------
    public void SetInitialCameraPos()
    {
        // Vector3.zero means "not captured yet", so the local position is recorded once. The
        // rotation is captured again whenever the camera's yaw has changed, for example after a
        // Turn.
        if(origCamPos == Vector3.zero)
        {
            origCamPos = myCamera.localPosition;
        }
        if(origCamRot == Quaternion.identity || origCamRot.eulerAngles.y != myCamera.transform.rotation.eulerAngles.y)
        {
            origCamRot = myCamera.rotation;
        }
        if(BendShaderManager.instance)
        {
            // -1.917 is the same z offset that SetLocalCameraPos uses for the third-person camera.
            BendShaderManager.instance.SetCameraDistance(-1.917f);
        }
    }

    public void SetLocalCameraPos(bool isThirdPerson)
    {
        // Third person hangs the camera on this arm, 2.935 up and 1.917 back, pitched down 35
        // degrees. Otherwise it is parented to the player's head, placed at the head and given a
        // fixed local rotation.
        if(isThirdPerson)
        {
            myCamera.parent = this.myTransform;
            myCamera.localPosition = new Vector3(0, 2.935f, -1.917f);
            myCamera.eulerAngles = new Vector3(35, 0, 0);
        }
        else
        {
            myCamera.parent = playerScript.GetHeadTransform();
            myCamera.position = playerScript.GetHeadTransform().position;
            myCamera.localEulerAngles = new Vector3(280.632f, 84.87147f, 25.46148f);
        }
    }

    //----------
    // DROP CAMERA
    //----------
    IEnumerator DropCamera()
    {
        StopCoroutine("RaiseCamera");
        chaser.makeInvisible = true;

        dropCamera = true;

        if(origCamPos == Vector3.zero)
        {
            origCamPos = myCamera.transform.localPosition;
        }
        if(origCamRot == Quaternion.identity || origCamRot.eulerAngles.y != myCamera.transform.rotation.eulerAngles.y)
        {
            origCamRot = myCamera.transform.rotation;
        }

        // The starting pitch is removed in seven equal slices, one after each wait, so the camera
        // ends level. A 35 degree pitch turns by -5 degrees per step.
        float rotateAmount = myCamera.rotation.eulerAngles.x;

        for(int i = 0; i < 7; i++)
        {
            // Each step moves the camera at most 0.7145 units toward a point 0.5 above the arm.
            // Seven steps cover up to about 5 units, and the camera stops once it reaches that
            // height.
            myCamera.position = Vector3.MoveTowards(myCamera.position, new Vector3(myCamera.position.x, ((myTransform.position.y) + 0.5f), myCamera.position.z), 0.7145f);
            yield return new WaitForSeconds(0.0125f);

            myCamera.Rotate(-rotateAmount/7, 0, 0);
        }
    }

    //Called when the playing ends falling because he fell off platform
    IEnumerator RaiseCamera()
    {
        StopCoroutine("DropCamera");

        dropCamera = false;

        // Outside a started game, only the flag is cleared and the camera stays where it is.
        if(!tileGenerator.startGame)
        {
            yield break;
        }

        // yAmount is how far the camera sits below its resting local height. The target is that
        // far above the arm, minus the 0.5 the drop added. The pitch returns toward the main
        // camera's pitch in seven slices.
        float yAmount = origCamPos.y - myCamera.transform.localPosition.y;
        float rotateAmount = mainCamTransform.rotation.eulerAngles.x - myCamera.rotation.eulerAngles.x;

        for(int i = 0; i < 7; i++)
        {
            myCamera.position = Vector3.MoveTowards(myCamera.position, new Vector3(myCamera.position.x, ((myTransform.position.y) + yAmount - 0.5f), myCamera.position.z), 0.7145f);
            yield return new WaitForSeconds(0.0125f);

            myCamera.Rotate(rotateAmount/7, 0, 0);
        }

        chaser.makeInvisible = false;

        ResetCamera();
    }

    //----------
    // RESET CAMERA
    //----------
    public void ResetCamera()
    {
        this.StopCoroutine("RaiseCamera");
        this.StopCoroutine("DropCamera");

        Quaternion tempQuaternion = Quaternion.identity;
        // Pitch comes from the stored resting rotation, and yaw and roll come from the arm, so a
        // reset after a Turn keeps the new heading.
        tempQuaternion.eulerAngles = new Vector3(origCamRot.eulerAngles.x, myTransform.rotation.eulerAngles.y, myTransform.rotation.eulerAngles.z);

        myCamera.transform.rotation = tempQuaternion;
        myCamera.localPosition = origCamPos;
    }

    //----------
    // TURN
    //----------
    public void Turn(float direction)
    {
        StartCoroutine(TurnRoutine(direction));
    }

    private IEnumerator TurnRoutine(float direction)
    {
        turning = true;

        // Ten steps of direction*9 degrees: direction 1 turns the arm 90 degrees one way and -1
        // turns it 90 degrees the other way.
        for(int i = 0; i < 10; i++)
        {
            myTransform.Rotate(0, direction*9, 0);
            yield return new WaitForSeconds(0.01f);
        }

        turning = false;
    }

    public void ScreenShake(bool dead)
    {
        // A timer above zero means a shake is running, so it only gets its timer reset and no
        // second routine starts. A death shake lasts 30 ticks instead of 16.
        if(shakeTimer > 0)
        {
            shakeTimer = 16;

            if(dead)
            {
                shakeTimer = 30;
            }
        }
        else
        {
            shakeTimer = 16;

            if(dead)
            {
                shakeTimer = 30;
            }

			StartCoroutine("ScreenShakeRoutine");
        }
    }

    public void StopShaking()
    {
        shakeTimer = 0;
    }

    /// <summary>
    /// Each 0.04 s tick alternates: even counts put the camera back at the position saved when the
    /// shake began, and odd counts jolt it up to 0.2 units along its own x and y. 16 ticks last
    /// about 0.64 s and 30 last about 1.2 s. StopShaking ends the loop at the next check, and then
    /// the saved position is restored.
    /// </summary>
    public IEnumerator ScreenShakeRoutine()
    {
        Vector3 originalCamPos = myCamera.localPosition;

        while(shakeTimer > 0)
        {
            if(shakeTimer % 2 == 0)
            {
                //track cam position
                myCamera.localPosition = originalCamPos;
            }
            else
            {
                myCamera.Translate(Random.Range(-0.2f, 0.2f), Random.Range(-0.2f, 0.2f), 0);
            }

            shakeTimer--;

            yield return new WaitForSeconds(0.04f);
        }

        myCamera.localPosition = originalCamPos;
    }

    /// <summary>
    /// Camera stuff for the finish
    /// </summary>
    public void FinishLineCameraFinish()
    {
        StartCoroutine(CameraZoomRoutine());
    }


    /// <summary>
    /// Detaches the camera and, over three seconds, moves it toward a point 0.5 to the right of the
    /// player's starting x, at head height and 2 less than the head on z, while easing its pitch to
    /// 0. The target's y and z are read again each frame, so the camera follows a moving player.
    /// </summary>
    private IEnumerator CameraZoomRoutine()
    {
        myCamera.parent = null;
        float startTime = Time.time;
        Vector3 startPos = myCamera.position;
        Vector3 targetPos = new Vector3(player.position.x + 0.5f, playerScript.GetHeadTransform().position.y, player.position.z + 10.5f);
        Quaternion temp = Quaternion.identity;
        float startRot = myCamera.rotation.eulerAngles.x;

        while(Time.time < startTime + 3.0f)
        {
            targetPos.y = playerScript.GetHeadTransform().position.y;
            targetPos.z = playerScript.GetHeadTransform().position.z -2f;


            myCamera.position = Vector3.Lerp(startPos, targetPos, (Time.time - startTime)/3.0f);

            temp.eulerAngles = new Vector3(Mathf.Lerp(startRot, 0, (Time.time - startTime)/3.0f), myCamera.rotation.eulerAngles.y, myCamera.rotation.eulerAngles.z);

            myCamera.rotation = temp;

            yield return new WaitForEndOfFrame();
        }
    }
}
