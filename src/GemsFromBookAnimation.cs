using UnityEngine;
using System.Collections;

public class GemsFromBookAnimation : MonoBehaviour {
	public GameObject[] gemParents;
	public UISprite[] miniGems;
	public Quaternion[] gemStartRotation;
	public Vector3[] gemStartScale;
	
	public PlayAnimationTriggered bookFlipAnimation;
	
	private float firstDuration = 0.4f;
	private float secondDuration = 0.7f;
	private float waitDuration = 0.25f;	//Time to wait at the bounce point
	
	private bool isAnimating = false;
	private int lastStartGems = 0;
	private int lastGemsToAdd = 0;
	private UILabel lastGemsLabel = null;
	
	public bool isLeftPlayer = false;
	
	void Awake() {
		gemStartRotation = new Quaternion[miniGems.Length];
		gemStartScale = new Vector3[miniGems.Length];
		
		for(int i = 0; i < miniGems.Length; i++)
		{
			gemStartRotation[i] = miniGems[i].transform.localRotation;
			gemStartScale[i] = miniGems[i].transform.localScale;
		}
		
		Reset();
	}
	
	private void Reset()
	{
		for(int i = 0; i < miniGems.Length; i++)
		{
			miniGems[i].enabled = false;
			
			miniGems[i].color = Color.white;
			miniGems[i].transform.localRotation = gemStartRotation[i];
			miniGems[i].transform.localScale = gemStartScale[i];
		}
	}
	
	public void PlayGemsFromBookAnim(int startGems, int gemsToAdd, UILabel gemsLabel)
	{
		lastStartGems = startGems;
		lastGemsToAdd = gemsToAdd;
		lastGemsLabel = gemsLabel;
		
		StartCoroutine(AnimRoutine(startGems, gemsToAdd, gemsLabel));
	}
	
	public void CancelAnimation()
	{			
		if (lastGemsLabel == null)
		{
			return;	//Can't do anything if all it was was the check
		}
		
		//Cancel active animation coroutine if it's running
		StopAllCoroutines();
		
		isAnimating = false;
		
		lastGemsLabel.text = (lastStartGems + lastGemsToAdd).ToString();
		lastGemsLabel = null;
		lastGemsToAdd = 0;
		lastStartGems = 0;
		
		//Hide all mini gems again
		Reset();
	}

	private IEnumerator AnimRoutine(int startGems, int gemsToAdd, UILabel gemsLabel)
	{		
		isAnimating = true;
		
		Reset();
		
		yield return new WaitForEndOfFrame();
		
		//Animate the book flip
		if (bookFlipAnimation != null)
		{
			bookFlipAnimation.PlayAnim("LevelUp_", gemsToAdd);
		}
		
		TweenScale gemLabelTween = gemsLabel.GetComponent<TweenScale>();
		
		float durationModifier = GameSpeedController.speedModifier;
		
		for (int i=1; i<=gemsToAdd; i++)
		{
			StartCoroutine(PlaySingleGem(startGems, i, gemsLabel, gemLabelTween, durationModifier));
			
			yield return new WaitForSeconds(0.35f * durationModifier);
		}
		
		//Technically should wait until the isAnimating flag is back down to false and then hide
		isAnimating = false;
		
		yield return new WaitForSeconds((gemsToAdd*0.35f)+((firstDuration+secondDuration+waitDuration)*durationModifier));
		
		//Hide the mini gems again
		Reset();
		
		lastGemsLabel = null;
		lastGemsToAdd = 0;
		lastStartGems = 0;
	}
	
	private IEnumerator PlaySingleGem(int startGems, int i, UILabel gemsLabel, TweenScale gemLabelTween, float durationModifier)
	{
		UISprite gemToAnim = miniGems[i % miniGems.Length];

		gemToAnim.color = Color.white;

		TweenScale gemScaleTween =  gemToAnim.GetComponent<TweenScale>();
		TweenAlpha gemTweenAlpha = gemToAnim.GetComponent<TweenAlpha>();
		
		gemToAnim.enabled = true;
		
		GameObject gemParent = gemParents[i % miniGems.Length];

		if (gemParent != null)
		{
			int direction = 1;
			if (!isLeftPlayer)
			{
				direction = -1;
			}
	
			Quaternion rotationTarget = Quaternion.identity;
			
			
			//Reset it to start position before going for it
			gemParent.transform.localRotation = rotationTarget;
				
			//Force rotation of gem to identity at the start so it's fixed when moving
			TweenController.Instance.TweenTransToRot(gemToAnim.transform, Quaternion.identity, (firstDuration+secondDuration+waitDuration), 0f, null);

			if (gemScaleTween != null)
			{
				gemScaleTween.duration = firstDuration * durationModifier;

				gemScaleTween.Play(true);
			}
					
			//Rotate to it's first target
			rotationTarget.eulerAngles = new Vector3(0f, 0f, (float)-160 * direction);
			TweenController.Instance.TweenTransToRotLocal(gemParent.transform, rotationTarget, firstDuration * durationModifier, 0f);
	
			yield return new WaitForSeconds(firstDuration * durationModifier);
					
			//Pause for a time at ending position
			yield return new WaitForSeconds(waitDuration * durationModifier);
					
			//Start the disappearing bits
			if (gemScaleTween != null)
			{
				gemScaleTween.duration = secondDuration * durationModifier;
				gemScaleTween.Play(false);
			}
			
			if (gemTweenAlpha != null)
			{
				gemTweenAlpha.duration = secondDuration * durationModifier;
				gemTweenAlpha.Play(true);
				gemTweenAlpha.Reset();
			}
				
			//Rotate to it's second target
			rotationTarget.eulerAngles = new Vector3(0f, 0f, (float)-270 * direction);
			TweenController.Instance.TweenTransToRotLocal(gemParent.transform, rotationTarget, secondDuration * durationModifier, 0f);
					
			yield return new WaitForSeconds(secondDuration * durationModifier);

			//Update the label then
			gemsLabel.text = (startGems + i).ToString();

			if (gemLabelTween != null)
			{
				
				gemLabelTween.Play(true);
				gemLabelTween.Reset();
			}
		}
	}
	
	public bool IsAnimating()
	{
		return isAnimating;
	}
}
