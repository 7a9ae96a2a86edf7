/*
 * A floating label that flies from where it first sat toward a target transform, with scale and
 * alpha tweens running beside the move. Awake caches the start position, child sprites and any
 * TweenScale, then hides everything. ShowMessage resets the tweens, sets their end points, colours
 * and fills the label, shows the sprites and plays the tweens if the object is active. Hide clears
 * the label and turns the sprites off until the next message.
 */
using UnityEngine;
using System.Collections;

public class MovingText : MonoBehaviour
{
    public UILabel label = null;
    public TweenPosition tweenAction = null;
    private TweenScale tweenScale = null;
    public TweenAlpha[] tweenAlphas;
    UISprite[] sprites = null;
    /// <summary>
    /// Every ShowMessage restarts the move from this point, so it must be read in Awake before any
    /// tween has moved the transform.
    /// </summary>
    Vector3 localStartPos;

    void Awake()
    {
        if (label == null)
        {
            label = GetComponent<UILabel>();
        }
        // store the starting pos before the tweens start msgin' with it.
        localStartPos = transform.localPosition;
        // Store the sprites for background colors and what!
        sprites = GetComponentsInChildren<UISprite>();
        tweenScale = GetComponent<TweenScale>();
        // Hiding in Awake means the label starts empty, with its background sprites off.
        Hide();
    }

    public void Hide()
    {
        tweenAction.Reset();
        foreach (TweenAlpha alpha in tweenAlphas)
            alpha.Reset();
        label.text = "";
        foreach (UISprite sprite in sprites)
            sprite.enabled = false;
    }

    public float ShowMessage(string msg, Color c, Transform target)
    {
        tweenAction.Reset();
        foreach (TweenAlpha alpha in tweenAlphas)
            alpha.Reset();

        Vector3 fromPos = localStartPos;
        tweenAction.from = fromPos;

        // TweenPosition works on localPosition, so the target's world position is turned into the
        // parent's local space.
        Vector3 toPos = transform.parent.InverseTransformPoint(target.position);
        // The end point keeps the target's x and y, but its z is set 200 units below this object's
        // current local z.
        toPos.z = transform.localPosition.z - 200f; // whoa - WTF; kludge dont get the sprites!
        tweenAction.to = toPos;

        label.color = c;
        label.text = msg;

        foreach (UISprite sprite in sprites)
            sprite.enabled = true;
        // Snapping back to the start keeps the first frame of the tween from beginning wherever
        // the transform was left.
        transform.localPosition = tweenAction.from; // Need to reset the position here. some one is touching the transform but no idea who
        float delayTime = tweenAction.duration;        
        if (gameObject.active)
        {
            tweenAction.Play(true);
            if (tweenScale != null)
            {
                if (tweenScale.duration > delayTime)
                    delayTime = tweenScale.duration;
                tweenScale.Play(true);
            }
            foreach (TweenAlpha alpha in tweenAlphas)
            {
                if (alpha.duration > delayTime)
                    delayTime = alpha.duration;
                alpha.Play(true);
            }
        }       
        // The caller gets the longest tween duration, or the position tween's duration when the
        // object was inactive and nothing played.
        return delayTime;
    }

    IEnumerator DelayedMove()
    {
        yield return new WaitForSeconds(0.7f);
        if (gameObject.active)
        {
            tweenAction.Play(true);
            foreach (TweenAlpha alpha in tweenAlphas)
                alpha.Play(true);
        }
    }

    void NowAlpha()
    {
    }
}
