/*
 * Shows a player banner that fades in, stays up until CancelBanner is called, and then fades out
 * in half the time, with all durations scaled by GameSpeedController.speedModifier. currMsgShowing
 * blocks a repeat of the message already up, and bannerUp reports whether a banner is showing or
 * fading out.
 */
using UnityEngine;
using System.Collections;

public class BannerMessage : MonoBehaviour
{
    public Transform bannerBG;
    public UILabel label;
    public float showLength = 0.0f;

    private float origDur;

    public TweenAlpha labelAlphaTween;
    public TweenAlpha bgAlphaTween;

    private bool cancelBanner = false;

    private bool bannerUp;

    private string currMsgShowing = string.Empty;
	// Use this for initialization
	void Start ()
    {
        ResetTweens();
        // Taken before any scaling, so each run multiplies from the tween's starting duration
        // instead of compounding.
        origDur = bgAlphaTween.duration;
	}

	public void ShowName(string message, int player)
	{
		if(currMsgShowing == message || GameMain.instance.gameFinished)
			return;
		
		currMsgShowing = message;

        if (player == 0)
            bannerBG.GetComponent<UISlicedSprite>().spriteName = "orange-button-red";
        else
            bannerBG.GetComponent<UISlicedSprite>().spriteName = "orange-button";
            
		// Started by name so that a new banner can stop the previous run; cancelBanner is cleared
		// so that a cancel sent while nothing was showing does not close this banner at once.
		StopCoroutine("PlayTweens");
        cancelBanner = false;
		ResetTweens();
		
		label.text = message;

		// display banner for a set number of seconds
		StartCoroutine("PlayTweens");
	}

    void ResetTweens()
    {
        if (bgAlphaTween != null)
            bgAlphaTween.ResetAsForward();
        if (labelAlphaTween != null)
            labelAlphaTween.ResetAsForward();
    }

    private void OnEnable()
    {
    }

	IEnumerator PlayTweens()
	{
        bannerUp = true;
		bgAlphaTween.duration = origDur * GameSpeedController.speedModifier;
		labelAlphaTween.duration = origDur * GameSpeedController.speedModifier;
		
		bgAlphaTween.Play(true);
		labelAlphaTween.Play(true);

        // wait the duration of the tweens
        yield return new WaitForSeconds(origDur * GameSpeedController.speedModifier);

        float waitTill = Time.time + showLength;

        while (!cancelBanner)
        {
            yield return null;
        }
		// time up, fade out

		// when fading out, set tween dur to half
		bgAlphaTween.duration = origDur / 2.0f * GameSpeedController.speedModifier;
		labelAlphaTween.duration = origDur / 2.0f * GameSpeedController.speedModifier;

        bgAlphaTween.ResetAsBackward();
        labelAlphaTween.ResetAsBackward();

        bgAlphaTween.Play(false);
		labelAlphaTween.Play(false);
		
		// wait the duration of the tweens
		yield return new WaitForSeconds(origDur / 2.0f * GameSpeedController.speedModifier);

        currMsgShowing = string.Empty;
        bannerUp = false;
	}

    public bool CancelBanner()
    {
        Debug.Log("CancelBanner");
        cancelBanner = true;
        return bannerUp;
    }

    public float GetTweenDuration()
    {
        // Fade-in time plus 0.01 seconds, so 1.01 with the numbers above.
        return origDur * GameSpeedController.speedModifier + 0.01f;
    }
}
