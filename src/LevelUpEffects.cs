/*
 * Plays optional scale and alpha tweens forward, holds them, plays them back, then resets them and
 * deactivates the object. Each tween is used only if it is assigned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelUpEffects : MonoBehaviour {
	public TweenScale scale;
	public TweenAlpha alpha;
	public float leaveUpTime = 1;

	public void PlayEffects()
	{
		if(scale != null){
			scale.Reset();
		}
		
		if(alpha != null){
			alpha.Reset();
		}
		
		if(scale != null){
			scale.Play(true);
		}
		
		if(alpha != null){
			alpha.Play(true);
		}
		
		StartCoroutine(Disable());
	}
	
	IEnumerator Disable(){
		// With alpha duration 0.5 and leaveUpTime 1, it waits 1.5 s, plays in reverse, waits 1.25
		// s, resets and hides the object.
		float duration = alpha != null ? alpha.duration : (scale != null ? scale.duration : 0f);
		yield return new WaitForSeconds(duration + 1f);
		
		if(scale != null){
			scale.Play(false);
		}
		
		if(alpha != null){
			alpha.Play(false);
		}
		
		yield return new WaitForSeconds(leaveUpTime + duration/2);
		
		if(scale != null){
			scale.Reset();
		}
		
		if(alpha != null){
			alpha.Reset();
		}
		
		this.gameObject.SetActive(false);
	}
}
