/*
 * A label effect driven by the MenuEffect hooks: Init gathers every child tweener and hides, and
 * Reset hides again. PlayEffectNow moves the label onto a world-space point, sets its text and
 * replays all the tweens.
 */
using UnityEngine;

public class NumberDropAnim : MenuEffect
{
    public UILabel label = null;
    public UITweener[] tweenActions;

    public override void Init()
    {
        if (label == null)
        {
            label = GetComponentInChildren<UILabel>();
        }
        tweenActions = GetComponentsInChildren<UITweener>();
        Hide();
    }

    public override void Reset()
    {
        // disable animation
        Hide();
    }

    public void Hide()
    {
        foreach (UITweener tween in tweenActions)
        {
            // Tweens stay disabled until PlayEffectNow, whose Play(true) turns them back on.
            tween.enabled = false;
            tween.Reset();
        }
        label.text = "";
    }    

    /// <summary>
    /// Anim to fly from a world space location to target's world space location
    /// </summary>
    /// <param name="target">end points world space</param>
    /// <param name="msg">msg to show</param>
    public override void PlayEffectNow(Vector3 target, string msg, Vector3 startLocation)
    {
        // reset from fn start
        foreach (UITweener tween in tweenActions)
            tween.Reset();

        // The object is placed at the target itself, turned into the parent's local space, and the
        // tweens animate from there.
        Vector3 toPos = transform.parent.InverseTransformPoint(target);      
        transform.localPosition = toPos; // Need to reset the position here. some one is touching the transform but no idea who

        // A null message shows as an empty label.
        if (msg == null)
            label.text = "";
        else
            label.text = msg;

        // activeSelf checks only this object's own flag, not whether a parent is inactive.
        if (gameObject.activeSelf)
        {
            foreach (UITweener tween in tweenActions)
            {
                tween.Play(true);
            }
        }
    }

}
