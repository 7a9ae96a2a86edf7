/*
 * Creates three Reel instances from the "Reel" resource and runs one spin across them. BeginSpin
 * stores the outcomes, Update starts the reels left to right, lets each later reel stop only after
 * the one before it has finished, and calls SpinnerManager.FinishSpin once all three are done.
 * LoadReels must run before a spin, and the outcome list needs at least three entries in left,
 * middle, right order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ReelSet : MonoBehaviour
{
	// Use this to fake latency
	public float spinLatency = 0.28f;
	
	public Reel leftReel;
	public Reel midReel;
	public Reel rightReel;

	public UISprite leftHighlight;
	public UISprite midHighlight;
	public UISprite rightHighlight;
	
	/// <summary>
	/// SPINNING only from BeginSpin until the right reel is launched; whether reels have finished
	/// is tracked by each Reel's own state.
	/// </summary>
	ReelState reelSetState = ReelState.IDLE;
	
	/// <summary>
	/// Holds the BeginSpin time and then the time the middle reel started, so each launch is
	/// measured from the previous one.
	/// </summary>
	float startSpinTime;
	
	List< ReelOutcome > winningSymbols;
	
	// Use this for initialization
	void Start ()
	{
		LoadReels();
	}
	
	void Update()
	{
		// Update() gets called, even when the reels aren't loaded -- before the
		// mod2 animations.
		if (leftReel == null)
		{
			return;
		}
		
		// A Reel leaves its idling phase only once bCanFinish is set, so these two checks make the
		// reels stop left to right.
		if (leftReel.state == ReelState.FINISHED)
		{
			midReel.bCanFinish = true;
		}
		
		if (midReel.state == ReelState.FINISHED)
		{
			rightReel.bCanFinish = true;
		}
		
		// Resetting all three to IDLE first makes this block run only once per spin.
		if (leftReel.state == ReelState.FINISHED && midReel.state == ReelState.FINISHED && rightReel.state == ReelState.FINISHED)
		{
			leftReel.state = ReelState.IDLE;
			midReel.state = ReelState.IDLE;
			rightReel.state = ReelState.IDLE;
			
			// Let spinner deal with the outcome
			SpinnerManager spinMan = SpinnerManager.GetInstance;
			
			spinMan.FinishSpin();
		}

		if (reelSetState == ReelState.IDLE)
		{
			return;
		}
		
		float currentClock = Time.fixedTime;
		
		if (leftReel.state == ReelState.IDLE)
		{
			leftReel.bCanFinish = true;
			leftReel.startSpin(currentClock, winningSymbols[0]);
		}
		else
		{
			// Each frame launches at most one reel. With the default 0.28 s latency and BeginSpin
			// at 10.0, the left reel starts on the next frame, the middle one after 10.28 and the
			// right one 0.28 s after the middle.
			if (midReel.state == ReelState.IDLE)
			{
				if (spinLatency < currentClock - startSpinTime )
				{
					midReel.bCanFinish = false;
			
					startSpinTime = currentClock;
					midReel.startSpin(currentClock, winningSymbols[1]);
				}
			}
			else
			{
				if (rightReel.state == ReelState.IDLE)
				{
					if (spinLatency < currentClock - startSpinTime)
					{
						rightReel.bCanFinish = false;
						rightReel.startSpin(currentClock, winningSymbols[2]);
						reelSetState = ReelState.IDLE;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Reads winningSymbols, so it must follow BeginSpin; each flash loop runs until
	/// DeactivateHighlights.
	/// </summary>
	public void ActivateHighlights()
	{
		if(winningSymbols[0].winning)
		{
			leftHighlight.gameObject.active = true;
			StartCoroutine(FlashHighlight(leftHighlight));
		}
		
		if(winningSymbols[1].winning)
		{
			midHighlight.gameObject.active = true;
			StartCoroutine(FlashHighlight(midHighlight));
		}
		
		if(winningSymbols[2].winning)
		{
			rightHighlight.gameObject.active = true;
			StartCoroutine(FlashHighlight(rightHighlight));
		}
		
	}
	
	IEnumerator FlashHighlight(UISprite highlightObject)
	{
		while(true)
		{
			highlightObject.gameObject.active = true;
			yield return new WaitForSeconds(0.3f);
			highlightObject.gameObject.active = false;
			yield return new WaitForSeconds(0.3f);
		}
	}
	
	public void DeactivateHighlights()
	{
		leftHighlight.gameObject.active = false;
		midHighlight.gameObject.active = false;
		rightHighlight.gameObject.active = false;
		
		StopAllCoroutines();
	}
	
	public void LoadReels()
	{
		GameObject reelPrefab = (GameObject)Resources.Load("Reel");
		
		// A second call returns here, so reels are not duplicated; each new reel is placed at its
		// highlight's local position.
		if(leftReel != null)
			return;
		
		leftReel = NGUITools.AddChild(gameObject, reelPrefab).GetComponent<Reel>();
		leftReel.name = "LeftReel";
		
		midReel = NGUITools.AddChild(gameObject, reelPrefab).GetComponent<Reel>();
		midReel.name = "MidReel";
		
		rightReel = NGUITools.AddChild(gameObject, reelPrefab).GetComponent<Reel>();
		rightReel.name = "RightReel";
		
		// Base the reels layer on the reel-set object.
		UtilScript.SetLayerRecursively(gameObject, gameObject.layer);
		
		leftReel.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		leftReel.transform.localPosition = leftHighlight.transform.localPosition;
		
		midReel.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		midReel.transform.localPosition = midHighlight.transform.localPosition;
		
		rightReel.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		rightReel.transform.localPosition = rightHighlight.transform.localPosition;
	}
	
	public void UnLoadReels()
	{
		leftReel.gameObject.SetActiveRecursively(false);
		Destroy(leftReel.gameObject, 2.0f);
		// Clearing the references makes Update skip the set and lets LoadReels build new reels,
		// while the old objects are destroyed after 2 s.
		leftReel = null;
		
		midReel.gameObject.SetActiveRecursively(false);
		Destroy(midReel.gameObject, 2.0f);
		midReel = null;
		
		rightReel.gameObject.SetActiveRecursively(false);
		Destroy(rightReel.gameObject, 2.0f);
		rightReel = null;
	}
	
	public void BeginSpin(List< ReelOutcome > reelSymbols)
	{
		startSpinTime = Time.fixedTime;
		reelSetState = ReelState.SPINNING;
		winningSymbols = reelSymbols;
	}
}
