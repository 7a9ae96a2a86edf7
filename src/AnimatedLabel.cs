/*
 * Plays a pulse tween on a label when its number changes: the tween runs forward, and its finish
 * callback plays it backward again.
 */
using UnityEngine;

public class AnimatedLabel : MonoBehaviour
{
    UILabel label;
    public UITweener tweenOnChangedVal;
    public ParticleSystem plusEffect;
    public ParticleSystem minusEffect;
	// Use this for initialization
	void Start ()
    {
        label = GetComponent<UILabel>();
        if (tweenOnChangedVal == null)
            tweenOnChangedVal = GetComponent<UITweener>();
        if (tweenOnChangedVal != null)
        {
            tweenOnChangedVal.eventReceiver = gameObject;
            tweenOnChangedVal.callWhenFinished = "FinishAnim";
        }
	}

    public void DoAnimation(string prevVal, string newVal)
    {
        int newNum;
        int prevNum;
        // Nothing plays unless both values parse as integers, so "5" to "7" plays but "5" to "-"
        // does not; a rise and a fall play the same tween.
        if (int.TryParse(prevVal, out prevNum) && int.TryParse(newVal, out newNum))
        {
            if (newNum > prevNum)
            {
                if (tweenOnChangedVal)
                {
                   tweenOnChangedVal.Play(true);
                }
            }
            else
            {
                if (tweenOnChangedVal)
                {
                    tweenOnChangedVal.Play(true);
                }
            }
        }
    }

    public void FinishAnim()
    {
        tweenOnChangedVal.Play(false);
    }
}
