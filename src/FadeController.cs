/*
 * Fades a full-screen child in and then out. PlayAlpha starts the forward tween and returns its
 * duration so callers can time work under the fade. A coroutine reverses the tween after that
 * duration plus 0.1 seconds, then hides the child. Calls made during a fade return the duration
 * without restarting it.
 */
using UnityEngine;
using System.Collections;

public class FadeController : MonoBehaviour 
{
	public static FadeController instance;

	public TweenAlpha fadeTween;
	public GameObject childObject;

	private int fadeRefCounts = 0;
	private bool isPlaying = false;

	private void Awake()
	{
		instance = this;
		childObject.SetActive(false);
	}

	public float PlayAlpha()
	{
		if(isPlaying)
		{
			return fadeTween.duration;
		}

		isPlaying = true;
		childObject.SetActive(true);
		fadeTween.ResetAsForward();
		fadeTween.Play(true);
		StartCoroutine("DeactivateFade");
		return fadeTween.duration;
	}

	IEnumerator DeactivateFade()
	{
		yield return new WaitForSeconds(fadeTween.duration + .1f);
		fadeTween.Play(false);
		yield return new WaitForSeconds(fadeTween.duration);
		childObject.SetActive(false);
		isPlaying = false;
	}
}
