/*
 * Cycles help text: each message fades in, stays for timeForEachMessage scaled by the in-game
 * speed, and fades out over one scaled second. The coroutine then starts itself again for the next
 * message, wrapping at the end of the list. An override message replaces the list text on every
 * pass. HideEventually lets the current message finish before hiding.
 */
using UnityEngine;
using System.Collections;

public class AnimatedText : MonoBehaviour {
	
	public string[] messages;
	private int currIdx;

	public UILabel label;

	[HideInInspector]
	public bool visible;

	private string overrideMsg;

	public TweenAlpha fadeIn;

    private bool waitingToHide;

    public float timeForEachMessage = 2.8f;

    private void Awake()
    {
        if (label == null)
            label = GetComponent<UILabel>();
        Hide();
    }

	public void ShowHelp()
	{
		if(visible)
			return;
		overrideMsg = null;
		visible = true;
		currIdx = 0;

		label.alpha = 0;
		// Coroutines cannot start on an inactive object, but visible is still set, so later calls
		// return early until Hide runs.
		if(gameObject.active)
			StartCoroutine("ShowNextMessage");
	}

	public void ShowOverrideMessage(string msg)
	{
		if(visible)
			return;
		visible = true;
		overrideMsg = msg;

		label.alpha = 0;
		if(gameObject.active)
			StartCoroutine("ShowNextMessage");
	}

	public void Hide()
	{
		StopAllCoroutines();
		overrideMsg = null;
        label.text = string.Empty;
		visible = false;
	}

    public void HideEventually()
    {
        waitingToHide = true;
    }
	
	IEnumerator ShowNextMessage()
	{
        // With no messages nothing shows, not even an override message.
        if (messages.Length == 0)
        {
            yield break;
        }
		if(currIdx + 1 > messages.Length)
		{
			currIdx = 0;
		}

		if (overrideMsg != null)
		{
			label.text = overrideMsg;
		}
		else
		{
			label.text = messages[currIdx];
		}
		
		fadeIn.Play(true);
		
		yield return new WaitForSeconds(timeForEachMessage * GameSpeedController.Instance.GetInGameSpeed());
		
		fadeIn.Play(false);

		yield return new WaitForSeconds(1.0f * GameSpeedController.Instance.GetInGameSpeed());
		
        currIdx++;

        if (!waitingToHide)
		    StartCoroutine("ShowNextMessage");
        else
        {
            waitingToHide = false;
            Hide();
            yield break;
        }
	}
}
