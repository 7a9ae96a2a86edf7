/*
 * Plays a sprite animation a set number of times and restarts it from its end callback. It can
 * hide the sprite once the count is used up.
 */
using UnityEngine;

public class PlayAnimationTriggered : MonoBehaviour
{
    UISprite associatedSprite;
    
    //Animation to play
    public UISpriteAnimation myAnim = null;

    public bool disableBetweenPlays;
    
    /// <summary>
    /// Plays still to run; AnimDone takes one off each time the animation ends.
    /// </summary>
    private int timesToPlayAnim = 0; // the initial
    
    // Use this for initialization
    void Start()
    {
        // get the sprite of this animation and disable it.
        associatedSprite = myAnim.GetComponent<UISprite>();
        // assume the state so we disable the sprite.
        associatedSprite.enabled = false;

        myAnim.eventListener = gameObject;
        myAnim.callOnDone = "AnimDone";
    }

    public void PlayAnim(string namePrefix, int timesToPlay = 1)
    {
    }

    void AnimDone()
    {
        // With a count of 3, two ends restart the animation and the third one stops it; at zero or
        // below, the sprite is hidden if disableBetweenPlays is set.
        timesToPlayAnim--;
        if (timesToPlayAnim <= 0)
        {
            // disable the associated sprite at the end
            if (disableBetweenPlays)
                associatedSprite.enabled = false;
        }
        else
        {
            myAnim.Reset();
        }
    }    
}
