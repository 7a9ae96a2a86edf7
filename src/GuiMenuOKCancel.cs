/*
 * Drives one reusable modal dialog that switches between yes/no, OK-only, OK-with-countdown and
 * button-less layouts. Each layout is built by toggling the three buttons, the labels and the two
 * character textures, then activating the first child. The Show variants store how the answer is
 * reported, either as a target object plus method name for SendMessage or as yes/no delegates.
 * Clicks, the back button and the timeout all go through HideMe, which keeps the dialog up when
 * otherDialogFollows is set and otherwise hides it, after the reverse position tween when
 * shouldTween is set. Visibility is held in panelVisible and in the active state of child 0, and
 * OnEnable applies that flag again.
 */
using UnityEngine;
using System.Collections;

public class GuiMenuOKCancel : GenericDialog
{
	public UILabel titleLabel;
	public UILabel bodyLabel;
	public UILabel timeoutLabel;
	public UIButton yesButton;
	public UIButton noButton;
    public UIButton okButton;
    public UITexture leftCharacter;
    public UITexture rightCharacter;
    public TweenPosition positionTween;
    /// <summary>
    /// Method name called on target through SendMessage, with true for OK or Yes and false for
    /// Cancel; only Show(title, message, target, functionName) sets it.
    /// </summary>
    private string functionName;
	private GameObject target;
	private GenericDialog.OnYesClicked yesClickDelegate;
	private GenericDialog.OnNoClicked noClickDelegate;
    /// <summary>
    /// Countdown length in seconds, set by ShowOkWithTimeout and read by TimeOutDialog.
    /// </summary>
    private float timeoutTime;
    /// <summary>
    /// When true, HideMe leaves the dialog on screen after a click; set from the leaveUp argument.
    /// </summary>
    private bool otherDialogFollows = false;
    /// <summary>
    /// Chooses the animated hide in HideMe; ShowOk sets it from its tween argument, ShowYesNo
    /// clears it, and the other variants leave it as it was.
    /// </summary>
    private bool shouldTween = false;

	public override void Hide()
	{
		panelVisible = false;
		
		// Only the first child is turned off, so this component stays active and any coroutine on
		// it keeps running while hidden.
		this.transform.GetChild(0).gameObject.SetActive(false);
	}
	
	public override void Show()
	{
		panelVisible = true;
		
		this.transform.GetChild(0).gameObject.SetActive(true);
	}

	/// <summary>
	/// Re-enabling the object can bring child 0 back in the wrong state, so the stored panelVisible
	/// flag is applied again here.
	/// </summary>
	protected override void OnEnable()
	{
		// if dialog suppose to be inactive - make it inactive
		if(!panelVisible)
			this.transform.GetChild(0).gameObject.SetActive(false);
		else
			this.transform.GetChild(0).gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Clears both delegates so a click only reaches the target method; buttons and character
	/// textures are left as the previous variant set them.
	/// </summary>
	public void Show(string title, string message, GameObject newTarget, string newFunctionName) 
	{
        otherDialogFollows = false;
		target = newTarget;
        functionName = newFunctionName;
        yesClickDelegate = null;
        noClickDelegate = null;

        if(titleLabel)
            titleLabel.text = title;
        

        if(bodyLabel)
            bodyLabel.text = message;

        Show();
	}

    public override void ShowYesNo(string title, string body, string yes, string no, OnYesClicked yesDelegate, OnNoClicked noDelegate)
    {
        // The back button is routed to OnCancelClicked, so pressing it counts as No.
        BackButtonManager.Instance.OnPopupBackButtonPressed(OnCancelClicked);

        if (leftCharacter != null)
            leftCharacter.enabled = false;

        if (rightCharacter != null)
            rightCharacter.enabled = false;

        // The panel is snapped to its local origin instead of tweening in, and shouldTween is
        // cleared so the hide is immediate too.
        positionTween.transform.localPosition = Vector3.zero;
        shouldTween = false;
        otherDialogFollows = false;
        yesClickDelegate = yesDelegate;
        noClickDelegate = noDelegate;
        target = null;
        if (titleLabel)
            titleLabel.text = title;

        if (bodyLabel)
            bodyLabel.text = body;

        Show();
        if (yesButton)
            NGUITools.SetActive(yesButton.gameObject, true);

        if (noButton)
            NGUITools.SetActive(noButton.gameObject, true);

        if (okButton)
            NGUITools.SetActive(okButton.gameObject, false);

        // timeoutLabel must be assigned, because unlike the other labels it is used without a null
        // check in every variant.
        timeoutLabel.gameObject.SetActive(false);
    }

    public void ShowOkWithTimeout(string title, string body, string yes, OnYesClicked yesDelegate, float timeout, bool showCharacterSprites = false, bool leaveUp = false)
    {
        // Tweens in, but shouldTween is not changed here, so the hide animation follows whatever
        // the previous ShowOk or ShowYesNo chose.
        positionTween.ResetAsForward();
        positionTween.Play(true);
        otherDialogFollows = leaveUp;
        target = null;
        timeoutTime = timeout;
        timeoutLabel.gameObject.SetActive(true);
        if (showCharacterSprites)
        {

            if (leftCharacter != null)
                leftCharacter.enabled = true;

            if (rightCharacter != null)
                rightCharacter.enabled = true;
        }

        else
        {
            if (leftCharacter != null)
                leftCharacter.enabled = false;

			if (rightCharacter != null)
				rightCharacter.enabled = false;
        }
        yesClickDelegate = yesDelegate;
        if (titleLabel)
            titleLabel.text = title;

        if (bodyLabel)
            bodyLabel.text = body;

        Show();
        if (yesButton)
            NGUITools.SetActive(yesButton.gameObject, false);

        if (noButton)
            NGUITools.SetActive(noButton.gameObject, false);

        if (okButton)
            NGUITools.SetActive(okButton.gameObject, true);
             
        // The coroutine is started by name so OnOkClicked can stop it with the same string.
        StartCoroutine("TimeOutDialog");
    }
        

    /// <summary>
    /// Each frame shows the seconds left in "0" format. For example, with a 5 second timeout
    /// started at Time.time 10, the label at 12.3 reads 2.7 formatted as "3". When time runs out
    /// the coroutine calls OnOkClicked, so a timeout reports OK and fires yesClickDelegate.
    /// </summary>
    IEnumerator TimeOutDialog()
    {
        float timeOutStartTime = Time.time;
        // StartCoroutine runs the body up to its first yield, so a timeout of zero or less skips
        // the loop and closes the dialog before ShowOkWithTimeout returns.
        while (timeOutStartTime + timeoutTime > Time.time)
        {
            timeoutLabel.text = (timeOutStartTime + timeoutTime - Time.time).ToString("0");
            yield return null;
        }
        OnOkClicked();
        timeoutLabel.gameObject.SetActive(false);
    }

    public override void ShowOk(string title, string body, string yes, OnYesClicked yesDelegate, bool showCharacterSprites = false, bool leaveUp = false, bool tween = false)
    {
        // The back button is routed to OnOkClicked here, so pressing it counts as OK.
        BackButtonManager.Instance.OnPopupBackButtonPressed(OnOkClicked);
        shouldTween = tween;
        if (tween)
        {
            positionTween.ResetAsForward();
            positionTween.Play(true);
            shouldTween = tween;
        }
        otherDialogFollows = leaveUp;
        if (showCharacterSprites)
        {
            
            if (leftCharacter != null)
                leftCharacter.enabled = true;

            if (rightCharacter != null)
                rightCharacter.enabled = true;
        }

        else
        {
			if (leftCharacter != null)
				leftCharacter.enabled = false;

			if (rightCharacter != null)
				rightCharacter.enabled = false;
        }
        yesClickDelegate = yesDelegate;
        target = null;
        if (titleLabel)
            titleLabel.text = title;

        if (bodyLabel)
            bodyLabel.text = body;

        Show();
        if (yesButton)
            NGUITools.SetActive(yesButton.gameObject, false);

        if (noButton)
            NGUITools.SetActive(noButton.gameObject, false);

        if (okButton)
            NGUITools.SetActive(okButton.gameObject, true);

        timeoutLabel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Keeps target, both delegates and shouldTween from the previous call, and all three buttons
    /// end up hidden.
    /// </summary>
    public override void ShowNoButtons(string title, string body)
    {

        positionTween.ResetAsForward();
        positionTween.Play(true);
        otherDialogFollows = false;

        if (titleLabel)
            titleLabel.text = title;

        if (bodyLabel)
            bodyLabel.text = body;

        Show();
        if (yesButton)
            NGUITools.SetActive(yesButton.gameObject, false);

        if (noButton)
            NGUITools.SetActive(noButton.gameObject, false);

        if (okButton)
            NGUITools.SetActive(okButton.gameObject, false);

        timeoutLabel.gameObject.SetActive(false);
    }

    public void OnCancelClicked()
	{
		Debug.Log("GuiMenuOKCancel:OnCancelClicked");
		// Cancel reports false to the target before hiding, and the no-delegate runs after HideMe.
		if(target)
			target.SendMessage(functionName, false);
	
        HideMe();
		// notify dialog's delegate
		if(noClickDelegate != null)
			noClickDelegate();
	}

	public void OnOkClicked()
	{
        Debug.LogError("GUI dialog ok clicked");
        // Stops a running countdown so that a manual OK does not trigger a second OK when the
        // timer ends.
        StopCoroutine("TimeOutDialog");
		if(target)
			target.SendMessage(functionName, true);
		
		// hide the dialog
		HideMe();
		
		// notify dialog's delegate
		if(yesClickDelegate != null)
            yesClickDelegate();
	}
	
	/// <summary>
	/// Same as OnOkClicked except that it leaves any countdown running.
	/// </summary>
	public void OnYesClicked()
	{
		if(target)
			target.SendMessage(functionName, true);
		
		// hide the dialog
		HideMe();
		
		// notify dialog's delegate
		if(yesClickDelegate != null)
			yesClickDelegate();
	}

    void HideMe()
    {

        // When another dialog follows, nothing is hidden and the characters stay as they are.
        if (otherDialogFollows == false)
        {
            
                if (shouldTween)
                {
                    StartCoroutine(HideTween());
                }
                else
                {

                    if (leftCharacter != null)
                        leftCharacter.enabled = false;

                    if (rightCharacter != null)
                        rightCharacter.enabled = false;

                    Hide();
                }
        }
    }

    /// <summary>
    /// Plays the position tween backwards and waits its duration before hiding, so the first child
    /// stays active while it animates out.
    /// </summary>
    IEnumerator HideTween()
    {
        positionTween.Play(false);
        yield return new WaitForSeconds(positionTween.duration);

            if (leftCharacter != null)
                leftCharacter.enabled = false;

            if (rightCharacter != null)
                rightCharacter.enabled = false;

            Hide();
    }
}
