/*
 * Shows a label with optional scale-in, fade-in and spin, holds it, then plays each chosen tween
 * in reverse and clears the text. Each ShowFancyText call resets the label and stops the previous
 * EffectTimer through StopAllCoroutines before starting a new one.
 */
using UnityEngine;
using System.Collections;

public class FancyTextEffect : MonoBehaviour {
	public float	effectTime;
	
	private UILabel	myLabel;
	private TweenScale myTweenScale;
	private TweenAlpha myTweenAlpha;
	private Spin mySpin;
	private int numTimesToSpin;
	
	void Awake () {
		myLabel = GetComponent<UILabel>();
		myTweenScale = GetComponent<TweenScale>();
		myTweenAlpha = GetComponent<TweenAlpha>();
		mySpin = GetComponent<Spin>();
		
		myTweenScale.duration = effectTime;
		myTweenAlpha.duration = effectTime;
		
		// For example, an effectTime of 1.2 gives 3.4, which truncates to 3 turns.
		numTimesToSpin = (int)((effectTime/0.5f)+1);
	}
	
	public void ShowFancyText (string textToShow, float textSize, Color textColor, float timeToShow, bool doScaleTween, bool doFadeTween, bool doSpinTween) {
		StopAllCoroutines();
		mySpin.doSpin = false;
		transform.localRotation = Quaternion.identity;
		myLabel.text = string.Empty;
		myLabel.transform.localScale = textSize * Vector3.one;
		myLabel.color = textColor;
		
		if( doScaleTween == true ) {
			if( doSpinTween == true ) {
				// Linear scaling while spinning, bounce otherwise.
				myTweenScale.method = UITweener.Method.Linear;
			} else {
				myTweenScale.method = UITweener.Method.BounceOut;
			}
			
			myTweenScale.transform.localScale = Vector3.zero;
			myTweenScale.from = Vector3.zero;
			myTweenScale.to = Vector3.one * textSize;
			
			myTweenScale.Play(true);
		}

		if( doFadeTween == true ) {
			myTweenAlpha.Reset();
			myTweenAlpha.Play(true);
		}
			
		if( doSpinTween == true ) {
			// Sets the rate so the spin completes numTimesToSpin turns in effectTime, e.g. -3 /
			// 1.2 = -2.5 rev/s. The exit spin at 734 uses the opposite sign.
			mySpin.rotationsPerSecond = new Vector3(0.0f, 0.0f, -1.0f*numTimesToSpin/effectTime);
			mySpin.doSpin = true;
		}
		
		myLabel.text = textToShow;
		
		//Timer that turns system off after multiple tweens are finished
		StartCoroutine(EffectTimer(timeToShow, doScaleTween, doFadeTween, doSpinTween));
	}
	
	/// <summary>
	/// Timeline: effectTime of intro, then the spin stops, waitTime of hold, the reversed tweens,
	/// effectTime of outro, then the text is cleared; the total is 2 × effectTime + waitTime.
	/// </summary>
	IEnumerator EffectTimer(float waitTime, bool doScaleTween, bool doFadeTween, bool doSpinTween) {
		yield return new WaitForSeconds(effectTime);	//Wait for spin to end
		
		mySpin.doSpin = false;
		transform.localRotation = Quaternion.identity;
		
		yield return new WaitForSeconds(waitTime);
		
		if( doScaleTween == true ) {
			myTweenScale.Play(false);
		}
		
		if( doFadeTween == true ) {
			myTweenAlpha.Play(false);
		}
		
		if( doSpinTween == true ) {
			mySpin.rotationsPerSecond = new Vector3(0.0f, 0.0f, 1.0f*numTimesToSpin/effectTime);
			mySpin.doSpin = true;
		}
		
		yield return new WaitForSeconds(effectTime);
		mySpin.doSpin = false;
	
		myLabel.text = string.Empty;
	}
}
