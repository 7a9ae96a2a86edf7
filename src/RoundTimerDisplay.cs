/*
 * Shows a countdown panel for the player or the opponent that slides in and out with a position
 * tween. ShowTimer stores a completion callback, and counting starts once the panel is in place.
 * Update counts down in real time and hides the panel on expiry. When hiding ends, OnHideComplete
 * fires the callback once and clears it.
 */
using UnityEngine;
using System.Collections;

public class RoundTimerDisplay : MonoBehaviour  {

	public delegate void OnTimerCompleteDel();
	
	public static RoundTimerDisplay playerTimer;
	public static RoundTimerDisplay opponentTimer;
	
	[HideInInspector]
	public bool isPlayerTimer;
	
	public UILabel timerText;
	public GameObject childPanel;
	
	private float useTimeout;
	public float timerTimeout = 10f;
	
	public TweenPosition tweenPosition;
	
	private bool showing;

	private float timerShowTime;
	private bool animatedIn;
		
	private OnTimerCompleteDel OnTimerComplete = () => {};
	
	private float doubleTurnPaddingTime = 1f;

	void Awake() {
		// An object whose name starts with Opp registers as the static opponentTimer and any other
		// as playerTimer, so a later instance replaces an earlier one of the same kind.
		if (name.StartsWith("Opp")) {
			isPlayerTimer = false;
			opponentTimer = this;
		} else {
			isPlayerTimer = true;
			playerTimer = this;
		}
	}
	
	public void ShowTimer( bool animate, OnTimerCompleteDel onComplete = null ) {
		OnTimerComplete = onComplete ?? (() => {});
		
		childPanel.SetActive(true);
		
		animatedIn = animate;
		
		timerText.text = " ";
		
		if (animate) {
			if (gameObject.transform.localPosition != tweenPosition.to) {
				tweenPosition.Play(true);
				StartCoroutine(WaitForTweenComplete(OnShowComplete));	
			}
	
		} else {
			gameObject.transform.localPosition = tweenPosition.to;
			OnShowComplete();
		}
		
	}

	/// <summary>
	/// A non-positive argument falls back to timerTimeout, and the clock restarts from now either
	/// way; realtimeSinceStartup ignores Time.timeScale.
	/// </summary>
	public void RestartTimer(float resetWithTime = 0 ) {
		if (resetWithTime > 0)
			useTimeout = resetWithTime;
		else
			useTimeout = timerTimeout;
		
		timerShowTime = Time.realtimeSinceStartup;
	}

	void Update() {
		if (showing) {
			if (Time.realtimeSinceStartup <= (useTimeout + timerShowTime)) {
				
				
				// The {0:#} format rounds to whole seconds and prints nothing once the value
				// rounds to zero.
				timerText.text = string.Format("{0:#}", useTimeout - (Time.realtimeSinceStartup - timerShowTime));
				
				
				
	
			} else {
				

				timerText.text = string.Empty;
				// The callback is kept here, so on expiry it fires when hiding finishes.
				HideTimer(true, false);
			}
		}
	
			
	}
	


	/// <summary>
	/// Passing resetCallback discards the stored callback, so a manual hide does not trigger it.
	/// </summary>
	public void HideTimer( bool animate, bool resetCallback = false ) {
		if (resetCallback)
			OnTimerComplete = () => {};
		
		showing = false;
		
		
		if (animate) {
			if (gameObject.transform.localPosition != tweenPosition.from) {
				tweenPosition.Play(false);
				StartCoroutine(WaitForTweenComplete(OnHideComplete));
			}
			
		} else {
			gameObject.transform.localPosition = tweenPosition.from;
			OnHideComplete();
		}
		
	}

	private IEnumerator WaitForTweenComplete(System.Action onComplete) {
		// Polls once per frame until the tween component disables itself.
		while(tweenPosition.enabled) {
			yield return null;
		}
		
		onComplete();
	}

	private void OnShowComplete() {
		
		useTimeout = timerTimeout;
		timerShowTime = Time.realtimeSinceStartup;
		
		showing = true;	
		
	}

	private void OnHideComplete() {
		
		OnTimerComplete();
		timerShowTime = 0;
		// Cleared after firing so that each ShowTimer callback runs at most once.
		OnTimerComplete = () => {};

		childPanel.SetActive(false);	
	}
		
}
