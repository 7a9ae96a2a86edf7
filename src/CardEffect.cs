/*
 * Animates one card's visuals: drawing it face down from a draw point into its hand slot with a
 * flip to the front, shrinking it away when played or discarded, zooming it, flashing a white
 * overlay and showing a "will be played" highlight. Awake sets the scale from startSize and caches
 * widgets, and Start caches the tween components and their authored durations, so Start must run
 * before any effect that uses myTweenScale. A draw goes from DrawCard or StartingDrawCard into
 * CardDrawEffect, which prepares the card and then runs MoveCard and FlipCard side by side. Most
 * timings are multiplied by GameSpeedController.speedModifier, and the public effect methods
 * return a duration that callers can wait on.
 */
using UnityEngine;
using System.Collections;

public class CardEffect : MonoBehaviour {
	private TweenRotation myTweenRot;
	private TweenPosition myTweenPos;
	private TweenScale myTweenScale;
	/// <summary>
	/// Authored scale-tween duration captured in Start, so each effect sets the duration from this
	/// base instead of compounding the speed modifier.
	/// </summary>
	private float myTweenScaleDur;
	private MenuParticles discardedCardParticles;
	private MenuParticles playedCardParticles;
	private Spin mySpin;
	
	public float 	startSize = 1.2f;
	
	public GameObject 	backCard;
	public UILabel	 	cardInfoLabel;
	private string		cardInfoString;
	
	public GameObject 	cardFrontObject;
	public GameObject 	cardBackObject;
	public TweenPosition 	cardBobTween;
	public TweenScale	cardFlipTween;
	/// <summary>
	/// Overwritten in Start with the flip tween's authored duration; FlipCard scales it by the
	/// speed modifier on every flip.
	/// </summary>
	public float				cardFlipTweenDurOrig;
	
	public UISprite[]		flashSprites;
	
	/// <summary>
	/// Scale after Awake applies startSize, e.g. 1.2 gives (1.2, 1.2, 1.2); Reset, PrepareCardDraw
	/// and ZoomIn all work from it.
	/// </summary>
	private Vector3	origScale;
	/// <summary>
	/// Widgets found under the card at Awake; RefreshWidgets flags them so they redraw while the
	/// card moves.
	/// </summary>
	private UIWidget[] widgets;
	
	public TweenAlpha	willPlayTween;
	
	private float	moveTime1 = 0.4f;
	private float	moveTime2 = 0.5f;
	
	/// <summary>
	/// Slot from the latest draw call, read only by GetTotalTweenTime.
	/// </summary>
	private int lastSlot;
	
	/// <summary>
	/// Guards WillBePlayed so repeated calls don't restart the highlight tween.
	/// </summary>
	private bool willPlayActive = false;
	
	void Awake() {
		transform.localScale = startSize * Vector3.one;
		origScale = transform.localScale;
		
		widgets = this.GetComponentsInChildren<UIWidget>();
	}
	
	void Start () {
		myTweenRot = GetComponent<TweenRotation>();
		myTweenPos = GetComponent<TweenPosition>();
		myTweenScale = GetComponent<TweenScale>();
		myTweenScaleDur = myTweenScale.duration;
		
		mySpin = GetComponent<Spin>();
		StopSpin();
		
		discardedCardParticles = UIHandler.instance.discardCardParticles as MenuParticles;
		playedCardParticles = UIHandler.instance.playedCardParticles as MenuParticles;
		cardFlipTweenDurOrig = cardFlipTween.duration;
	}
	
	public float RegularEffect(bool forward = true) {
		// Shrinks from the current size to zero, e.g. a base of 0.5 s at modifier 0.5 gives 0.25
		// s.
		myTweenScale.duration = myTweenScaleDur * GameSpeedController.speedModifier;
		myTweenScale.from = transform.localScale;
		myTweenScale.to = Vector3.zero;
		myTweenScale.method = UITweener.Method.BounceOut;

		myTweenScale.Play(forward);
		myTweenScale.Reset();
		
		// Particles and sound fire at 70% of the shrink.
		StartCoroutine(DelayParticles(playedCardParticles, myTweenScale.duration*0.7f));
		
		return myTweenScale.duration;
	}
	
	public float DiscardEffect(bool forward = true) {
		// Shrinks the card and moves it to the discard position at the same time through
		// TweenController, with spin on; the returned time equals the tween length.
		TweenController.Instance.TweenTransToScale(transform, Vector3.zero, myTweenScaleDur*GameSpeedController.speedModifier, 0f);
		TweenController.Instance.TweenTransToPos(transform, UIHandler.instance.discardPosition.position, myTweenScaleDur*GameSpeedController.speedModifier,0f);
		
		mySpin.doSpin = true;
		
		StartCoroutine(DelayParticles(discardedCardParticles, myTweenScaleDur*0.7f*GameSpeedController.speedModifier));
		
		return myTweenScaleDur*GameSpeedController.speedModifier;
	}
	
	/// <summary>
	/// Waits, plays the sacrifice sound even when particle is null, then plays the effect 0.1 in
	/// front of the card on z. It calls PlayEffectNow on the given instance directly, without
	/// PlayEffect's pool rotation.
	/// </summary>
	IEnumerator DelayParticles(MenuParticles particle, float waitTime) {
		yield return new WaitForSeconds(waitTime);
		
		SoundManager.GetInstance.PlaySoundFromResources("Sounds/Arcomage/sacrifice", SoundManager.SoundType.GameSounds);
		if (particle != null) {
			Vector3 target = transform.position;
			target.z -= 0.1f;
			if (particle) {
				particle.PlayEffectNow(target, string.Empty, target);
			}
		}
	}
	
	public float ZoomIn () {
		myTweenScale.duration = myTweenScaleDur * GameSpeedController.speedModifier;
		myTweenScale.from = transform.localScale;
		// Target is origScale times the popup's zoom factor, so zooming an already scaled card
		// doesn't compound.
		myTweenScale.to = origScale * CardPopupMenu.instance.GetZoomInScale();
		myTweenScale.method = UITweener.Method.EaseOut;

		myTweenScale.Play(true);
		myTweenScale.Reset();
		
		// Invoke calls FormatInfoText by name, so renaming that method breaks this call without a
		// compile error.
		Invoke("FormatInfoText", 0.1f);
		
		return myTweenScale.duration;
	}
	
	public void Reset () {
		// Requires a TriggerCheck on the same object; a card being dragged keeps its rotation and
		// scale.
		if( GetComponent<TriggerCheck>().IsDragging() == true ) {
			return;
		}
		StopSpin();
		transform.localRotation = Quaternion.identity;
		// myTweenScale is only set in Start, so before Start the scale is left unchanged.
		if( myTweenScale != null ) {
			transform.localScale = origScale;
		}
	}
	
	public void StopSpin() {
		if( mySpin != null ) {
			mySpin.doSpin = false;
		}
	}
	
	public void DrawEffect(int slot = 0) {		
		DrawCard(slot, false, false);
	}
	
	/// <summary>
	/// Snaps the card to the AI or player draw point at its original scale, face down, and rewinds
	/// the flip tween so the next Play(true) starts from the beginning.
	/// </summary>
	public void PrepareCardDraw( bool forAi )
	{
		if( forAi == true ) {
			transform.position = CardHandler.instance.aiCardDrawPosition.position;	
		}
		else {
			transform.position = CardHandler.instance.cardDrawPosition.position;
		}
		transform.localScale = origScale;
		
		transform.rotation = Quaternion.identity;
		ShowBack();
		cardFlipTween.ResetAsForward();
	}
	
	public float StartingDrawCard( int slot )
	{
		lastSlot = slot;
		
		StartCoroutine(CardDrawEffect( slot, false, true, true));
		
		return GetTotalTweenTime();
	}
	
	public float DrawCard( int slot, bool forAi = false, bool startingDraw = false)
	{
		lastSlot = slot;
		
		StartCoroutine(CardDrawEffect( slot, forAi, startingDraw ));
		
		return GetTotalTweenTime();
	}
	
	/// <summary>
	/// Opening-hand draws are staggered by slot, e.g. slot 3 waits 0.9 s at modifier 1, and other
	/// draws wait a fixed 0.25 s. AI cards are never flipped here, so they stay face down.
	/// </summary>
	IEnumerator CardDrawEffect(int slot, bool forAi, bool startingDraw = false, bool showInFanPosition = false)
	{
		PrepareCardDraw( forAi );
		
		if(startingDraw == true) {
			yield return new WaitForSeconds(0.3f*slot * GameSpeedController.speedModifier);
		} else {
			yield return new WaitForSeconds(0.25f * GameSpeedController.speedModifier);
		}
		
		// Only StartingDrawCard sets both flags; DrawCard with startingDraw alone still takes the
		// normal path.
		if (startingDraw == true && showInFanPosition == true)
		{
			StartCoroutine(MoveCard(slot, forAi, true));
			if( forAi == false ) {
				StartCoroutine( FlipCard(false, true ) );
			}
		}
		else
		{			
			StartCoroutine( MoveCard(slot, forAi) );
			
			if( forAi == false ) {
				StartCoroutine( FlipCard() );
			}
		}
	}
	
	/// <summary>
	/// Moves the card in two stages: an awaited lerp to the drop point, then tweens to the parent's
	/// position and rotation. Opening hands skip the first stage and go to
	/// fannedCardPositions[slot-1], so slot is 1-based there and must be at least 1.
	/// </summary>
	IEnumerator MoveCard( int slot, bool forAi, bool startingVisuals = false ) {
		RefreshWidgets();
		
		transform.rotation = Quaternion.identity;		
		
		if( startingVisuals == false ) {
			if( forAi == true ) {
				yield return StartCoroutine(TweenController.Instance.LerpTransPos(transform, CardHandler.instance.aiCardDropPosition.position, moveTime1 * GameSpeedController.speedModifier, 0f));
			}
			else {
				yield return StartCoroutine(TweenController.Instance.LerpTransPos(transform, CardHandler.instance.cardDropPosition.position, moveTime1 * GameSpeedController.speedModifier, 0f));
			}
		}
		
		RefreshWidgets();
		
		// Puts the card on the parent's z first, so the final tween only changes x and y.
		Vector3 fromTweenPos = new Vector3(transform.position.x, transform.position.y, transform.parent.position.z);
		transform.position = fromTweenPos;
		
		if( startingVisuals == false ) {
			TweenController.Instance.TweenTransToPos(transform, transform.parent.position, moveTime2 * GameSpeedController.speedModifier, 0f);
			TweenController.Instance.TweenTransToRot(transform, transform.parent.rotation, moveTime2 * GameSpeedController.speedModifier, 0f, new System.Action(this.RefreshWidgets));
		} else {
			TweenController.Instance.TweenTransToPos(transform, CardHandler.instance.fannedCardPositions[slot-1].position, moveTime2 * GameSpeedController.speedModifier, 0f);
			TweenController.Instance.TweenTransToRot(transform, CardHandler.instance.fannedCardPositions[slot-1].rotation, moveTime2 * GameSpeedController.speedModifier, 0f, new System.Action(this.RefreshWidgets));
			TweenController.Instance.TweenTransToScale(transform, CardHandler.instance.fannedCardPositions[slot-1].localScale, moveTime2 * GameSpeedController.speedModifier, 0f);
		}
		
		// AICardEffect is told the draw finished after the final tween time plus one more frame.
		if( forAi == true ) {
			yield return new WaitForSeconds(moveTime2 * GameSpeedController.speedModifier);
			
			yield return null;
			
			AICardEffect.instance.DrawCardComplete(slot);
		}
		
		RefreshWidgets();
	}
	
	/// <summary>
	/// Estimate, not measured: (0.4 + 0.5 + 0.5 * slot) * modifier, e.g. slot 2 at modifier 1 gives
	/// 1.9 s.
	/// </summary>
	private float GetTotalTweenTime() {
		return (moveTime1 + moveTime2 + 0.5f*lastSlot)*GameSpeedController.speedModifier;
	}
	
	public void RefreshWidgets() {
		foreach( UIWidget w in widgets ) {
			w.refresh = true;
		}
	}
	
	/// <summary>
	/// Plays the flip tween forward, swaps to the front face at its end with the card sound, then
	/// plays it backward, so the face change falls between the two halves. The pre-delay is not
	/// scaled by the speed modifier.
	/// </summary>
	public IEnumerator FlipCard( bool forAi = false, bool startingVisual = false )
	{
		if( startingVisual == false ) {	//Don't wait for visuals
			if( forAi == true ) {
				yield return new WaitForSeconds(0.2f);
			}
			else {
				yield return new WaitForSeconds(0.1f);
			}
		}
		
		//FLIP OVER
		cardFlipTween.duration = cardFlipTweenDurOrig * GameSpeedController.speedModifier;
		cardFlipTween.Play(true);
		
		yield return new WaitForSeconds(cardFlipTween.duration);
		
		SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_Card, SoundManager.SoundType.GameSounds);
		
		ShowFront();
		
		cardFlipTween.Play(false);
		
		yield return new WaitForSeconds(cardFlipTween.duration);
	}
	
	public void ShowFront() {
		cardFrontObject.SetActive(true);
		cardBackObject.SetActive(false);
	}
	
	public void ShowBack() {
		cardFrontObject.SetActive(false);
		cardBackObject.SetActive(true);
	}
	
	public void PlayCardFlash( float T ) {
		StartCoroutine(CardFlash( T ));
	}

	/// <summary>
	/// Fades the overlay in over T, then switches it off at once.
	/// </summary>
	private IEnumerator CardFlash(float T) 
	{
		SetWhiteOverLay( true, T );
		
		yield return new WaitForSeconds(T);
	
		SetWhiteOverLay( false, 0f );
	}
	
	/// <summary>
	/// When on, the sprites fade from transparent to opaque white; when off, the colours are
	/// swapped so they fade out. A T of zero or less applies the colour instantly and toggles the
	/// sprite objects; otherwise TweenFlashSpriteCol animates the change.
	/// </summary>
	public void SetWhiteOverLay( bool on, float T )
	{
		Color colOn = new Color( 1f, 1f, 1f, 1f);
		Color colOff = new Color( 1f, 1f, 1f, 0f);
		
		if (!on)
		{
			colOff.a = 1f;	//Need to change here too or it takes over
			colOn.a = 0f;
		}
		
		if( T <= 0f ) {
			foreach( UISprite sprite in flashSprites ) {
				if( on == true ) {	//Put back
					sprite.gameObject.SetActive( true );
				} else {	//Overlay off
					sprite.gameObject.SetActive( false );
				}
				
				sprite.color = colOn;
			}
		} else {
			StartCoroutine(TweenFlashSpriteCol(on, colOff, colOn, T));
		}
	}
	
	/// <summary>
	/// Lerps by elapsed Time.time, e.g. 0.3 s into 1.2 s gives T = 0.25. The final loop sets
	/// finalCol exactly, because the last frame can stop short of 1.
	/// </summary>
	IEnumerator TweenFlashSpriteCol(bool on, Color startingCol, Color finalCol, float tweenTime)
	{
		foreach(UISprite flashSprite in flashSprites)
		{
			flashSprite.gameObject.SetActive(true);
			flashSprite.color = startingCol;
		}
		
		float tweenStartTime = Time.time;
		while (tweenStartTime + tweenTime > Time.time)
		{
			float T = (Time.time - tweenStartTime) / tweenTime;
			
			foreach(UISprite flashSprite in flashSprites)
			{
				flashSprite.color = Color.Lerp(startingCol, finalCol, T);
			}
			
			yield return null;
		}
		
		//Make sure we end with the correct color
		foreach(UISprite flashSprite in flashSprites)
		{
			flashSprite.color = finalCol;

			if (!on)
			{
				flashSprite.gameObject.SetActive(false);
			}
		}
	}
	
	public bool IsZoomedIn () {
		if( CardPopupMenu.instance != null ) {
			return CardPopupMenu.instance.PopupVisible();
		}

		return false;
	}
	
	public void StoreInfoText () {
		if( cardInfoLabel != null ) {
			cardInfoString = cardInfoLabel.text;
		}
	}
	
	/// <summary>
	/// Restores the text saved by StoreInfoText; the zoomed layout allows 4 lines instead of 3. If
	/// StoreInfoText hasn't run, cardInfoString is still null.
	/// </summary>
	public void FormatInfoText () {
		if( cardInfoLabel == null ) {
			return;
		}
		
		if( this.IsZoomedIn() ) {
			cardInfoLabel.transform.localScale = (14.5f) * Vector3.one;
			cardInfoLabel.lineWidth = 166;
			cardInfoLabel.maxLineCount = 4;
			cardInfoLabel.text = cardInfoString;
		} else {
			cardInfoLabel.transform.localScale = (14.5f) * Vector3.one;
			cardInfoLabel.lineWidth = 166;
			cardInfoLabel.maxLineCount = 3;
			cardInfoLabel.text = cardInfoString;
		}
	}
	
	public void WillBePlayed() {
		if( willPlayActive == true ) {
			return;
		}
		
		willPlayActive = true;
		willPlayTween.ResetAsForward();
		willPlayTween.gameObject.SetActive( true );
		willPlayTween.Play(true);
	}
	
	/// <summary>
	/// Rewinds and hides the highlight and clears the guard, so the next WillBePlayed shows it
	/// again.
	/// </summary>
	public void WontBePlayed() {
		willPlayActive = false;
		willPlayTween.ResetAsForward();
		willPlayTween.gameObject.SetActive(false);
	}
}
