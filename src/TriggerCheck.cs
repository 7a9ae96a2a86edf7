/*
 * Handles the press, drag and release of one card in hand, and on release decides whether the card
 * is played, sacrificed in the discard zone, or sent back to its slot. OnPress starts the gesture:
 * it flags dragging, lifts and enlarges the card through OrientCard, and starts OffsetCard to
 * slide the card toward the finger. While dragging, Update asks FingerOnDiscard and FingerOnPlay
 * which screen zone the finger is in, and toggles the spiral particles, the sacrifice sprite and
 * the card's play highlight to match. The release branch of OnPress reads the same zone checks to
 * choose the outcome. The object's name is parsed as the card's one-based hand slot, so it must
 * hold only digits.
 */
using UnityEngine;
using System.Collections;

public class TriggerCheck : MonoBehaviour
{
	private bool doNothing = true;
	
	internal bool canDiscard;
	public UIButtonColor button;
    public GameObject cardShadow;
    public GameObject foregroundPanel;
	/// <summary>
	/// Local position taken in Start. ResetHidden and ForceReset snap the card back here with z
	/// forced to 0.
	/// </summary>
	public Vector3 cache;
	public TweenPosition dragOffset;

	private bool isDragging;
    private float startDragTime;
	private bool isPlayed;
	
	private CardEffect cardEffect;

    private float minXForPlay;
    private float maxXForPlay;
    private float minYForPlay;
    private float minXForDiscard;
    private float maxXForDiscard;
    private float maxYForDiscard;
	
	private bool lastDragState;
	
	private bool wasFingerOnDiscard;
	
	private bool wasFingerOnPlay;
	
	/// <summary>
	/// Counts the FingerOnDiscard calls made since the finger last sat in the discard zone. While
	/// the count is below framesToCheck, the zone still reports true.
	/// </summary>
	private int framesSinceRelease;
	private int framesSinceReleasePlay;
	
	/// <summary>
	/// Grace window in calls. A zone test keeps answering true for this many calls after the finger
	/// leaves the zone, so a release in the frame right after leaving still counts.
	/// </summary>
	private int framesToCheck = 2;
	
	/// <summary>
	/// Progress of OffsetCard's slide, from 0 to 1. It must go back to 0 after a gesture, or the
	/// next OffsetCard loop never runs.
	/// </summary>
	private float percentOffsetDone;

    /// <summary>
    /// Local-space shift added to the finger point, so the lifted card sits beside the finger
    /// instead of under it.
    /// </summary>
    internal Vector3 offset = new Vector3(-205, 325f, 0);
    /// <summary>
    /// Slide rate. percentOffsetDone grows by 3 per second, so the slide takes about a third of a
    /// second.
    /// </summary>
    private float offsetSpeed = 3f;

    /// <summary>
    /// Sampled on press and passed to the card popup when OnClick opens it.
    /// </summary>
    private bool canAfford;

    void Start()
    {
        canDiscard = false;
		cache = transform.localPosition;
		
		cardEffect = gameObject.GetComponent<CardEffect>();

        // Example on a 1000x600 screen: the discard zone spans x from 450 to 700 with y below 90.
        // The strip with x between 0 and 450 and y below 180 is excluded from the play zone.
        minYForPlay = Screen.height * 0.3f;

        minXForDiscard = (Screen.width / 2) - (Screen.width * 0.05f);
        maxXForDiscard = (Screen.width / 2) + (Screen.width * 0.2f);
        maxYForDiscard = Screen.height * 0.15f;

        initialMousePosition = new Vector2(cache.x, cache.y);

        nguiDragObj = GetComponent<UIDragObject>();

        info = GetComponent<CardInfo>();
    }

    CardInfo info;

    /// <summary>
    /// Runs only during a drag, once per frame. It also keeps the grace counters of both zone
    /// checks ticking.
    /// </summary>
    void Update()
    {
        if (!isDragging)
            return;

        if (FingerOnDiscard())
        {
            CastleSceneController.instance.StartSpiral();
            // The spiral plays whenever the finger is over the discard zone. The sacrifice sprite
            // appears only when the game allows a play.
            if (GameMain.instance.CanPlay())
                info.sacrificeSprite.enabled = true;
        }
        else
        {
            CastleSceneController.instance.StopSpiral();
            info.sacrificeSprite.enabled = false;
        }

        // Slot index is the name minus one. The highlight shows only over the play zone, on a
        // playable turn, for an affordable card, with no popup open.
        if (FingerOnPlay() && GameMain.instance.CanPlay() && GameMain.instance.CanAffordCard(int.Parse(gameObject.name) - 1) && !CardPopupMenu.instance.IsVisible())
        {
        	cardEffect.WillBePlayed();
        }
        else
        {
        	cardEffect.WontBePlayed();		
        }
    }
	
	/// <summary>
	/// Stops the offset slide in every branch. The popup opens only inside a game mode and only
	/// when the long-hold test fails.
	/// </summary>
	public void OnClick()
	{
		GameMain.instance.ReceivedInput();

        if (GameMain.instance.currentGameMode != null)
        {
            if (CardPopupMenu.instance.PopupVisible())
                return;


            // Held for more than half a second with at most 3 drag calls: the card is only
            // released and no popup opens.
            if (startDragTime + 0.5f < Time.realtimeSinceStartup && draggedFrames <= 3)
            {
                Release();
                return;
            }

            CardPopupMenu.instance.PopupOnCard(gameObject, canAfford, gameObject.name);
            Release();
        }
        else
        {
            Release();
        }
    }

    /// <summary>
    /// Counts drag calls for OnClick's long-hold test. ScaleDragEffect starts here on the first
    /// drag call after a press.
    /// </summary>
    private void OnDrag()
    {
        if (CardPopupMenu.instance.IsVisible())
            return;

        draggedFrames++;

        if (draggedFrames == 1)
            StartCoroutine(ScaleDragEffect());

        isDragging = true;

        // nguiDragObj is looked up once in Start, so without a UIDragObject no clamping happens.
        if (nguiDragObj != null)
            KeepOnScreen();
    }

    public void OnPress(bool isPressed)
	{
        if (CardPopupMenu.instance.IsVisible())
            return;

        if (GameMain.instance.currentGameMode != null)
            SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_Click, SoundManager.SoundType.VO);


        if (isPressed)
        {
            isPlayed = false;

            startDragTime = Time.realtimeSinceStartup;

            isDragging = true;

            if (GameMain.instance.currentGameMode != null)
            {
                // Affordability is fixed at press time for the popup. Update re-checks it every
                // frame for the highlight.
                canAfford = GameMain.instance.CanAffordCard(int.Parse(gameObject.name) - 1);

                if (CardPopupMenu.instance.IsVisible())
                    return;
            }

            draggedFrames = 0;

            // Press point kept for OffsetCard, which runs from this position.
            mousePos = Input.mousePosition;

			// Started by name so that Release can stop it with the string form of StopCoroutine.
			StartCoroutine("OffsetCard");

			Card cardType = GameMain.instance.GetCardAtIndex(int.Parse(name) - 1);

            // Shows the discard zone along with the reward for sacrificing this card.
            if (GameMain.instance.CanPlay() && cardType != null)
                CardHandler.instance.ShowDiscard(true, cardType.GetCardReward());
			
			OrientCard();
		}
		else
		{
			// Dragging is cleared before the zone tests below. They can therefore only return true
			// through the grace window left by the last Update frame.
			isDragging = false;

            CastleSceneController.instance.StopSpiral();
			
			cardEffect.WontBePlayed();

            CardHandler.instance.ShowDiscard(false, 0);

            if (GameMain.instance.currentGameMode != null)
            {
                if (CardPopupMenu.instance.IsVisible())
                	return;
                
                // On a turn that can't play, the card tweens back and an error sound plays.
                if (!GameMain.instance.CanPlay())
				{
					ResetCard();
					Release();
                    SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_Error, SoundManager.SoundType.VO);
					return;
				}

                //check to see if its played
                if (FingerOnPlay())
                {
                    isPlayed = true;
                    // OnExecCard receives the card object, while DiscardCard below receives the
                    // one-based slot number parsed from the name.
                    GameMain.instance.OnExecCard(gameObject);

                    // Stops the offset slide after a short wait.
                    StartCoroutine(ResetTime(0.01f));
                }
                else if (FingerOnDiscard())
                {
                    isPlayed = true;

                    GameMain.instance.DiscardCard(int.Parse(name));

                    StartCoroutine(ResetTime(0.01f));
                }
                else
                {
                    ResetCard();

                    Release();

                    return;
                }

				// Clears slide progress and drag offset so the next press starts fresh.
				percentOffsetDone = 0;

                if (nguiDragObj != null)
                    nguiDragObj.adjustOffset = Vector3.zero;

                transform.rotation = Quaternion.identity;

                isDragging = false;
            }
            else
            {
                Debug.LogError("mode is null");

                SoundManager.GetInstance.PlaySoundFromResources(ResourceKeys.Sound_Error, SoundManager.SoundType.VO);

                ResetCard();
            }
        }
    }
	
	/// <summary>
	/// Clamps only the left edge, at world x -1.3. Other edges are not limited.
	/// </summary>
	private void KeepOnScreen()
	{
		if (transform.position.x < -1.3f)
		{
			Vector3 pos = transform.position;
			pos.x = -1.3f;
			
			transform.position = pos;
		}
	}
	
	/// <summary>
	/// Stops only OffsetCard, because StopCoroutine with a string affects only coroutines started
	/// by name.
	/// </summary>
	public void Release()
	{
		StopCoroutine("OffsetCard");
	}
	
	private IEnumerator DelayedBlockerDisable()
	{
		yield return new WaitForSeconds(1f);
		
		CardHandler.instance.cardBlocker.SetActive(false);
	}
	
	public bool IsDragging()
	{
		return isDragging;
	}

    /// <summary>
    /// Snaps instantly to the cached slot position. ResetCard tweens to the parent origin instead.
    /// </summary>
    public void ResetHidden()
    {
        if (CardPopupMenu.instance.IsVisible())
            return;

        cache.z = 0f;

        gameObject.transform.localPosition = cache;
        gameObject.transform.localRotation = Quaternion.identity;
        gameObject.transform.localScale = new Vector3(1f, 1f, 1f);

        isDragging = false;
    }
	
	/// <summary>
	/// Moves the card 550 units toward the camera on local z, then tweens it upright and to double
	/// size. When the rotation tween ends, CheckForReset sends it back if the press has ended
	/// unplayed.
	/// </summary>
	public void OrientCard()
	{	
		gameObject.transform.localPosition = gameObject.transform.localPosition + new Vector3(0f, 0f, -550f);

        TweenController.Instance.TweenTransToRot(gameObject.transform, Quaternion.identity, 0.1f, 0.1f, CheckForReset);
        TweenController.Instance.TweenTransToScale(gameObject.transform, new Vector3(1f, 1f, 1f) * 2f, 0.1f, 0.1f);

		// Holds ready false for 0.1 s, matching the tweens, so ScaleDragEffect waits before
		// squashing the card.
		Delay(0.1f);
	}

	/// <summary>
	/// Turns pixels of finger travel per 0.01 s sample into the squash values in ScaleDragEffect.
	/// </summary>
	public float sensitivity;
	

	public bool ready;
	
	public void Delay(float delay)
	{
		StartCoroutine(DelayedReady(delay));
	}
	
	private IEnumerator DelayedReady(float delay)
	{
		ready = false;
		yield return new WaitForSeconds(delay);
		ready = true;
	}

    private void CheckForReset()
	{
		if (!isDragging && !isPlayed)
			ResetCard();
	}

    /// <summary>
    /// Does nothing while the popup is open. Otherwise it tweens position to the parent's local
    /// origin, rotation to identity and scale to 1.
    /// </summary>
    public void ResetCard()
    {
        if (CardPopupMenu.instance.IsVisible())
            return;

        percentOffsetDone = 0f;
		
		if (nguiDragObj != null)
			nguiDragObj.adjustOffset = Vector3.zero;

		cache.z = 0f;

        TweenController.Instance.TweenTransToPosLocal(gameObject.transform, Vector3.zero, 0.1f);
        TweenController.Instance.TweenTransToRotLocal(gameObject.transform, Quaternion.identity, 0.1f, 0f);
        TweenController.Instance.TweenTransToScale(gameObject.transform, new Vector3(1f, 1f, 1f), 0.1f, 0.1f);

		isDragging = false;
    }
	
	public IEnumerator ResetTime(float time)
	{
		yield return new WaitForSeconds(time);
		
		Release();
	}

    private void ForceReset()
	{
		cache.z = 0f;
		transform.localPosition = cache;
		transform.localRotation = Quaternion.identity;		
	}
	
	/// <summary>
	/// Reset on press and incremented once per OnDrag call.
	/// </summary>
	[HideInInspector]
	public int draggedFrames;
	
	/// <summary>
	/// Converts the press point to world space with the camera on ShakeEffect's instance, keeps the
	/// card's z, and expresses the point in the card's local space. Each slot adds 40 more on x.
	/// Each frame adds offsetSpeed*deltaTime of the target, so by the time progress reaches 1 the
	/// card has moved about one full newOffset. At 60 fps that is 20 steps of 0.05.
	/// </summary>
	private IEnumerator OffsetCard()
    {
        if (nguiDragObj == null)
            yield break;

        Vector3 realWorldPos = ShakeEffect.instance.GetComponent<Camera>().ScreenToWorldPoint(mousePos);

        realWorldPos.z = transform.position.z;

        Vector3 newOffset = transform.InverseTransformPoint(realWorldPos);

        newOffset = newOffset + offset;

        newOffset.x += int.Parse(name) * 40;
		
		while (percentOffsetDone < 1f)
		{
			percentOffsetDone += offsetSpeed * Time.deltaTime;
        
			transform.localPosition += (offsetSpeed * Time.deltaTime * newOffset);
			
			KeepOnScreen();
			
			yield return new WaitForEndOfFrame();
		}
        nguiDragObj.adjustOffset = Vector3.zero;
    }
	
	/// <summary>
	/// Returns true while dragging over the discard rectangle. After leaving it, or after release,
	/// it returns true for up to framesToCheck more calls. wasFingerOnDiscard is never cleared, so
	/// only the counter closes the window.
	/// </summary>
	private bool FingerOnDiscard()
	{
		if (isDragging)
		{
            if (Input.mousePosition.x > minXForDiscard)
			{
                if (Input.mousePosition.x < maxXForDiscard)
				{
                    if (Input.mousePosition.y < maxYForDiscard)
					{
						wasFingerOnDiscard = true;
						framesSinceRelease = 0;
						
						return true;
					}
				}
			}
		}
		
		if (wasFingerOnDiscard)
        {
            if (framesSinceRelease < framesToCheck)
			{
				framesSinceRelease++;
				
				return true;
			}
		}
		
		return false;
		
	}

    /// <summary>
    /// Everything counts as play except the lower-left strip and the discard rectangle. On a
    /// 1000x600 screen, (200,100) and (600,50) are not play, while (800,50) and (200,300) are.
    /// </summary>
    private bool PlayZone()
    {
        if (Input.mousePosition.x > 0 && Input.mousePosition.x < minXForDiscard)
        {
            if (Input.mousePosition.y < minYForPlay)
            {
                return false;
            }
        }
        if (Input.mousePosition.x > minXForDiscard && Input.mousePosition.x < maxXForDiscard)
        {
            if (Input.mousePosition.y < maxYForDiscard)
            {
                return false;
            }
        }
        return true;
    }
	
	/// <summary>
	/// Same grace logic as FingerOnDiscard, using its own flag and counter, so the two windows run
	/// independently.
	/// </summary>
	private bool FingerOnPlay()
	{
		if (isDragging && PlayZone())
		{
			wasFingerOnPlay = true;
			framesSinceReleasePlay = 0;
			
			return true;
		}
		
		if (wasFingerOnPlay)
        {
            if (framesSinceReleasePlay < framesToCheck)
			{
				framesSinceReleasePlay++;
				
				return true;
			}
		}
		
		return false;
	}
	
	public BoxCollider fannedBlocker;
	
	private bool wasLeft;
	private bool wasUp;
	
	private bool shouldWait;

    // drag effect
    private IEnumerator ScaleDragEffect()
    {
        isDragging = true;

        while (isDragging)
        {
            while (!ready)
			{
				yield return new WaitForEndOfFrame();
			}
            
			if (!isDragging)
				yield break;
			
            Vector2 initMousePosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

			yield return new WaitForSeconds(0.01f);
			
			if (!isDragging)
				yield break;

            Vector2 finalMousePosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);


            float scaleX = (initMousePosition.x - finalMousePosition.x) * sensitivity;
            float scaleY = (finalMousePosition.y - initMousePosition.y) * sensitivity;

            if (scaleX > maxSensitivity)
                scaleX = maxSensitivity;
            else if (scaleX < -maxSensitivity)
                scaleX = -maxSensitivity;
            else if (scaleX > 0 && scaleX < minSensitivity)
                scaleX = 0;
            else if (scaleX < 0 && scaleX > -minSensitivity)
                scaleX = 0;

            if (scaleY > maxSensitivity)
                scaleY = maxSensitivity;
            else if (scaleY < -maxSensitivity)
                scaleY = -maxSensitivity;
            else if (scaleY > 0 && scaleY < minSensitivity / 2)
                scaleY = 0;
            else if (scaleY < 0 && scaleY > -minSensitivity / 2)
                scaleY = 0;

            if (scaleX != 0f && scaleY != 0f)
                scaleY = 0f;
			
			wasLeft = scaleX > 0f;
			wasUp = scaleY > 0f;

            if (!shouldWait)
            {
				if (!isDragging)
					yield break;
				
                scaleX = 1f - Mathf.Abs((scaleX / maxSensitivity) * maxRotation);
                scaleY = 1f - Mathf.Abs((scaleY / maxSensitivity) * maxRotation);

                Vector3 newScale = new Vector3(0.2f + (2f * scaleX), 0.2f + (2f * scaleY), 1f);
                
				TweenController.Instance.TweenTransToScale(gameObject.transform, newScale, 0.1f, 0f);

                yield return null;
            }
        }
    }

    /// <summary>
    /// Index 0 gives xPos -115, and each further slot adds 62.5. The blocker transform moves by
    /// -xPos while its collider center and first child move by +xPos.
    /// </summary>
    public void SetupScaleCollider(int index)
    {
        float xPos = -115f + (((float)index) * 62.5f);

        fannedBlocker.transform.localPosition = new Vector3(-xPos, -160f, 100f);
        fannedBlocker.center = new Vector3(xPos, 160f, -200f);
        fannedBlocker.transform.GetChild(0).localPosition = new Vector3(xPos, 160f, -100f);
    }

    /// <summary>
    /// Clamp limit for the squash values. minSensitivity is the x dead zone and half of it the y
    /// dead zone, and maxRotation is the largest fraction removed from the scale factor.
    /// </summary>
    private float maxSensitivity = 30f;
    private float minSensitivity = 1f;
    private float maxRotation = 0.3f;

    private Vector2 initialMousePosition;

    private UIDragObject nguiDragObj;
    private Vector3 mousePos;
}
