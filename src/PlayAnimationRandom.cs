/*
 * Replays a sprite animation again and again on a timer, after an optional first wait. It can hide
 * the sprite after each play.
 */
using UnityEngine;

public class PlayAnimationRandom : MonoBehaviour
{
    UISprite associatedSprite;

    //Animation to play
    public UISpriteAnimation myAnim = null;

    //Min and max amount of seconds to wait until playing the animation
    public Vector2 timeInterval;

    // so a few seconds after the game starts, start things off. otherwise they'll all start at once
    public float initialWait;
    public bool disableBetweenPlays;

    // Use this for initialization
    void Start()
    {
        associatedSprite = myAnim.GetComponent<UISprite>();

        // The animation is told to call AnimDone on this object when it ends.
        myAnim.eventListener = gameObject;
        myAnim.callOnDone = "AnimDone";

        // A negative initialWait is swapped for a random wait inside timeInterval.
        if (initialWait < 0)
            initialWait = UnityEngine.Random.Range(timeInterval.x, timeInterval.y);
        //Call animation playback to start after a given interval
        InvokeRepeating("ResetAnim", initialWait, UnityEngine.Random.Range(timeInterval.x, timeInterval.y));
    }

    void ResetAnim()
    {
        // The sprite is turned back on because AnimDone may have hidden it after the last play.
        associatedSprite.enabled = true;
        myAnim.Reset();
    }

    void AnimDone()
    {
        if (disableBetweenPlays)
            associatedSprite.enabled = false;
    }

}
