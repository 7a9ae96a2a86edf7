/*
 * Drives how one card in the hand reacts while it is pressed and dragged. A press starts
 * OffsetCard, which slides the card toward the touch point plus a fixed offset, and shows the
 * discard option when play is allowed. A drag starts ScaleDragEffect, which squashes the card's
 * scale from recent pointer motion until the drag ends. Release, OnRelease, ResetHidden and the
 * release branch of OnPress clear isDragging, which the coroutines poll to stop. Every handler
 * bails out while the card popup menu is visible, and the card's object name must be its 1-based
 * hand position.
 */
using UnityEngine;
using System.Collections;

public class WhilePressedOffset : MonoBehaviour
{
	private float percentOffsetDone = 0.0f;
	/// <summary>
	/// Local-space shift added to the press target; OffsetCard also adds 40 on x per hand position.
	/// </summary>
	internal Vector3 offset = new Vector3(-205.0f, 325.0f, 0.0f);
	internal Vector3 cache;
	private float offsetSpeed = 3f;
	public float sensitivity;
	public bool ready = false; // used to prevent fiddling with card pos at game start

	/// <summary>
	/// Per-axis clamp for sampled pointer motion in ScaleDragEffect; values below minSensitivity
	/// (half of it on y) count as no motion.
	/// </summary>
	private float maxSensitivity = 30;
	private float minSensitivity = 1;

	private bool isDragging = false;
	private bool wasLeft = false;
	private bool wasUp = false;
	private	bool shouldWait = false;

	private float maxRotation = 0.3f;

	private Vector2 initialMousePosition;


	private UIDragObject nguiDragObj;
	Vector3 mousePos;

	[HideInInspector]
	public int draggedFrames;

	public void Start() {
		cache = transform.localPosition;
		initialMousePosition = new Vector2(cache.x, cache.y);
		nguiDragObj = GetComponent<UIDragObject>();
	}

	// Called when Card is tapped
	void OnPress(bool isPressed) {
		if (isPressed)
		{
			if(CardPopupMenu.instance.IsVisible()) {
				return;
			}

			draggedFrames = 0;
			
			mousePos = Input.mousePosition;

			// Started by name so that Release can stop it with StopCoroutine(string).
			StartCoroutine("OffsetCard");

			var gm = GameMain.instance;

			// The object name is parsed as the hand position, so card "1" maps to index 0; a
			// non-numeric name makes int.Parse throw FormatException.
			Card card = gm.GetCardAtIndex(int.Parse(name) - 1);

			Debug.Log("Showing sacrifice object, card is " + card.name + ", rarity " + card.cardRarity);

			if (gm.CanPlay())
			{
				CardHandler.instance.ShowDiscard(true, card.GetCardReward());
			}
		}
		else
		{
			// Resetting progress lets the next press replay the full slide.
			percentOffsetDone = 0;
			if(nguiDragObj != null) nguiDragObj.adjustOffset = Vector3.zero;
			
			if(CardPopupMenu.instance.IsVisible()){
				return;
			}
			
			transform.rotation = Quaternion.identity;
			isDragging = false;  
		}
		
	}

	public void Release()
	{
		StopCoroutine("OffsetCard");
	}
	
	// Called while the card is dragged
	void OnDrag(){
		if (CardPopupMenu.instance.IsVisible())
		{
			return;
		}

		draggedFrames++;

		if(!isDragging){
			StartCoroutine(ScaleDragEffect());
		}


		//keep an eye on the card to make sure it doesnt fly off screen
		if(nguiDragObj != null) KeepOnScreen();

		isDragging = true;

	}

	private void KeepOnScreen() {
		// Clamps only the left edge, in world units.
		if (transform.position.x < -1.3f) {
			var pos = transform.position;
			pos.x = -1.3f;
			transform.position = pos;
		}
	}
			                    
	// intro animation: offset card by preset transform values
	IEnumerator OffsetCard()
	{
		if (nguiDragObj == null) yield break;

		var realWorldPos = ShakeEffect.instance.GetComponent<Camera>().ScreenToWorldPoint(mousePos);

		realWorldPos.z = transform.position.z;

		// Moves the touch point to world space at the card's depth and then into the card's local
		// space, so newOffset is the gap from card to touch plus the fixed offset.
		Vector3 newOffset = transform.InverseTransformPoint(realWorldPos);

		newOffset += offset;

		// Card "2" gets 80 more on x than the bare offset.
		newOffset.x += (int.Parse(this.name) * 40);
			
		// Each frame adds offsetSpeed*deltaTime to progress and moves the card by that same
		// fraction of newOffset. At speed 3 the loop ends after about 1/3 second, with the card
		// moved by roughly newOffset and overshooting by at most one frame's step.
		while(percentOffsetDone < 1)
		{
			
			percentOffsetDone += offsetSpeed * Time.deltaTime;
			transform.localPosition += offsetSpeed * Time.deltaTime * newOffset;
			KeepOnScreen();
			yield return new WaitForEndOfFrame();			
		}

		nguiDragObj.adjustOffset = Vector3.zero;
	}

	// prevent fiddling with card pos at start
	public void Delay(float delay) {
		StartCoroutine(DelayedReady(delay));
	}

	IEnumerator DelayedReady(float delay) {
		ready = false;
		yield return new WaitForSeconds(delay);
		ready = true;
	}
	
	public void OnRelease()
	{
		percentOffsetDone = 0;
		if(nguiDragObj != null) nguiDragObj.adjustOffset = Vector3.zero;
		
		if(CardPopupMenu.instance.IsVisible()){
			return;
		}
		
		transform.rotation = Quaternion.identity;
		isDragging = false;
	}
	
	public bool IsDragging() {
		return isDragging;
	}

	public void ResetHidden() {

		//undo any press effect if user released card while popup was opening
		if(CardPopupMenu.instance.IsVisible()){
			return;
		}

		// Restores the position cached in Start with z zeroed, plus default rotation and unit
		// scale.
		cache.z = 0.0f;
		this.gameObject.transform.localPosition = cache;
		this.gameObject.transform.localRotation = Quaternion.identity;
		this.gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		isDragging = false;
	}

	// Effect shows what picking a card up does by playing a user action animation
	IEnumerator ScaleDragEffect()
	{
		
		isDragging = true;
		
		// Runs until something clears isDragging; the checks after each yield stop it soon after
		// the card is let go.
		while(isDragging) {

			// wait for intro sequence
			while (!ready) {
				yield return new WaitForEndOfFrame();
			}
			// we have time to release the card ..
			if (!isDragging) yield break;


			Vector2 initMousePosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			
			
			// Sample time
			yield return new WaitForSeconds(.01f);	

			if (!isDragging) yield break;
			
			Vector2 finalMousePosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			
			// Leftward and upward motion give positive values. Example with sensitivity 1: moving
			// 10 pixels left gives scaleX 10, inside the clamp, and scaleY 0.
			float scaleX = (initMousePosition.x - finalMousePosition.x) * sensitivity;
			float scaleY = (finalMousePosition.y - initMousePosition.y) * sensitivity;
			
			
			//cap both values
			if(scaleX > maxSensitivity) scaleX = maxSensitivity;
			else if(scaleX < -maxSensitivity) scaleX = -maxSensitivity;
			else if(scaleX > 0 && scaleX < minSensitivity) scaleX = 0;
			else if(scaleX < 0 && scaleX > -minSensitivity) scaleX = 0;
			
			if(scaleY > maxSensitivity) scaleY = maxSensitivity;
			else if(scaleY < -maxSensitivity) scaleY = -maxSensitivity;
			else if(scaleY > 0 && scaleY < minSensitivity/2) scaleY = 0;
			else if(scaleY < 0 && scaleY > -minSensitivity/2) scaleY = 0;
			
			// Only one axis is kept, and x wins when both moved.
			if(scaleX != 0 && scaleY != 0) scaleY = 0;
			
			
			wasLeft = scaleX > 0;
			wasUp = scaleY > 0;
			
			if(!shouldWait){
				
				if (!isDragging) yield break;
				
				// Each factor falls between 0.7 and 1. Continuing the example, 1 - 10/30*0.3 gives
				// 0.9 and a target scale of (2.0, 2.2, 1); with no motion the target is (2.2, 2.2,
				// 1).
				scaleX = 1-Mathf.Abs(scaleX/maxSensitivity) * maxRotation;
				scaleY = 1-Mathf.Abs(scaleY/maxSensitivity) * maxRotation;
				
				Vector3 newScale = new Vector3( 0.2f + 2.0f * scaleX , 0.2f + 2.0f * scaleY, 1);
				
				TweenController.Instance.TweenTransToScale(gameObject.transform, newScale, 0.1f);
				
				yield return null;
				
			}
		}
	}
}
