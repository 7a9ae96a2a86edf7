/*
 * Moves this object between two anchor transforms, either instantly or by a linear move over
 * duration seconds. Show and Hide also play an optional scale tween: backward on Show, forward on
 * Hide. Every move first stops a running move coroutine, so the latest call wins. An interrupted
 * move leaves the object where it stopped, and the next move starts from there.
 */
using System.Collections;
using UnityEngine;
using com.amazon.device.iap;
public class GameObjectAnchorControl : MonoBehaviour
{
	public Transform transMain;
	public Transform transSecondary;
	public TweenScale scaleTween;
	
	public float duration = 1.5f;
	
	TweenPosition tweenObject;
	Transform target;
	bool animating = false;
	
	void Awake()
	{
	}
	
	public void Show(bool anim = false)
	{
		GameObjectTween (anim, transMain);
		ScaleTweening(anim, false);
	}
	
	
	public void ShowNoScale(bool anim = false)
	{
		GameObjectTween (anim, transMain);
	}
	
	public void Hide(bool anim = false)
	{
		GameObjectTween (anim, transSecondary);
		ScaleTweening(anim, true);
	}
	
	public void HideNoScale(bool anim = false)
	{
		GameObjectTween (anim, transSecondary);
	}

	void ScaleTweening(bool anim, bool forward)
	{
		if(scaleTween)
		{
			// A zero duration makes the scale tween jump straight to its end state.
			if(anim == false)
			{
				scaleTween.duration = 0.0f;
			}
			else
			{
				scaleTween.duration = duration;
			}
			scaleTween.Play(forward);
		}
	}
	
	void GameObjectTween(bool anim, Transform tar)
	{
		StopAllGOTweenAnims();
		target = tar;
		if(anim)
		{
			StartCoroutine("GameObjectTimedTween");
		}
		else
		{
			transform.position = target.position;
		}
	}
	
	IEnumerator GameObjectTimedTween()
	{
		if(target != null)
		{
			float tweenStart = Time.time;
			Vector3 from = transform.position;
			Vector3 to = target.transform.position;
			animating = true;
			while(tweenStart + duration > Time.time)
			{
				// T is the elapsed fraction. With duration 1.5 and 0.75 s elapsed, T = 1 -
				// 0.75/1.5 = 0.5, the midpoint. The clamp keeps late frames inside 0..1.
				float T = 1f - ((tweenStart + duration - Time.time)/duration);
				T = Mathf.Clamp(T,0f,1f);
				transform.position = Vector3.Lerp(from, to, T);
				yield return null;
			}
			animating = false;
			// The loop can exit before T reaches 1, so the final position is set exactly.
			transform.position = to;
		}
	}
	
	void StopAllGOTweenAnims()
	{
		if(animating)
		{
			// This stops every coroutine on this component, not only the move.
			StopAllCoroutines();
			animating = false;
		}
	}
}
